/*
 * Chooses a networking detail level from the distance between a target and the player. Init sorts
 * the levels by MaxDistance ascending and starts at the nearest band, and must run before Update.
 * Update then picks the first band whose MaxDistance exceeds the current distance.
 */
using System;
using UnityEngine;

//This class is an abstract level of detail algorithm for networking
[Serializable]
public class NetworkLOD
{
	[Serializable]
	public class LODLevel : IComparable
	{
		public LODType Send;
		/// <summary>
		/// Upper distance bound for this level; the default Infinity matches every finite distance.
		/// </summary>
		public float MaxDistance = Mathf.Infinity;
		public StateUpdateType Compression = StateUpdateType.LOD_MID;
		public float SendRate = .1f;

		public int CompareTo(object obj)
		{
			if (obj == null)
			{
				return 1;
			}
			LODLevel otherLevel = obj as LODLevel;
			if (otherLevel != null)
			{
				return this.MaxDistance.CompareTo(otherLevel.MaxDistance);
			}
			else
			{
				throw new ArgumentException("Object is not a LOD Level");
			}
		}
	}
	/// <summary>
	/// The single default level makes any distance resolve to it.
	/// </summary>
	public LODLevel[] levels = new LODLevel[] { new LODLevel()};
	public LODLevel CurrentLod;
	private Transform MyTransform;
	private Transform PlayerTransform;
	public void Init(Transform Target, Transform Player)
	{
		MyTransform = Target;
		PlayerTransform = Player;
		Array.Sort(levels);
		CurrentLod = levels[0];
	}
	public void Update()
	{
		float Dist = Vector3.Distance(MyTransform.position, PlayerTransform.position);
		//Small number of elements, it's fine to do linear search.
		for (int i = 0; i < levels.Length; i++)
		{
			// With bands 10, 50 and Infinity, a distance of 30 fails 10 and matches 50; if no band
			// matches, CurrentLod keeps its previous value.
			if (Dist < levels[i].MaxDistance)
			{
				CurrentLod = levels[i];
				break;
			}
		}
	}
	public float GetSendRate()
	{
		return CurrentLod.SendRate;
	}
	/// <summary>
	/// Which transform parts a level sends, from nothing up to position, rotation and scale.
	/// </summary>
	public enum LODType
	{
		NONE,
		POS,
		ROT,
		POS_ROT,
		POS_ROT_SCALE,
	};
}
