// Part of the stand-in for the Unibill asset-store billing package (not a Unibill class): it
// delivers Unibiller's answers during frames.

using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A hidden object that calls Unibiller's queued answers in its next Update.
/// </summary>
internal class UnibillAnswers : MonoBehaviour
{
    private static UnibillAnswers sInstance;
    private static readonly List<Action> sPending = new List<Action>();

    internal static void Queue(Action answer)
    {
        if (sInstance == null)
        {
            // A new object (the first, or after Engine.Reset destroyed the old one) starts with
            // no answers left over.
            sPending.Clear();
            GameObject go = new GameObject("Unibiller");
            DontDestroyOnLoad(go);
            sInstance = go.AddComponent<UnibillAnswers>();
        }
        sPending.Add(answer);
    }

    void Update()
    {
        Action[] answers = sPending.ToArray();
        sPending.Clear();
        foreach (Action answer in answers) answer();
    }
}
