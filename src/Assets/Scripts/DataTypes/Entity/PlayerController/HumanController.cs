/*
 * Drives a physics body from input. FixedUpdate turns the movement axes into a force in
 * ForceSource's space and reports the position to NetRates. Awake gives every child MouseLook the
 * player's data and controller, and Start moves the main camera under CameraContainer.
 */
using UnityEngine;

public class HumanController : MonoBehaviour
{
	public PlayerController pc;
	public Transform ForceSource;
	public Vector3 MoveForce;
	public Transform CameraContainer;
	public MouseLook[] mouseLooks;
	private PlayerData playerData;
	private Transform MainCameraTransform;
	private Transform MyTransform;
	private Rigidbody MyRigidbody;
	private NetRates passive;

	void Awake ()
	{
		MyTransform = GetComponent<Transform> ();
		MyRigidbody = GetComponent<Rigidbody> ();
		// pc must be assigned, with its playerData set, before this Awake runs; otherwise the
		// MouseLooks receive null.
		playerData = pc.playerData;
		mouseLooks = GetComponentsInChildren<MouseLook> ();
		foreach (MouseLook i in mouseLooks) {
			i.playerData = playerData;
			i.playerControl = pc;
		}
		MainCameraTransform = Camera.main.GetComponent<Transform> ();
		passive = GetComponent<NetRates> ();


	}

	void Start ()
	{
		RealignCamera ();
	}

	void FixedUpdate ()
	{
		// The Jump axis supplies the vertical force, and each axis is scaled by the matching
		// MoveForce component.
		Vector3 f = new Vector3 (Input.GetAxis ("Horizontal Movement") * MoveForce.x, Input.GetAxis ("Jump") * MoveForce.y, Input.GetAxis ("Vertical Movement") * MoveForce.z);
		MyRigidbody.AddForce (
			ForceSource.TransformVector (f)
		);
		passive.UpdatePos (MyTransform.position);
	}

	private void RealignCamera ()
	{
		// Recording the parent tells PlayerController where the camera sits, and zeroing the local
		// pose snaps the camera onto the container.
		pc.CurrentCameraParent = CameraContainer;
		MainCameraTransform.SetParent (CameraContainer);
		MainCameraTransform.localPosition = Vector3.zero;
		MainCameraTransform.localRotation = Quaternion.identity;
	}
}
