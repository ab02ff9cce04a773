/*
 * Keeps a pooled physics prop in step over the network by sending its local position and a 32-bit
 * packed rotation, then blending toward the latest received pose on remote copies. Awake returns a
 * not-yet-initialised public-domain root to the pool, and on the server it announces a spawn that
 * carries the prop type as a byte. SetData reads the pose, flips the rotation's sign when needed
 * so blending takes the short path, and passes the same reader on to non-root children.
 * RemoteUpdate then moves the transform between OutData.start and OutData.end using the base
 * class's interpolation factor.
 */
using UnityEngine;
using LiteNetLib.Utils;

public class PhysicsPropSync : NetworkSync
{
    public PhysicsPropType propType;
    GameObject prop;
    public override void Awake()
    {
        base.Awake();
        // Only the root handles pooling and spawning, so child syncs stop here after the base
        // setup.
        if (!IsRoot)
        {
            return;
        }
        if (IsPublicDomain&&!HasInited)
        {
            NetData.DisposePooledInstance(MyObjType, gameObject,MyTransform);
            if (server.multiplayer.IsServer)
            {
				// The -1 and the prop type byte go into the spawn message; PostInit reads one byte
				// back as the prop type.
				server.SendSpawnObject(-1,MyObjType, (byte)propType);
			}
		}
    }
    public override void Init(NetworkObjectType typ, long owner, long id)
    {
        base.Init(typ, owner, id);
        HasInited = true;
    }
    public override void PostInit(NetDataReader reader)
    {
		propType = (PhysicsPropType)reader.GetByte();
	}
    public override void GetData(ref NetDataWriter writer)
    {
        lock (InData)
        {
            // Order matters: SetData reads a Vector3 and then a uint in the same sequence.
            writer.Put(InData.position);
            writer.Put(Quat_32b.Convert(InData.rotation));
        }
    }
    Quaternion LastRot = Quaternion.identity;
    Quaternion NextRot = Quaternion.identity;
    Vector3 NextPos;
    public override void SetData(ref NetDataReader reader)
    {
        NextPos = reader.GetVector3();
		NextRot = Quat_32b.Convert(reader.GetUInt());
        lock (OutData)
        {
            LastRot = OutData.start.rotation;
        }
        //do one final quat normalization check since packetwise,
        //quat ranges can be a maximum opposately signed
        if (Quaternion.Dot(LastRot, NextRot) < 0)
        {
            NextRot.Set(-NextRot.x, -NextRot.y,-NextRot.z,-NextRot.w);
        }
        lock (OutData)
        {
            OutData.end.rotation = NextRot;
            OutData.end.position = NextPos;
        }
        if(IsRoot)
        {
            // The shared reader is consumed in SyncList order, so each child reads its own bytes
            // after the root's; the IsRoot check keeps the root from reading twice.
            foreach(var i in SyncList)
            {
                if(!i.IsRoot)
                {
                    i.SetData(ref reader);
                }
            }
        }
    }
    public override void LocalUpdate()
    {
		
    }
    public override void RemoteUpdate()
    {
        lock (OutData)
        {
            // LerpUnclamped lets t above 1 carry the position past the end point, while
            // Quaternion.Lerp clamps rotation at the end value.
            MyTransform.localPosition = Vector3.LerpUnclamped(OutData.start.position, OutData.end.position, MainThreadData.t);
            MyTransform.localRotation = Quaternion.Lerp(OutData.start.rotation, OutData.end.rotation, MainThreadData.t);
        }
        netRates.UpdatePos(MyTransform.localPosition);
    }
}
