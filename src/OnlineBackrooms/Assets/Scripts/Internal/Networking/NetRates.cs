/*
 * Works out frame-to-frame velocity, acceleration and change in acceleration for a transform,
 * measured relative to RelativeTo (the scene root by default). Elapsed time is the frame-count gap
 * multiplied by Time.fixedDeltaTime. UpdatePos is meant to run after the root has set its
 * position.
 */
using System;
using UnityEngine;

//This component calculates position rates.
public class NetRates : MonoBehaviour
{
	public Vector3 pos;
	public Vector3 vel = Vector3.zero;
	public Vector3 accel = Vector3.zero;
	public Vector3 deltaAccel = Vector3.zero;
	[NonSerialized]
	public Vector3 lastpos = Vector3.zero;
	[NonSerialized]
	public Vector3 lastvel;
	[NonSerialized]
	public Vector3 lastDelta;
	[NonSerialized]
	public Vector3 lastaccel = Vector3.zero;
	private int LastTime;
	public Transform RelativeTo;
	private Transform LastRelativeTo;
	private float DeltaTime;
	public bool UseParentTransform;
	private Transform self;
	private Transform scene;
	public bool RelativityModified;
	/// <summary>
	/// A frame gap larger than this is treated as the frame counter having wrapped past
	/// int.MaxValue.
	/// </summary>
	private const int FRAMES_UNTIL_OVERFLOW = 1048576;
	public void Start()
	{
		scene = GameObject.FindWithTag("LevelControl").GetComponent<LevelController>().Scene;
		if (!RelativeTo)
		{
			RelativeTo = scene;
		}
		if (UseParentTransform)
		{
			// With UseParentTransform, the parent's position is tracked instead of this object's
			// own.
			self = transform.parent;
		}
		else
		{
			self = transform;
		}
		pos = self.position - RelativeTo.position;
		lastpos = pos;
		DeltaTime = Time.frameCount;
	}
	//called after position has been set in root object
	public void UpdatePos(Vector3 newpos)
	{
		if(Mathf.Abs(Time.frameCount - LastTime) > FRAMES_UNTIL_OVERFLOW)
		{
			int gapUntilEnd = int.MaxValue - LastTime;
			int gapFromBeginning = (Time.frameCount - int.MinValue);
			// Wrapped case: the time is the distance from LastTime up to int.MaxValue plus the
			// distance from int.MinValue to now.
			DeltaTime = (gapUntilEnd + gapFromBeginning) * Time.fixedDeltaTime;
        }
		else
		{
			DeltaTime = (Time.frameCount - LastTime) * Time.fixedDeltaTime;
		}
		// A second call in the same frame gives zero elapsed time; it returns before the velocity
		// division.
		if (DeltaTime == 0)
		{
			DeltaTime++;
			return;
		}
		pos = self.position-RelativeTo.position;
		lastvel = vel;
		vel = (pos - lastpos)/DeltaTime;
		lastpos = pos;
		accel = vel - lastvel;
		deltaAccel = accel - lastaccel;
		lastaccel = accel;
		// lastDelta survives only the one update after RelativityModified is set, and is zeroed
		// after that.
		if(RelativityModified)
		{
			RelativityModified = false;
		}
		else
		{
			lastDelta = Vector3.zero;
		}
		LastTime = Time.frameCount;
	}
	public void Reset()
	{
		// Clears all rates so the next UpdatePos starts from rest at the current position.
		pos = lastpos = self.position - RelativeTo.position;
		vel = lastvel = accel = lastaccel = deltaAccel = Vector3.zero;
	}
}
