/*
 * Hands network payloads queued from other threads to whoever calls Update. Add copies the bytes
 * into a callback queued under a lock. Update drains the queue, running each callback with a fresh
 * reader over its bytes.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LiteNetLib;
using LiteNetLib.Utils;

public static class MainThreadDispatcher {
    public static LevelController levelControl;

    public static Queue<ThreadCallback> ExecutionQueue = new Queue<ThreadCallback>();

    public static void Update() {
        // The lock is held for the whole drain, so Add waits until every callback has run.
        // Callbacks queued by a running callback execute in this same pass.
        lock (ExecutionQueue) {
            while (ExecutionQueue.Count > 0) {
                ThreadCallback TC = ExecutionQueue.Dequeue();
                Logger.Log("Calling " + TC.GetName(), Log_Channel.MAIN_THREAD_DISPATCH, Log_Priority.NORMAL, Log_Type.DEFAULT);

                try {
                    TC.Invoke();
                } catch (Exception ex) {
                    Logger.LogError(ex.ToString(), Log_Channel.DEFAULT);
                }
            }
        }
    }

    public static void Add(Action<NetDataReader> func, byte[] data) {
        Logger.Log("Queueing " + func.Method.Name + " package size " + data.Length, Log_Channel.MAIN_THREAD_DISPATCH, Log_Priority.NORMAL, Log_Type.DEFAULT);

        lock (ExecutionQueue) {
            ExecutionQueue.Enqueue(new ThreadCallback(func, data));
        }
    }
}

public class ThreadCallback {
    private Action<NetDataReader> action;
    private byte[] argument;

    public ThreadCallback(Action<NetDataReader> func, byte[] arg) {
        action = func;
        // Copies the payload so the caller's buffer can change after queueing.
        argument = new byte[arg.Length];
        Buffer.BlockCopy(arg, 0, argument, 0, arg.Length);
    }

    public void Invoke() {
        NetDataReader reader = new NetDataReader(argument);
        action.Invoke(reader);
    }

    public string GetName(){
        return action.Method.Name;
    }
}
