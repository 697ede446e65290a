/*
 * Plays a single coin bounce. The coin moves to midPoint's x and slightly nearer in z. Its height
 * follows the curve over animationTime seconds, and then it deactivates.
 */
using UnityEngine;
using System.Collections;

public class CoinAnimation : MonoBehaviour
{
	public AnimationCurve ac;
	public float animationTime;

	internal void ShowCoinBounce(Vector2 midPoint)
	{
		StartCoroutine(BounceRoutine(midPoint));
	}

	IEnumerator BounceRoutine(Vector2 midPoint)
	{
		float timer = 0f;
		float y = transform.position.y;
		Vector3 vec = transform.position;
		vec.x = midPoint.x;
		vec.z -= 0.05f;
		while(timer < animationTime)
		{
			vec.y = y + ac.Evaluate(timer/animationTime);
			transform.position = vec;
			timer += Time.fixedDeltaTime;
			yield return new WaitForFixedUpdate();
		}
		Disable();
	}

	private void Disable()
	{
		StopAllCoroutines();
		gameObject.SetActive(false);
	}
}
