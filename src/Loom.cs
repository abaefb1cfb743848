using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs work handed over from other threads (network callbacks) on the main thread, in its Update.
/// </summary>
public class Loom : MonoBehaviour
{
    private static readonly List<Action> sActions = new List<Action>();

    /// <summary>
    /// May be called from any thread.
    /// </summary>
    public static void QueueOnMainThread(Action action)
    {
        lock (sActions)
        {
            sActions.Add(action);
        }
    }

    void Update()
    {
        Action[] actions;
        lock (sActions)
        {
            actions = sActions.ToArray();
            sActions.Clear();
        }
        foreach (Action action in actions)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogError("loom action failed:" + e);
            }
        }
    }
}
