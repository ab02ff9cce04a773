/*
 * On collision, damages any DamageComponent whose player ID differs from Shooter, then destroys
 * the bullet; hitting the shooter's own component returns early and leaves the bullet alive.
 */
using UnityEngine;

public class Bullet : MonoBehaviour {

	[System.NonSerialized]
	public int Shooter;
	public float DirectDamage;

	void OnCollisionEnter (Collision collision) {
		GameObject hit = collision.gameObject;
		DamageComponent damageTarget = hit.GetComponent<DamageComponent> ();

		if (damageTarget) {
			if(damageTarget.GetPlayerID () != Shooter)
			{
				damageTarget.Damage (Shooter, DirectDamage);
			}
			else
			{
				return;
			}
		}
		Destroy(gameObject);
	}
}
