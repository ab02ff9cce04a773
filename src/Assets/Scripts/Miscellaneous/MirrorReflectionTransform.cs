/*
 * Places this camera at the main camera's mirror image across a flat mirror and clips its view at
 * the mirror plane. Each frame it takes the side of the mirror normal that faces the player and
 * reflects the player's position through the plane. It then aims the camera with a rotation
 * derived from the player's forward and bends the projection so that nothing between the camera
 * and the mirror surface is drawn.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class MirrorReflectionTransform : MonoBehaviour
{
	private float intersectionDistance;
	private Camera c;
	public bool Reversed;
	public Transform Mirror;
	public bool TransformCamera = true;
	public bool TransformProjection = true;
	private Transform MyTransform;
	private Camera playerCamera;
	private Transform playerTransform;
	private Vector3 MirrorNormalDirection;
	private Vector3 MirrorNormal;

	void Start ()
	{
		c = GetComponent<Camera> ();
		MyTransform = transform;
		// The first vertex normal of the mirror mesh is taken as the surface normal of the whole
		// plane.
		MirrorNormalDirection = Mirror.TransformDirection (Mirror.GetComponent<MeshFilter> ().mesh.normals [0]);
		playerCamera = Camera.main;
		playerTransform = playerCamera.transform;
	}

	void Update ()
	{
		Vector3 CamPosToMirrorPos = playerTransform.position - Mirror.transform.position;
		// Turning the normal toward the player makes intersectionDistance the player's positive
		// distance from the plane, whichever side the player stands on.
		if (Vector3.Dot (CamPosToMirrorPos, MirrorNormalDirection) > 0) {
			MirrorNormal = MirrorNormalDirection;
		} else {
			MirrorNormal = -MirrorNormalDirection;
		}
		Plane m = new Plane (MirrorNormal, Mirror.position);
		Ray ray = new Ray (playerTransform.position, -MirrorNormal);
		m.Raycast (ray, out intersectionDistance);
		
		Vector3 intersection = ray.GetPoint (intersectionDistance);

		if (TransformCamera) {
			// Stepping the same distance again past the plane point puts the camera on the far
			// side: a player 3 units in front ends up 3 units behind.
			MyTransform.position = intersection - intersectionDistance * MirrorNormal;
			if (!Reversed) {
				Quaternion r = Quaternion.FromToRotation (-playerTransform.forward, MirrorNormal);
				MyTransform.LookAt (MyTransform.position + r * MirrorNormal, Vector3.up);
			} else {
				// With Reversed, the look direction and up vector are swapped, and the player's
				// roll is subtracted after the look.
				Quaternion r = Quaternion.FromToRotation (playerTransform.forward, -MirrorNormal);
				MyTransform.LookAt (MyTransform.position + r * MirrorNormal, -Vector3.up);
				MyTransform.Rotate (0f, 0f, -playerTransform.rotation.eulerAngles.z);
			}
		}
		if (TransformProjection) {

			// The plane is given in this camera's space so that the projection's near plane can be
			// tilted onto it.
			Vector4 clipPlane = CameraSpacePlane (c, Mirror.position, MirrorNormal, 1f);
			c.projectionMatrix = CalculateObliqueMatrixOrtho (c.projectionMatrix, clipPlane);
			c.nearClipPlane = intersectionDistance + 0.1f;
		}
	}

	Matrix4x4 CalculateObliqueMatrixOrtho (Matrix4x4 projection, Vector4 clipPlane)
	{
		// Oblique near-plane method: q is the frustum corner opposite the clip plane. Scaling the
		// plane by 2 / dot(plane, q) and replacing the third row with it minus the fourth row
		// makes the clip plane the new near plane.
		Vector4 q = projection.inverse * new Vector4 (Mathf.Sign (clipPlane.x), Mathf.Sign (clipPlane.y), 1f, 1f);
		Vector4 c = clipPlane * (2.0f / (Vector4.Dot (clipPlane, q)));

		projection [2] = c.x - projection [3];
		projection [6] = c.y - projection [7];
		projection [10] = c.z - projection [11];
		projection [14] = c.w - projection [15];

		return projection;
	}

	Vector4 CameraSpacePlane (Camera cam, Vector3 pos, Vector3 normal, float sideSign)
	{
		Matrix4x4 m = cam.worldToCameraMatrix;
		Vector3 cpos = m.MultiplyPoint (pos);
		Vector3 cnormal = m.MultiplyVector (normal).normalized * sideSign;
		return new Vector4 (cnormal.x, cnormal.y, cnormal.z, -Vector3.Dot (cpos, cnormal));
	}

}
