using UnityEngine;

/// <summary>
/// Magnet image contents:
/// 
/// Also see:
/// MagnetController for the magnet logic
/// </summary>
public class MagnetImageContents : MonoBehaviour, MagnetContents
{
    public GameObject ImageObj;
	public Texture2D Tex;
	public string ImageName;
	public MagnetController ParentMagnet;
	public float BorderSh;			// border around the image in screen pixels
	
	/// <summary>
	/// Bounds the total Width of our border as a world dimension
	/// </summary>
	/// <value>The width border.</value>
	public float WidthBorder {
		get {
			return PlayAreaConstants.ShToWorld(BorderSh);
		}
	}
	
	/// <summary>
	/// Bounds the total Height of our border as a world dimension
	/// </summary>
	/// <value>The height border.</value>
	public float HeightBorder {
		get {
			return PlayAreaConstants.ShToWorld(BorderSh);
		}
	}
		
	/// <summary>
	/// Returns the bounds of the box plus the image.
	/// </summary>
	/// <returns>The bounds.</returns>
	public virtual Bounds GetBounds()
	{
		// Bounds are centred at the origin, not at the image's position, and require a parent
		// magnet.
		return new Bounds( Vector3.zero, ParentMagnet.Behavior.magnetSize);
	}
	
	/// <summary>
	/// Initializes the position.
	/// </summary>
	/// <param name="localPos">Local position.</param>
	public virtual void InitializePosition(Vector3 localPos)
	{
		// Small lift keeps the image just above the magnet surface to avoid z-fighting.
		localPos.y += 0.001f;
		ImageObj.transform.localPosition = localPos;
	}

	/// <summary>
	/// Gets or sets the text.
	/// </summary>
	/// <value>The text.</value>
	public virtual string text {
		get {
			return ImageName;
		}
		set {
			ImageName = value;
		}
	}

	public virtual bool GrayedOut {
		get {
			// Any tint other than white counts as grayed out, not only MagnetColors.Gray.
			return renderer.material.color != Color.white;
		}
		set {
			if (value)
			{
				renderer.material.color = MagnetColors.Gray;
			}
			else
			{
				renderer.material.color = Color.white;
			}
		}
	}
		
	/// <summary>
	/// Sets the parent.
	/// </summary>
	/// <param name="mag">Mag.</param>
	public virtual void SetParent(MagnetController mag)
	{
		ParentMagnet = mag;
		if (mag)
		{
			mag.OnContentsAssigned();
		}
	}
	
	/// <summary>
	/// Aligns the contents.  This seems complicated because
	/// we dont know if BorderSh % etc are general, and the image
	/// mesh may vary in size from image to image, so we can't
	/// go by local scale or position.
	/// </summary>
	/// <param name="mag">Mag.</param>
	public virtual void AlignContents(MagnetBehavior mag, TextAnchor align, bool overrideAlignment)
	{
		Vector3 sz = mag.magnetSize;
		
		float wb = PlayAreaConstants.ShToWorld(BorderSh);
		float hb = PlayAreaConstants.ShToWorld(BorderSh);
		
		// Image shrinks by the world-space border on x and z; y gets a small extra so it sits a
		// bit thicker than the magnet.
		ImageObj.transform.localScale = new Vector3(sz.x - wb, sz.y+0.01f, sz.z - hb);
	}
	
	/// <summary>
	/// Gets the parent magnet.
	/// </summary>
	/// <value>The parent magnet.</value>
	public MagnetController magnet {
		get {
			return ParentMagnet;
		}
	}
	
	/// <summary>
	/// Sets the image.
	/// </summary>
	/// <param name="img">Image.</param>
	public void SetImage(Texture2D img)
	{
		Tex = img;
		
		ImageObj.renderer.material.SetTexture("_MainTex", img);
		
		// Requires ParentMagnet to be set; there is no null check here, unlike SetParent.
		ParentMagnet.OnContentsAssigned();
	}
}
