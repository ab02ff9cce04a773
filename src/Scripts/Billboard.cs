/*
 * Turns this object every frame to face the main camera.
 */
using UnityEngine;

public class Billboard : MonoBehaviour
{
	void Update() {
		transform.LookAt(Camera.main.transform);
	}
}
