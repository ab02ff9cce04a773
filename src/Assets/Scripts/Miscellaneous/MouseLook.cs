/*
 * Turns its transform from mouse input on the chosen axes, but only while the player controller
 * reports IsMine. Both-axis mode takes yaw from the current angle plus mouse X and keeps a clamped
 * pitch total. The single-axis modes turn yaw freely or keep clamped pitch or roll totals. Every
 * input is scaled by the axis sensitivity and the player's MouseSensitivity.
 */
using UnityEngine;

[AddComponentMenu ("Camera-Control/Mouse Look")]
public class MouseLook : MonoBehaviour
{
	public enum RotationAxes
	{
		MouseXAndY = 0,
		MouseX = 1,
		MouseY = 2,
		MouseZ = 3
	}

	public RotationAxes axes = RotationAxes.MouseXAndY;
	public float sensitivityX = 1f;
	public float sensitivityY = 1f;
	public float sensitivityZ = 1f;
	public float minimumX = -360f;
	public float maximumX = 360f;
	public float minimumY = -60f;
	public float maximumY = 60f;
	public float minimumZ = -360f;
	public float maximumZ = 360f;
	private float rotationY = 0f;
	private float rotationZ = 0f;
	private Transform MyTransform;
	/// <summary>
	/// HumanController's Awake fills in both fields, and Update uses them with no null check.
	/// </summary>
	public PlayerData playerData;
	public PlayerController playerControl;

	void Awake ()
	{
		MyTransform = GetComponent<Transform> ();
	}

	void Update ()
	{
        
		if (playerControl.IsMine) {
			if (axes == RotationAxes.MouseXAndY) {
				float rotationX = MyTransform.localEulerAngles.y + Input.GetAxis ("Mouse X") * sensitivityX * playerData.MouseSensitivity;
                
				// Pitch is kept in a field and clamped, because reading it back from euler angles
				// would wrap into 0–360 and break the clamp: -10 reads back as 350.
				rotationY += Input.GetAxis ("Mouse Y") * sensitivityY * playerData.MouseSensitivity;
                rotationY = Mathf.Clamp (rotationY, minimumY, maximumY);

				MyTransform.localEulerAngles = new Vector3 (-rotationY, rotationX, 0);
			} else if (axes == RotationAxes.MouseX) {
				MyTransform.Rotate (0f, Input.GetAxis ("Mouse X") * sensitivityX * playerData.MouseSensitivity, 0f);
			} else if (axes == RotationAxes.MouseY) {
				rotationY += Input.GetAxis ("Mouse Y") * sensitivityY * playerData.MouseSensitivity;
				rotationY = Mathf.Clamp (rotationY, minimumY, maximumY);

				MyTransform.localEulerAngles = new Vector3 (-rotationY, MyTransform.localEulerAngles.y, 0f);
			} else {
				// This branch also catches MouseZ and any other value not matched above, rolling
				// from mouse Y.
				rotationZ += Input.GetAxis ("Mouse Y") * sensitivityZ * playerData.MouseSensitivity;
				rotationZ = Mathf.Clamp (rotationZ, minimumZ, maximumZ);

				MyTransform.localEulerAngles = new Vector3 (MyTransform.localEulerAngles.x, MyTransform.localEulerAngles.y, rotationZ);
			}
		}

	}

	void Start ()
	{
		// Freezing the rigidbody's rotation keeps physics from fighting the rotation set by the
		// mouse.
		if (GetComponent<Rigidbody> ()) {
			GetComponent<Rigidbody> ().freezeRotation = true;
		}
        
	}

	public void SetPlayerData (PlayerData playerdata)
	{
		playerData = playerdata;
	}
}
