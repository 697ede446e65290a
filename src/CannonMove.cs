/*
 * Handles cannonball collisions. On the bottom wall it tells the hero where to stand next and
 * deactivates. On other hits it may play a wall sound and nudge travel that is nearly horizontal.
 */
using UnityEngine;

public class CannonMove : MonoBehaviour
{
	private Rigidbody2D body;
	internal int damage;
	internal Color color;

	void Awake()
	{
		body = GetComponent<Rigidbody2D>();
	}

	void OnEnable()
	{
		// The trail takes the chosen ball's colour.
		GetComponent<TrailRenderer>().startColor = color;
	}

	void OnCollisionEnter2D(Collision2D collision)
	{
		if(collision.gameObject.layer == LayerMask.NameToLayer("bottomWall"))
		{
			Hero.manager.SetNewPos(transform.position.x);
			gameObject.SetActive(false);
		}
		else
		{
			if(collision.gameObject.layer == LayerMask.NameToLayer("wall"))
				MyAudio.manager.PlayRandomWallHit();
			Vector2 velocity = body.velocity;
			// ang is the heading minus 90 degrees. Near ±90 the ball is moving almost
			// horizontally. Within 5 degrees of that, it gets a small impulse toward the vertical
			// side it already leans: down when heading slightly downward, up when slightly upward.
			float ang = Mathf.Atan2(velocity.y, velocity.x) * Mathf.Rad2Deg - 90f;
			if((ang >= 90f && ang <= 95f) || (ang >= -95f && ang <= -90f) || (ang >= -270f && ang <= -265f) || (ang >= 265f && ang <= 270f))
			{
				body.AddForce(Vector3.down/10f, ForceMode2D.Impulse);
			}

			if((ang >= 85f && ang <= 90f) || (ang >= -90f && ang <= -85f) || (ang >= -275f && ang <= -270f) || (ang >= 270f && ang <= 275f))
			{
				body.AddForce(Vector3.up/10f, ForceMode2D.Impulse);
			}
		}
	}
}
