/*
 * Plain data holder for an icon's bounds, world edges, name and tap callback.
 */
using UnityEngine;

public class OverlayIcon{
	public delegate void IconFunc();
	public Bounds B;
	public float WorldLeft;
	public float WorldRight;
	public string Name;
	public IconFunc TapFunction;
}
