/*
 * Holds a named box given by four edge coordinates and derives its horizontal center, width and
 * height from them; Unity can serialize it as part of inspector data.
 */
using System;
using UnityEngine;

[System.Serializable]
public struct BackElement
{
    public float Left;
    public float Right;
    public float Bottom;
    public float Top;

    public String Name;

    public float CenterX
    {
        get { return (Left + Right) * 0.5f; }

    }
    public float Height
    {
        get { return Top - Bottom; }

    }
    public float Width
    {
        get { return Right - Left; }

    }

    public BackElement(string name)
    {
        Name = name;
        // All edges start at zero, so width and height stay zero until the edges are set.
        Left = Right = Bottom = Top = 0;
    }

    public override string ToString()
    {
        return String.Format("{0}; Width: {1}; Height {2}\nLeft: {3} Right {4}; Bottom: {5} Top {6}",
            Name, Width, Height, Left, Right, Bottom, Top);
    }
}
