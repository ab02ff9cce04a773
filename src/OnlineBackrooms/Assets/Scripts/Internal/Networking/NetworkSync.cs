using UnityEngine;
using LiteNetLib.Utils;
using System;
using System.Threading;

/// <summary>
/// Abstract class that provides a class blueprint for all syncable 
/// objects to conform to.
/// </summary>
[RequireComponent(typeof(NetRates))]
public abstract class NetworkSync:MonoBehaviour
{
	/// <summary>
	/// The minimum dimensionality of data that needs to be stored to accurately interpolate
	/// This is the start and end of the dimension representation.
	/// </summary>
	protected class SyncedTransform 
	{
		public Vector3 position;
		public Quaternion rotation;
		public void Reset()
		{
			position = UnityEngine.Vector3.zero;
			rotation = UnityEngine.Quaternion.identity;
		}
	}
	protected class SyncedData
	{
		public SyncedTransform start = new SyncedTransform();
		public SyncedTransform end = new SyncedTransform();
		public void Reset()
		{
			start.Reset();
			end.Reset();
		}
	}
	protected SyncedTransform InData = new SyncedTransform();
	protected SyncedData OutData = new SyncedData();
	/// <summary>
	/// The shared copy is only touched under its lock; the main-thread and network copies each
	/// belong to one thread.
	/// </summary>
	protected class ThreadDataCopy
	{
		public float t;
		/// <summary>
		/// deltaT starts at 1 so t is finite before the first packet arrives.
		/// </summary>
		public float deltaT = 1;
		public float time = 1;
	}
	protected ThreadDataCopy MainThreadData = new ThreadDataCopy();
	protected ThreadDataCopy SharedThreadData = new ThreadDataCopy();
	protected ThreadDataCopy NetworkThreadData = new ThreadDataCopy();


	public NetworkLOD lod;


	public NetworkObjectType MyObjType;
	public bool IsPublicDomain;//If true, network calculation on the object can be done by both parties (gravity algorithms)
	public long OwnerID;
	public long ObjectID;
	public NetworkSync[] SyncList;
	[NonSerialized]
	public NetRates netRates;
	[NonSerialized]
	public Transform MyTransform;
	[NonSerialized]
	public Rigidbody MyRigidbody;

	[NonSerialized]
	public bool IsRoot = false;
	[NonSerialized]
	public bool HasInited = false;
	public bool IsMine;

	protected LevelController levelControl;
	protected Client client;
	protected Server server;

	//Specialized objects can get collections of other objects to convert them faster
	public abstract void GetData(ref NetDataWriter writer);

	public virtual void Awake()
	{
		// This includes this component itself, so a root writes and reads its own data as well as
		// its children's.
		SyncList = GetComponentsInChildren<NetworkSync>();
		levelControl= GameObject.FindWithTag("LevelControl").GetComponent<LevelController>();
		client = levelControl.multiplayer.client;
		server = levelControl.multiplayer.server;
		netRates = GetComponent<NetRates>();
		MyTransform = GetComponent<Transform>();
		MyRigidbody = GetComponent<Rigidbody>();
		InData.Reset();
		OutData.Reset();
		// Needs lod set in the inspector and a main camera present.
		lod.Init(GetComponent<Transform>(), Camera.main.transform);
	}
	public virtual void Init(NetworkObjectType typ, long owner,long id)
	{
		OwnerID = owner;
		ObjectID = id;
		MyObjType = typ;
		IsRoot = true;
		if(client.MyPlayerID == owner)
		{
			// Ownership is pushed down to every child sync, not only the root.
			foreach(var i in SyncList)
			{
				i.IsMine = true;
			}
		}
		HasInited = true;
	}
	public virtual void PostInit(NetDataReader reader)
	{
		Logger.LogError("Called PostInit on "+name+" which does not define it",Log_Channel.DEFAULT);
	}
	public virtual void Update()
	{
		if (!client.multiplayer.IsConnected)
		{
			return;
		}
		// GetData and SetData read InData under this same lock.
		lock (InData)
		{
			InData.position = MyTransform.localPosition;
			InData.rotation = MyTransform.localRotation;
		}
		// The local player drives owned objects, and the server drives public-domain ones.
		if (IsMine||(IsPublicDomain && client.multiplayer.IsServer))
		{
			LocalUpdate();
		}
		else
		{
			RemoteUpdate();
		}
	}

	//Lock everything associated with the relative networking thread, then swap
	public virtual void LateUpdate()
	{
		if (!client.multiplayer.IsConnected)
		{
			return;
		}
		// Resamples after other scripts have moved the object; locally driven objects run
		// LocalUpdate in both Update and LateUpdate.
		if (IsMine || (IsPublicDomain && client.multiplayer.IsServer))
		{
			lock (InData)
			{
				InData.position = MyTransform.localPosition;
				InData.rotation = MyTransform.localRotation;
			}
			LocalUpdate();
		}
	}
	private NetDataWriter writer = new NetDataWriter(64, true);
	public StateInfo GetState()
	{
		// Only a root that is locally owned or public-domain may produce state.
		if (!IsRoot||(!IsMine&&!IsPublicDomain))
		{
			Logger.LogError("Tried to get state from the wrong object", Log_Channel.NETWORKING);
			return null;
        }
		writer.Reset();
		foreach(var i in SyncList)
		{
			i.GetData(ref writer);
		}
		StateInfo info = new StateInfo();
		info.typ = lod.CurrentLod.Compression;
		info.RootID = ObjectID;
		info.data = new byte[writer.Length];
		// Copied out because the writer is reused and reset on the next call.
		Buffer.BlockCopy(writer.Data, 0, info.data, 0, writer.Length);
		return info;
	}
	//Reads data to interpolate on the network thread, copies into the other buffer in a deterministic way
	public virtual void SetData(ref NetDataReader reader)
	{
		//This operation should finish before the first remote update can be called.
		lock (OutData) lock (InData)
		{
            OutData.start.position = InData.position;
            OutData.start.rotation = InData.rotation;
        }
		lock (SharedThreadData)
		{
			// The time since the previous packet becomes the interval that the next frames
			// interpolate over.
			SharedThreadData.deltaT = SharedThreadData.time;
			SharedThreadData.time = 0;
			NetworkThreadData.deltaT = SharedThreadData.deltaT;
        }
	}
	//do after packets assemble in data
	public virtual void RemoteUpdate()
	{
		lock (SharedThreadData)
		{
			SharedThreadData.time += Time.deltaTime;
			MainThreadData.time = SharedThreadData.time;
			MainThreadData.deltaT = SharedThreadData.deltaT;
		}
		// Two packets arriving before any frame time accumulates would leave deltaT at zero.
		if (MainThreadData.deltaT == 0)
		{
			MainThreadData.deltaT = 0.01f;
		}
		// Example: packets 0.1 s apart and 0.05 s since the latest give t = 0.5; at 0.15 s t
		// reaches 1.5.
		MainThreadData.t = MainThreadData.time / MainThreadData.deltaT;
	}
	public abstract void LocalUpdate();
}
