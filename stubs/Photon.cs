// Stand-in for Photon PUN (not Photon PUN): the room is this process, so an RPC runs at once on the [PunRPC] methods of the views sharing its viewID.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public enum PhotonTargets { All, Others, MasterClient, AllBuffered, OthersBuffered, AllViaServer, AllBufferedViaServer }

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute { }

public class PhotonStream { }

public struct PhotonMessageInfo { }

public class PhotonView : UnityEngine.MonoBehaviour
{
    public int viewID;
    public bool isMine;

    // Others and OthersBuffered skip this view; every other target includes it.
    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        object[] args = parameters ?? new object[0];
        bool others = target == PhotonTargets.Others || target == PhotonTargets.OthersBuffered;
        var views = new List<PhotonView>();
        if (!others && this != null) views.Add(this);
        foreach (PhotonView v in UnityEngine.Object.FindObjectsOfType<PhotonView>())
            if (v != null && v.viewID == viewID && !ReferenceEquals(v, this) && !views.Contains(v)) views.Add(v);
        foreach (PhotonView v in views)
        {
            if (v == null) continue;
            bool found = false;
            foreach (Component c in v.gameObject.GetComponents<Component>())
            {
                if (c == null) continue;
                MethodInfo m = FindRpc(c.GetType(), methodName, args.Length);
                if (m == null) continue;
                found = true;
                try { m.Invoke(c, args); }
                catch (TargetInvocationException e) when (e.InnerException != null)
                {
                    // As an exception in a received RPC is, on each client: logged.
                    Debug.LogException(e.InnerException);
                }
            }
            if (!found)
                Debug.LogError("PhotonView with ID " + v.viewID + " has no method \"" + methodName + "\" marked with [PunRPC] taking " + args.Length + " argument(s).");
        }
    }

    // The most derived declaration wins, so an overridden RPC runs once.
    static MethodInfo FindRpc(Type type, string name, int argCount)
    {
        for (Type t = type; t != null && t != typeof(UnityEngine.MonoBehaviour); t = t.BaseType)
            foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (m.Name == name && m.GetParameters().Length == argCount && m.IsDefined(typeof(PunRPC), true))
                    return m;
        return null;
    }
}

namespace Photon
{
    public class MonoBehaviour : UnityEngine.MonoBehaviour
    {
        public PhotonView photonView => GetComponent<PhotonView>();
    }

    public class PunBehaviour : Photon.MonoBehaviour { }
}
