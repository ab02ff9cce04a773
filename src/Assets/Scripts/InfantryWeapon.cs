using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class InfantryWeapon : MonoBehaviour {

	public GameObject bulletPrefab;
	public Transform bulletSpawn;

	public PlayerController playerControl;
	
	public float RefireTime = 0.5f;
	bool CanFire = true;

	public virtual void Update () {

		//If this instance of the game is not the control the player that these weapons are a part of, ignore.
		if(!playerControl.IsMine)
		{
			return;
		}

		//if Left-Mouse button is down and we can fire again
		if(Input.GetMouseButton(0) && CanFire)
		{
			//we want to fire right away, but if left mouse button stays pressed
			//we want to fire after a reload time
			StartCoroutine(PrepareNextRound());

			// The coroutine clears CanFire before its first yield, so holding the button fires
			// once per RefireTime.
			Fire();
		}


	}

	public virtual void Fire () {
		playerControl.FireBasic(bulletPrefab, playerControl.id, bulletSpawn.position, bulletSpawn.rotation);
		
	}

	public IEnumerator PrepareNextRound() {
		CanFire = false;
		// A realtime wait ignores Time.timeScale, so slowing or pausing time does not stretch the
		// refire delay.
		yield return new WaitForSecondsRealtime(RefireTime);
		CanFire = true;
	}

}
