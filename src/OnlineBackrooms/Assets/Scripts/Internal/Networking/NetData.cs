/*
 * Holds the process-wide registry of networked objects. Non-root objects sit in one concurrent map
 * keyed by id. Root objects, and the subset owned locally, sit in per-type concurrent maps, next
 * to a per-type stack of pooled GameObjects. Awake must run first: until then the per-type arrays
 * and levelControl are null. Each NetworkObjectType value is cast to int or byte and used as an
 * index into these arrays, so indexing works only for values from 0 up to the number of enum names
 * minus one.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LiteNetLib.Utils;
using System.Collections.Concurrent;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Threading;
using LiteNetLib;

/// <summary>
/// This class holds all data about networked objects.
/// </summary>
public static class NetData
{
	/// <summary>
	/// These objects are solely for locking.
	/// </summary>
	public static LockType Lock = new LockType();
	public static LockType UniqueIDLock = new LockType();

	/// <summary>
	/// This is a hashmap of objects and their updates, giving immediate, direct access to the objects
	/// when handling packets of data.
	/// </summary>
	public static ConcurrentDictionary<long, NetObjData> Objects = new ConcurrentDictionary<long, NetObjData>();
	/// <summary>
	/// Indexed by NetworkObjectType; each map holds root objects of that type keyed by id.
	/// </summary>
	public static ConcurrentDictionary<long,NetRootObjData>[] RootObjects;
	/// <summary>
	/// Same layout as RootObjects, for roots registered as owned here.
	/// </summary>
	public static ConcurrentDictionary<long, NetRootObjData>[] MyRootObjects;
	/// <summary>
	/// One stack per NetworkObjectType of inactive instances ready to reuse.
	/// </summary>
	public static Stack<GameObject>[] PrefabPool;

	public static void Awake()
	{
		levelControl = GameObject.FindWithTag("LevelControl").GetComponent<LevelController>();
		// Array length is the count of enum names, so adding a type to the enum grows every table.
		RootObjects = new ConcurrentDictionary<long, NetRootObjData>[System.Enum.GetNames(typeof(NetworkObjectType)).Length];
		for(int i =0;i< RootObjects.Length;i++)
		{
			RootObjects[i] = new ConcurrentDictionary<long, NetRootObjData>();
		}
		MyRootObjects = new ConcurrentDictionary<long, NetRootObjData>[System.Enum.GetNames(typeof(NetworkObjectType)).Length];
		for (int i = 0; i < MyRootObjects.Length; i++)
		{
			MyRootObjects[i] = new ConcurrentDictionary<long, NetRootObjData>();
		}
		PrefabPool = new Stack<GameObject>[System.Enum.GetNames(typeof(NetworkObjectType)).Length];
		for (int i = 0; i < PrefabPool.Length; i++)
		{
			PrefabPool[i] = new Stack<GameObject>();
		}
	}
	#region Non-Root Objs
	public static bool HasObjID(long id)
	{
		return Objects.ContainsKey(id);
	}
	public static NetObjData GetObjFromID(long id)
	{
		NetObjData temp;
		if (Objects.TryGetValue(id, out temp))
		{
			return temp;
		}
		return null;
	}
	public static bool TryAddObject(long id, NetObjData data)
	{
	
		// On a duplicate id the existing entry is kept, and the log names what already holds the
		// id.
		if (Objects.TryAdd(id, data) == false)
		{
            NetObjData prev;
            Objects.TryGetValue(id, out prev);
            string val;
			if(prev == null)
			{
				val = "<null entry>";
			}
			else
			{
				if(prev.obj == null)
				{
					val = "<null obj>";
				}
				else
				{
					val = prev.obj.name;
				}
			}
			Logger.LogError("id " + id + " has already been bound to "+ val + "!",Log_Channel.NETWORKING);
			return false;
        }
		return true;
	}
	public static void UpdateObject(long id, NetObjData data)
	{
        // The indexer adds the id if it is missing and otherwise overwrites, with no duplicate
        // check.
        Objects[id] = data;
	}
	public static void AddOrUpdateObject(long id, NetObjData data)
	{
		Objects.AddOrUpdate(id, data, (key, oldValue) => data);
	}
	#endregion
	#region Root Objs
	public static NetRootObjData GetRootObject(NetworkObjectType typ,long id)
	{
		// Unlike GetObjFromID, a missing id throws KeyNotFoundException instead of returning null.
		return RootObjects[(byte)typ][id];
	}
	public static bool TryAddRootObject(NetworkObjectType typ,long id, NetRootObjData data)
	{
		if (RootObjects[(int)typ].TryAdd(id, data) == false)
		{
			NetRootObjData prev;
			RootObjects[(int)typ].TryGetValue(id, out prev);
			string val;
			if (prev == null)
			{
				val = "<null entry>";
			}
			else
			{
				if (prev.netSync == null)
				{
					val = "<null netsync>";
				}
				else
				{
					val = prev.netSync.name;
				}
			}
			Logger.LogError("id " + id + " has already been bound to " + val + "!", Log_Channel.NETWORKING);
			return false;
		}
		else
		{
			string name;
			if (data == null)
			{
				name = "<null entry>";
			}
			else
			{
				if (data.netSync == null)
				{
					name = "<null netsync>";
				}
				else
				{
					name = data.netSync.name;
				}
			}
			// Successful root registrations are logged too, which the non-root and MyRoot adds do
			// not do.
			Logger.Log("Added " + typ + " " + name+" "+ id, Log_Channel.NETWORKING, Log_Priority.NORMAL, Log_Type.DEFAULT);
		}
		return true;
	}
	public static void UpdateRootObject(NetworkObjectType typ,long id, NetRootObjData data)
	{
		RootObjects[(byte)typ][id] = data;
	}
	public static void AddOrUpdateRootObject(NetworkObjectType typ,long id, NetRootObjData data)
	{
		RootObjects[(int)typ].AddOrUpdate(id, data, (key, oldValue) => data);
	}
	#endregion
	#region MyRoot Objs
	public static NetRootObjData GetMyRootObject(NetworkObjectType typ, long id)
	{
		// Throws KeyNotFoundException when the id is not registered for this type.
		return MyRootObjects[(byte)typ][id];
	}
	public static bool TryAddMyRootObject(NetworkObjectType typ, long id, NetRootObjData data)
	{
		if (MyRootObjects[(int)typ].TryAdd(id, data) == false)
		{
			NetRootObjData prev;
			MyRootObjects[(int)typ].TryGetValue(id, out prev);
			string val;
			if (prev == null)
			{
				val = "<null entry>";
			}
			else
			{
				if (prev.netSync == null)
				{
					val = "<null netsync>";
				}
				else
				{
					val = prev.netSync.name;
				}
			}
			Logger.LogError("id " + id + " has already been bound to " + val + "!", Log_Channel.NETWORKING);
			return false;
		}
		return true;
	}
	public static void UpdateMyRootObject(NetworkObjectType typ, long id, NetRootObjData data)
	{
		MyRootObjects[(byte)typ][id] = data;
	}
	public static void AddOrUpdateMyRootObject(NetworkObjectType typ, long id, NetRootObjData data)
	{
		MyRootObjects[(int)typ].AddOrUpdate(id, data, (key, oldValue) => data);
	}
	#endregion
	public static UnityEngine.GameObject GetPooledInstance(NetworkObjectType typ)
	{
		// An empty pool gives null, so callers must create a fresh instance themselves.
		if(PrefabPool[(byte)typ].Count == 0)
		{
			return null;
		}
		return PrefabPool[(byte)typ].Pop();
	}
	public static void DisposePooledInstance(NetworkObjectType typ,GameObject obj,Transform transfrm)
	{
		// Deactivates the object and parents it under the level's PooledObjects before stacking it
		// for reuse by GetPooledInstance.
		obj.SetActive(false);
		transfrm.parent = levelControl.PooledObjects;
		PrefabPool[(byte)typ].Push(obj);
	}
	
	private static LevelController levelControl;
}

[Serializable]
public class NetworkObjectTypePair
{
	/// <summary>
	/// Serializable pairing of a type with a GameObject.
	/// </summary>
	public NetworkObjectType Typ;
	public GameObject obj;
}
public class DictionaryType
{

}

/// <summary>
/// This class contains information that only root objects need to know.
/// </summary>
public class NetRootObjData : DictionaryType, IComparable
{
	/// <summary>
	/// Ordering uses only typ; a null argument compares as smaller, and any other type throws.
	/// </summary>
	public long Owner;
	public StateUpdateType typ;
	public NetworkSync netSync;
	/// <summary>
	/// Ids of the objects grouped under this root.
	/// </summary>
	public long[] ObjIDs;
	public int CompareTo(object obj)
	{
		if (obj == null)
		{
			return 1;
		}
		NetRootObjData otherObj = obj as NetRootObjData;
		if (otherObj != null)
		{
			return this.typ.CompareTo(otherObj.typ);
		}
		else
		{
			throw new ArgumentException("Object is not a net root obj");
		}
	}
}
/// <summary>
/// This is the basic data components used in the data structure for each object
/// </summary>
public class NetObjData : DictionaryType
{
	public GameObject obj;
	public Transform transform;
	public NetworkSync netSync;
	public NetRates netRates;
	/// <summary>
	/// Caches the transform and the NetworkSync and NetRates components at construction;
	/// GetComponent yields null when a component is absent.
	/// </summary>
	public NetObjData(GameObject objct)
	{
		obj = objct;
		transform = obj.transform;
		netSync = obj.GetComponent<NetworkSync>();
		netRates = obj.GetComponent<NetRates>();
	}
}


/// <summary>
/// Built by NetworkSync.GetState: the LOD compression type, the root's ObjectID and a copy of the
/// written bytes.
/// </summary>
public class StateInfo
{
	public StateUpdateType typ;
	public long RootID;
	public byte[] data;
}
