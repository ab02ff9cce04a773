/*
 * This tracks an object's position relative to a reference transform and derives velocity,
 * acceleration and the change in acceleration by finite differences. It samples once per
 * FixedUpdate when UsesPhysics is set, otherwise once per LateUpdate. Translate and SetPos change
 * the stored previous position, so the next sample measures motion from that point instead. Reset
 * zeroes every rate.
 */
using UnityEngine;

public class RelRates : MonoBehaviour {
	
	public bool UseParentTransform;
	public bool UsesPhysics = true;
	public Vector3 vel = Vector3.zero;
	public Vector3 accel = Vector3.zero;
	public Vector3 deltaAccel = Vector3.zero;
	public Vector3 pos;

	[System.NonSerialized]
	public Vector3 lastDelta;
	[System.NonSerialized]
	public Vector3 lastpos = Vector3.zero;
	[System.NonSerialized]
	public Vector3 lastvel;
	[System.NonSerialized]
	public Vector3 lastaccel = Vector3.zero;

	public bool RelativityModified;


	public Transform RelativeTo;
	Transform self;
	Transform scene;
	Transform LastRelativeTo;

	void Start () {
		// Start needs an object tagged LevelControl that has a LevelController. Its Scene becomes
		// the default reference.
		scene = GameObject.FindWithTag("LevelControl").GetComponent<LevelController>().Scene;
		if (!RelativeTo)
			RelativeTo = scene;
		if (UseParentTransform)
			self = transform.parent;
		else
			self = transform;
		pos = self.position-RelativeTo.position;
		lastpos = pos;
	}
	void LateUpdate() {
		if(!UsesPhysics) {
			pos = self.position - RelativeTo.position;
			lastvel = vel;
			// For example, moving 0.2 in a 0.02 s step gives a vel of 10. accel is the change in
			// velocity per sample and is not divided by time.
			vel = (pos - lastpos)/Time.deltaTime;
			lastpos = pos;
			accel = vel-lastvel;
			deltaAccel = accel-lastaccel;
			lastaccel = accel;

			// After a Translate, lastDelta survives exactly one sample before it is zeroed.
			if(RelativityModified)	RelativityModified = false;
			else lastDelta = Vector3.zero;
		}
	}
	void FixedUpdate () {
		if(UsesPhysics) {
			pos = self.position - RelativeTo.position;
			lastvel = vel;
			vel = (pos - lastpos)/Time.deltaTime;
			lastpos = pos;
			accel = vel-lastvel;
			deltaAccel = accel-lastaccel;
			lastaccel = accel;

			if(RelativityModified)	RelativityModified = false;
			else lastDelta = Vector3.zero;
		}
	}
	/// <summary>
	/// Shifting lastpos by delta means that if the object also moved by delta, that move is left
	/// out of the next velocity.
	/// </summary>
	public void Translate(Vector3 delta) {
		lastpos += delta;
		lastDelta = delta;
		RelativityModified = true;
	}
	public void SetPos(Vector3 newpos) {
		lastpos = newpos;
		lastDelta = Vector3.zero;
		RelativityModified = true;
	}
	public void Reset() {
		pos = lastpos = self.position - RelativeTo.position;
		vel = lastvel = accel = lastaccel = deltaAccel = Vector3.zero;
	}
}
