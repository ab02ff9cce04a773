using System;
using LiteNetLib.Utils;
using UnityEngine;

public class HumanSync : NetworkSync
{
    private Vector3 NextPos;
    public float MaxExtrapolationRatio = 1.5f;
    private Quaternion LastRot = Quaternion.identity;
    private Quaternion NextRot = Quaternion.identity;

    public override void Init(NetworkObjectType typ, long owner, long id)
    {
        base.Init(typ, owner, id);
        if (IsMine)
        {
            // Gravity is switched on only for the owning copy; other copies are placed from
            // network data.
            GetComponent<Rigidbody>().useGravity = true;
        }
    }

    #region State Data Overrides
    public override void GetData(ref NetDataWriter writer)
    {
        // Writes the position, then the rotation packed into 4 bytes. SetData reads them back in
        // that order, after the base class's part.
        lock(InData)
        {
            writer.Put(InData.position);
            writer.Put(Quat_32b.Convert(InData.rotation));
        }
    }

    public override void SetData(ref NetDataReader reader)
    {
        //Allow the base class to update
        base.SetData(ref reader);

        //Then we try to smooth out the rotations
        NextPos = reader.GetVector3();
        NextRot = Quat_32b.Convert(reader.GetUInt());

        //A quaternion and its negation describe the same rotation,
        //but lerping between mismatched signs can look really mean.
        lock (OutData)
        {
            LastRot = OutData.start.rotation;
        }
        // Example: last (0,0,0,1) and next (0,0,0,-1) give sums 0,0,0,0, all below 1, so next
        // becomes (0,0,0,1). Identity to identity gives a w sum of 2 and is left alone.
        if (LastRot.x + NextRot.x < 1f && LastRot.y + NextRot.y < 1f && LastRot.z + NextRot.z < 1f && LastRot.w + NextRot.w < 1)
        {
            NextRot.Set(-NextRot.x, -NextRot.y, -NextRot.z, -NextRot.w);
        }

        lock (OutData)
        {
            OutData.end.rotation = NextRot;
            OutData.end.position = NextPos;
        }

        if (IsRoot)
        {

            // Children read their data from the same reader in SyncList order, so the sender must
            // write them in that order.
            foreach (NetworkSync sync in SyncList)
            {
                //Don't get running recursive applications of this function, only 
                //update children, and they'll update their children
                if (sync.IsRoot == false)
                {
                    sync.SetData(ref reader);
                }
            }
        }
    }
    #endregion

    public override void LocalUpdate()
    {
        //do nothing since Humans currently do nothing but update the rigidbody positions
        //and stuff of which are physical, so have to be done in fixedupdates
    }

    public override void RemoteUpdate()
    {
        base.RemoteUpdate();

        // LerpUnclamped below extrapolates past the latest state when t is above 1. The clamp caps
        // this at 1.5, half a step beyond the target.
        if (MainThreadData.t > MaxExtrapolationRatio)
        {
            MainThreadData.t = MaxExtrapolationRatio;
        }


        //When the server's doing stuff, we just rely on our client to send us updates.
        //If a client runs ahead of themselves for some reason,
        //instead of waiting till they can catch up, the server just accepts what it's given
        //without caring about their inaccurate statechange time
        if (client.multiplayer.IsServer)
        {
            lock(OutData)
            {
                MyTransform.localPosition = OutData.end.position;
                MyTransform.localRotation = OutData.end.rotation;
            }
            netRates.UpdatePos(MyTransform.position);

        }
        else
        {
            
            lock (OutData)
            {
                MyTransform.localRotation = Quaternion.LerpUnclamped(OutData.start.rotation, OutData.end.rotation, MainThreadData.t);
                MyTransform.localPosition = Vector3.LerpUnclamped(OutData.start.position, OutData.end.position, MainThreadData.t);
            }
            netRates.UpdatePos(MyTransform.position);
        }
    }

}
