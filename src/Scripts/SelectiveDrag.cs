/*
 * Applies drag per axis each physics step. It pushes a force against each local component of the
 * velocity and cuts angular velocity by a fraction per world axis. ApplyBonusDrag adds extra
 * linear drag for the next step only.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(RelRates))]
public class SelectiveDrag : MonoBehaviour {
	private Vector3 BonusDrag = Vector3.zero;
	public Vector3 Drag;
	public Vector3 AngularDrag;

	public RelRates relrates;
	Rigidbody MyRigidbody;
	Transform MyTransform;

	void Awake () {
		if (!relrates) {
			relrates = GetComponent<RelRates>();
		}
		MyRigidbody = GetComponent<Rigidbody>();
		MyTransform = relrates.transform;
	}
	void FixedUpdate(){
		Vector3 localOrientedVelocity = MyTransform.InverseTransformDirection(relrates.vel);

		Drag += BonusDrag;

		// For example, Drag.x 2 with local velocity x of 5 gives a relative force of -10 on x.
		MyRigidbody.AddRelativeForce(Drag.x * -localOrientedVelocity.x, Drag.y * -localOrientedVelocity.y, Drag.z * -localOrientedVelocity.z);
		MyRigidbody.angularVelocity -= new Vector3(MyRigidbody.angularVelocity.x * AngularDrag.x, MyRigidbody.angularVelocity.y * AngularDrag.y, MyRigidbody.angularVelocity.z * AngularDrag.z);

		Drag -= BonusDrag;
		BonusDrag = Vector3.zero;
	}

	public void ApplyBonusDrag(Vector3 drag){
		BonusDrag = drag;
	}
}
