using UnityEngine;

/** This class encapsulates the behavior of the buttons on the main menu paper. 
 * This should only be added as components on the button collider gameobjects and 
 * not as components of the main menu paper itself. 
 */
public class PaperTextureSpaceButton : GestureReceiver {
	/* Offsets are in texture pixels, x is from the left, y from the top.
	 */
	public int LeftOffsetPx;
	public int TopOffsetPx;
	public int Width;
	public int Height;
	
	public float ButtonHeight = 2.0f;
	public Transform Tx;
	public BoxCollider Collide;
	public RollingPaper ParentPaper;
	
  public virtual void SetupButton() {
		float paperX = this.ParentPaper.PaperX;
		float paperY = this.ParentPaper.PaperY;
		Texture tex = this.ParentPaper.IllustrationTex;
    Vector2 scale = this.ParentPaper.IllustrationScale;
    Vector2 otherScale = new Vector2(1.0f/scale.x, 1.0f/scale.y);
    float paperXArea = paperX * otherScale.x;
    float paperYArea = paperY * otherScale.y;
		float offLeft = (paperX - paperXArea) * 0.5f;
		float offTop = (paperY - paperYArea) * 0.5f;

		int texWidth = tex.width;
		int texHeight = tex.height;
		Asserts.Assert(texWidth >= this.LeftOffsetPx + this.Width);
		Asserts.Assert(texHeight >= this.TopOffsetPx + this.Height);
		
		float ratioLeft = (float)this.LeftOffsetPx / (float)texWidth;
		float ratioTop = (float)this.TopOffsetPx / (float)texHeight;
		offLeft += paperXArea * ratioLeft;
		offTop += paperYArea * ratioTop;
		
		float paperSubX = (float)this.Width / (float)texWidth * paperXArea;
		float paperSubY = (float)this.Height / (float)texHeight * paperYArea;
		
		// Moves from a top-left origin to the paper centre; Z is flipped so the top of the texture
		// is positive Z.
		offLeft -= this.ParentPaper.PaperX * 0.5f;
		offTop = this.ParentPaper.PaperY * 0.5f - offTop;
		
		this.Collide.size = new Vector3(paperSubX, this.ButtonHeight, paperSubY);
		// The collider center is its middle, so it is shifted by half its size from the top-left
		// corner.
		this.Collide.center = new Vector3(offLeft + this.Collide.size.x * 0.5f, 
		                      			  this.ParentPaper.UnrolledPaperHeight, 
		                                  offTop - this.Collide.size.z * 0.5f);
	}

	/// <summary>
	/// A tap on the unrolled paper's button rolls the paper out.
	/// </summary>
	public override void ReceiveTap(int fingerIndex, Vector2 fingerPos) {
		this.ParentPaper.RollOut();
	}

	public virtual void EnableButton() {
		FridgeFreezerInput.MakeOverride(this, null);

		if (!this.gameObject.activeSelf) {
			this.gameObject.SetActive(true);
		}
	}
	
	public virtual void DisableButton() {
		FridgeFreezerInput.RemoveInteractivity(this);
		this.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// A button left as the input override when it is disabled would keep capturing gestures, so it
	/// is removed here.
	/// </summary>
	protected virtual void OnDisable() {
		if (FridgeFreezerInput.IsOverride(this)) {
			Debug.LogWarning("TextureSpaceButton was override on disable. Removing override.");
			this.DisableButton();
		}
  }
}
