/*
 * Each physics step, this pushes against the velocity that NetRates reports, scaled per local axis
 * by Drag. If the result is NaN, it logs a warning and applies no force.
 */
using UnityEngine;

public class HumanPassiveEffects : MonoBehaviour {
	Transform MyTransform;
	Rigidbody MyRigidbody;
	NetRates netRates;
	
	/// <summary>
	/// With the default y gain of 0, local vertical motion is not damped.
	/// </summary>
	public Vector3 Drag = new Vector3(10,0,10);

	void Awake () {
		MyTransform = GetComponent<Transform>();
		MyRigidbody = GetComponent<Rigidbody>();
		netRates = GetComponent<NetRates>();
	}
	
	void FixedUpdate () {
		Vector3 LocalVel = MyTransform.InverseTransformVector(netRates.vel);
		Vector3 targForce = -Vector3.Scale(LocalVel,Drag);
		if (float.IsNaN (targForce.x) || float.IsNaN (targForce.y) || float.IsNaN (targForce.z)) {
			Logger.LogWarning ("Velocity of " + name + " is NAN!",Log_Channel.PHYSICS);
			return;
		}
		MyRigidbody.AddRelativeForce(targForce);
	}
}
