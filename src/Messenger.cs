using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Message hub behind Message. Objects register for a message type; Send calls the message's
/// "_Name" handler (SendMessage) on every object registered for that exact type before it returns.
/// </summary>
public class Messenger : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake; later copies destroy themselves.
    /// </summary>
    public static Messenger instance;

    /// <summary>
    /// Receivers by message type. Kept static so objects may register in Awake, before the
    /// messenger itself has woken.
    /// </summary>
    private static Dictionary<Type, List<GameObject>> sReceivers = new Dictionary<Type, List<GameObject>>();

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
            return;
        }
        DontDestroyOnLoad(this);
    }

    /// <summary>
    /// Adds the object to the receivers of the message type; registering twice has no extra effect.
    /// </summary>
    public static void Register(Type messageType, GameObject receiver)
    {
        List<GameObject> receivers;
        if (!sReceivers.TryGetValue(messageType, out receivers))
        {
            receivers = new List<GameObject>();
            sReceivers[messageType] = receivers;
        }
        if (!receivers.Contains(receiver))
        {
            receivers.Add(receiver);
        }
    }

    public static void Unregister(Type messageType, GameObject receiver)
    {
        List<GameObject> receivers;
        if (sReceivers.TryGetValue(messageType, out receivers))
        {
            receivers.Remove(receiver);
        }
    }

    /// <summary>
    /// Delivers at once to the receivers registered when the send begins. Handlers may register or
    /// unregister during delivery; destroyed receivers are skipped and dropped.
    /// </summary>
    public void Send(Message message)
    {
        List<GameObject> receivers;
        if (!sReceivers.TryGetValue(message.GetType(), out receivers))
        {
            return;
        }
        GameObject[] targets = receivers.ToArray();
        foreach (GameObject go in targets)
        {
            if (go != null)
            {
                go.SendMessage(message.functionName, message, SendMessageOptions.DontRequireReceiver);
            }
        }
        receivers.RemoveAll(go => go == null);
    }
}
