/*
 * On Awake during play, this fills a static map from each PhysicsPropType to its prefab, taken
 * from the Spawnables list. It also creates one empty GameObject stack per enum member. Both are
 * static, so every instance shares them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PhysicsPropManager : MonoBehaviour {
	[Serializable]
	public class PropTypePair {
		public PhysicsPropType Typ;
		public GameObject obj;
	}
	
    static Dictionary<PhysicsPropType,GameObject> TypeToPrefabDict = new Dictionary<PhysicsPropType, GameObject>();

	public PropTypePair[] Spawnables;
	public static Stack<GameObject>[] PrefabPool;

	//Set up prefab array ordered the same as the object type enum for faster lookups
	public void Awake() {
		if(!Application.isPlaying)	return;

		// This only compares counts. A short list logs a warning and setup continues, and if a
		// type appears twice the later entry wins.
		if(Spawnables.Length != Enum.GetNames(typeof(PhysicsPropType)).Length) {
			Logger.LogWarning("Some network object types were not defined!");
		}

		foreach(var spawnable in Spawnables) {
			TypeToPrefabDict[spawnable.Typ] = spawnable.obj;
		}

		PrefabPool = new Stack<GameObject>[Enum.GetNames(typeof(PhysicsPropType)).Length];

		for(int i=0;i<PrefabPool.Length;i++) {
			PrefabPool[i] = new Stack<GameObject>();
		}
	}
}
