/*
 * Steps a coin's sprite frames every animationSpeed seconds while enabled. Disabling stops the
 * loop, and enabling again restarts it from the first frame.
 */
using UnityEngine;
using System.Collections;

public class CoinRotation : MonoBehaviour
{
    public float animationSpeed;
	private SpriteRenderer sr;
    public Sprite[] coinAnimationSprites;

	void Awake()
	{
		sr = GetComponent<SpriteRenderer>();
	}

    private void OnEnable()
    {
        StartCoroutine(Animation());
    }
	
    private void OnDisable()
    {
        StopAllCoroutines();
    }

    private IEnumerator Animation()
    {
        int i = 0;
        while (true)
        {
            sr.sprite = coinAnimationSprites[i++];
            if (i == coinAnimationSprites.Length)
                i = 0;
            yield return new WaitForSeconds(animationSpeed);
        }
    }
}
