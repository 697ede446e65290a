/*
 * Cycles coin sprites while the UI coin is active. Fly moves the coin with LeanTween from the
 * screen point of a world position. When the tween ends, it credits the reward and deactivates.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class CoinRewardAnimation : MonoBehaviour 
{
    public float speed;
    public float animationSpeed;
    public Sprite[] coinAnimationSprites;

    private Image image;
	private System.Action actionDisable;
	private int reward;

    private void Awake() 
    {
        image = GetComponent<Image>();
    }

    private void OnEnable() 
    {
        StartCoroutine(Animation());    
    }

    private IEnumerator Animation()
    {
        int i = 0;
        while (true)
        {
            // SetNativeSize resizes the image to each frame's own size.
            image.sprite = coinAnimationSprites[i++];
            image.SetNativeSize();
            if (i == coinAnimationSprites.Length)
                i = 0;
            yield return new WaitForSeconds(animationSpeed);
        }
    }

    internal void Fly (int reward, Vector3 pos)
    {
		// The multiplier is applied at launch. For example, 10 coins under a 2x multiplier credits
		// 20.
		this.reward = (int)MoveDownMonsters.manager.coinMultiplier * reward;
        // Rebuilt on each call, so the completion callback holds one Disable.
        actionDisable = null; 
        actionDisable += Disable;
        transform.position = Camera.main.WorldToScreenPoint(pos);
		LeanTween.move(gameObject.GetComponent<RectTransform>(), Vector3.zero, speed).setOnComplete(actionDisable);   
	}

	internal void Disable()
	{
		UI.manager.CoinReward(reward);
		StopAllCoroutines(); 
		gameObject.SetActive(false);
	}
}
