/*
 * Holds the references for one player. It finds its HumanController and NetworkSync when they are
 * not assigned, turns on human input in Start, spawns bullets, and unparents the main camera on
 * destroy so the camera outlives the player.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class PlayerController : MonoBehaviour
{
	public PlayerData playerData;
	public HumanController humanControl;
	public Transform CurrentCameraParent;
	public NetworkSync NetSync;
	public bool IsMine;

	[System.NonSerialized]
	public int id = -1;
	private Camera MainCamera;
	private Transform MainCameraTransform;
	
	void Awake ()
	{
		MainCamera = Camera.main;
		MainCameraTransform = Camera.main.GetComponent<Transform> ();
		if (!humanControl) {
			humanControl = GetComponent<HumanController> ();
		}
		if (!NetSync) {
			NetSync = GetComponent<NetworkSync> ();
		}
	}

	public void Start ()
	{
		Logger.Log ("Player Control has started!");
		// Start marks every started instance as owned, so OnDestroy then detaches the camera.
		IsMine = true;
			humanControl.enabled = true;
		
		
	}

	public void FireBasic (GameObject prefab, int Shooter, Vector3 pos, Quaternion rot)
	{
		GameObject x = Instantiate (prefab, pos, rot);
		// Bullets fly at 100 units per second along their spawn forward, and each one is destroyed
		// after 2 seconds.
		x.GetComponent<Rigidbody> ().velocity = x.transform.forward * 100;
		x.GetComponent<Bullet> ().Shooter = Shooter;
		Destroy (x, 2f);
	}




	void OnDestroy ()
	{
		if (!IsMine) {
			return;
		}
		MainCameraTransform.parent = null;
	}

}
