/*
 * Tappable sub-area of the ripped paper that adds a box collider sized from the play area and
 * accepts input only while the paper is rolled in and the button is not hidden. Subclasses
 * override OnButtonTapped to act on a tap.
 */
using UnityEngine;

public class RippedPaperSubButton : RippedPaperSubarea {
	public float Depth = 1.5f;
  public BoxCollider Collide;
  public float YSizeCoeff;
  public float ScreenWidthCoeff;
  public bool EnableOverride;
  protected bool mHidden;

	public override void SetupSubArea () {
		// The collider is sized after the base call because that call sets localScale, which
		// SetupCollider divides by.
		base.SetupSubArea();
		this.SetupCollider();
	}
	
	/// <summary>
	/// EnableOverride picks the override gesture layer instead of the plain tap layer.
	/// </summary>
	private void EnableInput() {
    if (this.EnableOverride) {
		  FridgeFreezerInput.MakeInteractive(this,  
			    	FridgeFreezerInput.INTERACTIVE_LAYER.OVERRIDE_GESTURES);
    } else {
      FridgeFreezerInput.MakeInteractive(this, 
          FridgeFreezerInput.INTERACTIVE_LAYER.TAP_GESTURE);
    }
	}
	
	private void DisableInput() {
		FridgeFreezerInput.RemoveInteractivity(this);
	}
  
  private void SetupCollider() {
    float height = this.Height;
    // Width comes from the play area width, not from the sub-area's own Width.
    float width = PlayAreaConstants.playAreaWidth * ScreenWidthCoeff;
    
    height *= this.YSizeCoeff;
    Vector3 currScale = this.transform.localScale;
    // Dividing by localScale cancels the transform's scale so the collider's world size matches
    // the computed values.
    Vector3 colliderSize = new Vector3(
      width / currScale.x,
      Depth / currScale.y,
      height / currScale.z);
    Collide.size = colliderSize;
    
    // Shifts the collider center along x by half the screen offset, in local units.
    float offSetX = ScreenXOffset * 0.5f;
    offSetX /= currScale.x;
    Collide.center = new Vector3(offSetX, 0, 0.0f);
    
  }
  
  public override void ReceiveTap(int fingerIndex, Vector2 fingerPos) {
    this.OnButtonTapped();  
  }
  
  protected virtual void OnButtonTapped() {

  }
  
  public bool Hide {
    get { return this.mHidden; }
    // Setting the same value again does nothing. Unhiding only reactivates the object; input
    // returns at the next roll-in end.
    set {
      if (value == this.mHidden) {
        // No change
        return;  
      }
      this.mHidden = value;
      
      if (value) {
        this.DisableInput();
        this.gameObject.SetActive(false);
      } else {
        this.gameObject.SetActive(true);  
      }
    }  
  }
  
  protected override void OnPaperRollInEnd() {
    base.OnPaperRollInEnd();
    
    // Input is enabled once the paper has fully rolled in, unless the button is hidden.
    if (!this.Hide) {
      this.EnableInput();
    }
  }
  
  protected override void OnPaperRollOutBegin() {
    base.OnPaperRollOutBegin();
    
    this.DisableInput();
  }
  
  protected override void OnPaperRollOutEnd() {
    base.OnPaperRollOutEnd();
  }
  
}
