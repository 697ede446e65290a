/*
 * Moves a pickup down to the drop point. It then gives the hero one cannon, or queues one while
 * the hero can't shoot. Next it updates the cannon count, floats up for a second and deactivates.
 * numCannonsDropping counts the active drops across all instances.
 */
using UnityEngine;
using System.Collections;

public class CannonDrop : MonoBehaviour
{
	private SpriteRenderer sr;
	public Sprite dropSprite;
	public Sprite extraCannonSprite;
	public float speed;

	internal static int numCannonsDropping = 0;

	void Awake()
	{
		sr = GetComponent<SpriteRenderer>();
	}
	internal void Drop()
	{
		++numCannonsDropping;
		StartCoroutine(DropDown());
	}

	IEnumerator DropDown()
	{
		while(transform.position.y > MoveDownMonsters.manager.cannonDropPoint.position.y)
		{
			transform.Translate(0, -speed, 0);
			yield return new WaitForFixedUpdate();			
		}

		if(Hero.manager.canShoot)
			Hero.manager.AddCannons(1);
		else
			++Hero.manager.cannonsToBeAdded;

		// The displayed count is capped at maxCannons. For example, 3 queued plus 9 held with a
		// cap of 10 shows 10.
		int numCannons = Hero.manager.cannonsToBeAdded + Hero.manager.cannonAmount;
		UI.manager.cannonsText.text = ""+(numCannons > Hero.manager.maxCannons ? Hero.manager.maxCannons : numCannons);

		float timer = 0f;
		sr.sprite = extraCannonSprite;
		while(timer < 1f)
		{
			timer += Time.fixedDeltaTime;
			transform.Translate(0, 0.01f, 0);
			yield return new WaitForFixedUpdate();
		}
		sr.sprite = dropSprite;
		Disable();
	}

	/// <summary>
	/// Drop raises the shared counter and Disable lowers it, so the two calls pair up.
	/// </summary>
	internal void Disable()
	{
		--numCannonsDropping;
		StopAllCoroutines();
		gameObject.SetActive(false);
	}
}
