/*
 * Spawns a gray-out overlay from GrayOutPrefab, sized to cover the fridge or freezer area, and can
 * block swiping in the matching input handler. Each area method builds a Bounds at
 * MagnetMaker.Freezer.GrayOutHeight and passes it to GrayOut. GrayOut creates the instance and
 * returns its Transform to the caller.
 */
using UnityEngine;

public class GrayOutArea
{
	public static Transform GrayOutFridge(bool stopSwipe=true)
	{
		float l = PlayAreaConstants.FridgeSize.Left;
		float r = PlayAreaConstants.FridgeSize.Right;
		float t = PlayAreaConstants.FridgeSize.Top;
		float b = PlayAreaConstants.FridgeSize.Bottom;
		float h = MagnetMaker.Freezer.GrayOutHeight;
		// Only the x edges go through WorldToSurfaceHeight at height h, and only the resulting x
		// is kept. The z edges are used as given.
		Vector3 right = PlayAreaConstants.WorldToSurfaceHeight(new Vector3(r, 0, 0), h);
		Vector3 left = PlayAreaConstants.WorldToSurfaceHeight(new Vector3(l, 0, 0), h);
		
		Bounds bounds = new Bounds();
		r = right.x;
		l = left.x;
		// The overlay is one unit thick and centered at height h.
		bounds.size = new Vector3(r-l, 1.0f, t-b);
		bounds.center = new Vector3((r+l)*0.5f, h, (t+b)*0.5f);
		
		if (stopSwipe)
		{
			FridgeHintInput.instance.SwipeAllowed = false;
		}
		
		return GrayOut(bounds);
	}
	
	public static Transform GrayOutFreezer(bool stopSwipe=true)
	{
		float l = PlayAreaConstants.FreezerSize.Left-0.5f;
		// The right edge sits halfway between the freezer's right side and the fridge's left side.
		float r = (PlayAreaConstants.FreezerSize.Right + PlayAreaConstants.FridgeSize.Left)*0.5f;
		float t = PlayAreaConstants.FreezerSize.Top;
		float b = PlayAreaConstants.FreezerSize.Bottom;
		float h = MagnetMaker.Freezer.GrayOutHeight;
		Vector3 right = PlayAreaConstants.WorldToSurfaceHeight(new Vector3(r, 0, 0), h);
		Vector3 left = PlayAreaConstants.WorldToSurfaceHeight(new Vector3(l, 0, 0), h);
		
		Bounds bounds = new Bounds();
		r = right.x;
		l = left.x;
		bounds.size = new Vector3(r-l, 1.0f, t-b);
		bounds.center = new Vector3((r+l)*0.5f, h, (t+b)*0.5f);
		
		if (stopSwipe)
		{
			FreezerInputHandler.instance.SwipeAllowed = false;
		}
		
		return GrayOut(bounds);
	}
	
	public static Transform GrayOut(Bounds b)
	{
		// Scale and position come straight from the bounds, so the prefab's unit size maps to the
		// bounds size.
		Transform tx = UnityEngine.Object.Instantiate(MagnetMaker.Freezer.GrayOutPrefab) as Transform;
		tx.localScale = b.size;
		tx.position = b.center;
		return tx;
	}
}
