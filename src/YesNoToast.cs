using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// Our View Controller class.
public class YesNoToast : HintPresentationContainer {
	public Transform Panel;
	public Vector3 Size;
	public string TextString;
	public GestureReceiver YesHandler;
	public GestureReceiver NoHandler;
	public Collider YesCollider;
	public Collider NoCollider;
	public HintTextBox Text;
	public float TextTop ;
	public float TextBottom ;
	public int MaxTextLines = 4;

	public float PanelHeight = 0.75f;

	// define the possible selections
	public enum Selection {UNSELECTED, YES, NO}

	//Store the yes or no selection by the player.
	public Selection PlayerSelection;

    // create instance of the toast
    public static YesNoToast CreateInstance(string msg)
    {
        YesNoToast newToast = GameObject.Instantiate(MagnetMaker.YesNoPanel) as YesNoToast;
        newToast.TextString = msg;
        return newToast;
    }

    protected virtual IEnumerator Start()
    {
        StartSetup();
        yield break;
    }

    /// <summary>
    /// Paired with the decrement in OnDisable. Destroying the object disables it, so the count is
    /// balanced.
    /// </summary>
    protected virtual void OnEnable()
    {
        FridgeFreezerInput.IncInstructions();
    }

    protected virtual void OnDisable()
    {
        FridgeFreezerInput.DecInstructions();
    }

    protected virtual void StartSetup(){
        Asserts.Assert(Panel != null);

        StartCoroutine(SetupPanel());
    }

	protected void Deactivate() {
		gameObject.SetActive(false);
	}

	// When a player presses yes or no.
	public void HandlePlayerInput(string input){
		// Any input other than "yes" or "no" still reports false and closes the panel, but leaves
		// PlayerSelection unchanged.
		bool Answer = false;

        //Player pressed yes!
		if(input == "yes")
		{
			Answer = true; // set this variable.
			PlayerSelection = Selection.YES;
		}else if(input == "no"){
		    PlayerSelection = Selection.NO; //set the variable
		    Answer = false;
		}

        //Instance a new message that reports the selection.
        new MessageYesNoToastSelection(this, Answer);
        //Lets remove this panel.
        CloseOutPanel();
	}

	public void Close() {
		CloseOutPanel();
	}


    public void ClearButtonOverride(){
        // turn off overrides
        FridgeFreezerInput.RemoveOverride(YesHandler);
        FridgeFreezerInput.RemoveOverride(NoHandler);
    }

    public virtual void CloseOutPanel() {
        // scale it away
        ScaleOut();
	}

	protected void ScaleOut() {
		// iTween calls "DeactivatePanel" by name on this object when the shrink ends, so renaming
		// that method silently stops the panel from being destroyed.
		iTween.ScaleTo(gameObject, iTween.Hash(
			"scale", Vector3.zero,
			"time", MagnetMaker.Tutorial.InstructionPopupTime,
			"easetype", iTween.EaseType.easeOutQuad,
			"oncomplete", "DeactivatePanel",
			"oncompletetarget", gameObject
		));
	}

    protected void DeactivatePanel() {
        OnCompletion();
    }

	protected virtual IEnumerator SetupPanel(float delay = 0){
        if (delay > 0)
        {
            yield return new WaitForSeconds(delay);
        }
		// don't allow this instruction to show up while a store is active (e.g. coupon, review)
        bool storeDelayed = false;
        // Waits one frame at a time while a store is shown. storeDelayed turns true only once at
        // least one frame has been waited, so the extra pause below happens only when a store was
        // actually open.
        while (StoreManager.isViewing)
        {
        	yield return new WaitForEndOfFrame();
        	storeDelayed = true;
        }
        if(storeDelayed){
            // give the store a moment to close
            yield return new WaitForSeconds(FridgeFreezerInput.instance.FridgeSinkParams.TransitInTime + 0.333f);
        }

		gameObject.SetActive(true);

        // setup input
        CreateTextBox();
        SetupInput();
        
		// scale it in
        ScaleIn();
		yield break;
	}

	protected virtual void SetupInput() {
        // force instruction controller to listen to taps, but don't call HandlePlayerInput
        // if you tap on something other than yes or no
		FridgeFreezerInput.MakeInteractive(YesHandler, FridgeFreezerInput.INTERACTIVE_LAYER.TAP_GESTURE);
        FridgeFreezerInput.MakeInteractive(NoHandler, FridgeFreezerInput.INTERACTIVE_LAYER.TAP_GESTURE);

        // set override for FridgeFreezerInput     
        FridgeFreezerInput.MakeOverride(YesHandler, null);
        FridgeFreezerInput.MakeOverride(NoHandler, null);
	}

    protected virtual void ScaleIn() {
      AudioMixer.Play("DialogAppear");
      
      // Starts from zero scale so the panel always grows from nothing, even if a previous tween
      // left it partly scaled.
      transform.localScale = Vector3.zero;
      iTween.ScaleTo(gameObject, iTween.Hash(
      "scale", Vector3.one,
       "time", MagnetMaker.Tutorial.InstructionPopupTime,
       "easetype", iTween.EaseType.easeOutQuad
      ));
    }

    /// <summary>
    /// Overrides set in SetupInput are removed here, before the object is destroyed.
    /// </summary>
    protected virtual void OnCompletion(){
    	ClearButtonOverride();
        Destroy(gameObject);
    }

    protected virtual void CreateTextBox(){
        FontHeights fontHeights = PlayAreaConstants.GetFontHeights("SansBig");
        float textGap = PlayAreaConstants.ShToWorld(MagnetMaker.FridgeHint.TitleTextSpacingSh);

        DisplayableWord[] words = AnalyzeHintText.GeneratePresentationWords(TextString);

        float textPortion = 0.875f;

        Vector3 TextBoxSize = Size;
        TextBoxSize.x *= textPortion;
        // Text box uses 87.5% of the panel width and of the TextTop to TextBottom span. With
        // Size.x 2, TextTop 0.5 and TextBottom -0.5, the box is 1.75 by 0.875.
        TextBoxSize.z = (TextTop - TextBottom)*textPortion;
        // Centred on the panel: with the numbers above, the rect starts at (-0.875, -0.4375).
        Rect textArea = new Rect(TextBoxSize.x * -0.5f, TextBoxSize.z * -0.5f, TextBoxSize.x, TextBoxSize.z);

        Text = HintTextBox.CreateInstance(this, words, "YesNoToastText", textArea, MagnetMaker.SansBigBlack, fontHeights, MagnetMaker.FridgeHint.TitleTextScale *1.1f, MagnetMaker.FridgeHint.BodyTextScale, textGap, MaxTextLines, true);
        Text.ForceFadeIn();
        Text.transform.parent = this.transform;
        Text.transform.localPosition = new Vector3(0,PlayAreaConstants.MagnetTextDepth, 0);
    }



}
