/*
 * Moves a cloud right by speed on every physics tick, forever. It wraps back at a bound taken from
 * the parent's x, with separate loops for UI and world-space objects.
 */
using UnityEngine;
using System.Collections;

public class CloudAnimation : MonoBehaviour
{
	public float speed;
	private float parentX;

	void OnEnable()
	{
		if(GetComponent<RectTransform>() != null)
		{
			parentX = transform.parent.GetComponent<RectTransform>().anchoredPosition.x;
		StartCoroutine(GlideRectTransform());
		}
		else
		{
			parentX = transform.parent.position.x;
			StartCoroutine(GlideTransform());
		}
	}

	IEnumerator GlideTransform()
	{
		Vector3 pos = transform.position;
		while(true)
		{
			pos.x += speed;
			transform.position = pos;
			// World clouds jump to parentX once past -parentX. For example, a parent at x -10
			// wraps at 10 back to -10. The jump is drawn on the next tick.
			if(pos.x > -parentX)
			{
				pos.x = parentX;
			}
			yield return new WaitForFixedUpdate();
		}
	}

	IEnumerator GlideRectTransform()
	{
		RectTransform rectTransform = GetComponent<RectTransform>();
		Vector2 pos = rectTransform.anchoredPosition;

		while(true)
		{
			pos.x += speed;
			rectTransform.anchoredPosition = pos;

			// UI clouds wrap to 0 once past -2 times parentX. For example, a parent anchored at
			// -300 gives a bound of 600.
			if(pos.x > -2f*parentX)
			{
				pos.x = 0f;
			}
			yield return new WaitForFixedUpdate();
		}
	}
}
