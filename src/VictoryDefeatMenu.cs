/*
 * Victory/defeat screen that the camera pans to when a phrase ends. A solved-phrase message waits
 * VictoryD.ShowDelay seconds, while a defeat message acts at once; both rebuild the screen and
 * call Show. Show starts the light coroutines and then runs the MenuComponent camera move.
 * SetupElements lays content out top to bottom in local x and z. It passes a running top edge
 * through the headline, the light placement, the optional prompt box, the word-wrapped phrase and
 * the two buttons.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class VictoryDefeatMenu : MenuComponent 
{
	protected enum LightState
	{
		TURNING_ON,
		TURNING_OFF,
		STATIC
	}

	public string		VictoryMessage = "VICTORY";
	public string		DefeatMessage = "DEFEAT";

	protected Transform Tx;
	protected Transform[]	PhraseDisplay;
	protected Transform		MessageDisplay;
	
	protected HintTextBox		PromptDisplay;
	protected Transform		PromptBackground;
	
	private NextPuzzleButton Npb;
    private CategoriesButton Categories;

	public Light		NewGameLight;

	/// <summary>
	/// The camera target is the middle of a play-area-sized region whose corner is this menu's
	/// local position: width 10 and height 6 at (20, 0, 0) give (25, 0, 3).
	/// </summary>
	public override Vector3 Center
	{
		get
		{
			Vector3	center = Tx.localPosition;
					
			center.x += 0.5f * PlayAreaConstants.playAreaWidth;
			center.z += 0.5f * PlayAreaConstants.playAreaHeight;
					
			return center;
		}
	}

	public override SceneView ViewType
	{
		get
		{
			return SceneView.VICTORY_DEFEAT;
		}
	}


	// Use this for initialization
	void Awake () 
	{
		Tx = transform;
	}
	
	void Start () 
	{
	}
	
	/// <summary>
	/// TurnOnLight ends at once, so only base.Show has an effect; the coroutine starts even when
	/// base.Show refuses.
	/// </summary>
	public override void Show()
	{
		StartCoroutine(TurnOnLight());
		
		base.Show();
	}

	public override void Unshow()
	{
		StartCoroutine(TurnOffLight());
		
		base.Unshow();
	}
	
	void _PhraseSolved(MessagePhraseSolved	msg)
	{
		StartCoroutine(OnPhraseSolved(msg));
	}
	
	IEnumerator OnPhraseSolved(MessagePhraseSolved	msg)
	{
		yield return new WaitForSeconds(MenuValues.VictoryD.ShowDelay);
		
		SetupElements(msg.Phrase, true);

		Show();
	}
	
	void _PhraseDefeat(MessagePhraseDefeat	msg)
	{
		SetupElements(msg.Phrase, false);
		
		Show();
	}
	
	IEnumerator TurnOnLight()
	{
		yield break;
	}

	IEnumerator TurnOffLight()
	{
		yield break;
	}
	
	/// <summary>
	/// Clears the previous round's headline, word meshes and prompt; the background box is
	/// destroyed only together with the prompt text it was built from.
	/// </summary>
	void DestroyOldElements()
	{
		if (MessageDisplay != null)
		{
			Destroy(MessageDisplay.gameObject);
		}
		if (PhraseDisplay != null)
		{
			foreach (Transform tx in PhraseDisplay)
			{
				Destroy(tx.gameObject);
			}
		}
		if (PromptDisplay != null)
		{
			Destroy(PromptDisplay.gameObject);
			Destroy(PromptBackground.gameObject);
		}
	}

    public static float MenuTop()
    {
        return PlayAreaConstants.playAreaHeight - PlayAreaConstants.ShToWorld(8f);
    }

    public static float MenuLeftOffset()
    {
        return PlayAreaConstants.ShToWorld(10f);
    }

	/// <summary>
	/// Layout runs downward: runningTop starts at MenuTop and each block lowers it, so the order of
	/// the blocks here fixes their vertical order on screen.
	/// </summary>
	void SetupElements(PhraseObject	p, bool victory)
	{
		DestroyOldElements();
		
		MessageDisplay = Instantiate(MagnetMaker.SansBoldBlack) as Transform;
		TextMesh	messageMesh = MessageDisplay.GetComponent<TextMesh>();
				
		float	screenLeft = MenuLeftOffset();
		float	screenRight = PlayAreaConstants.playAreaWidth - PlayAreaConstants.ShToWorld(20f);
		float	screenTop = MenuTop();
		float	runningTop = screenTop;

        messageMesh.anchor = TextAnchor.UpperLeft;
				
		MessageDisplay.parent = Tx;
		MessageDisplay.localPosition = new Vector3(
			screenLeft,
			PlayAreaConstants.PlainTextDepth,
			runningTop);
		MessageDisplay.localScale = new Vector3(
			MenuValues.VictoryD.DisplayMessageHeight,
			MenuValues.VictoryD.DisplayMessageHeight,
			MenuValues.VictoryD.DisplayMessageHeight);
		
		messageMesh.text = (victory) ? VictoryMessage : DefeatMessage;
				
		FontHeights	fh = PlayAreaConstants.GetFontHeights("SansBold");
				
		// Lowers the edge by the scaled font height plus a small gap; with FullHeight 1.2 and
		// DisplayMessageHeight 0.5 that is 0.6 plus ShToWorld(2f).
		runningTop -= 
				fh.FullHeight * MenuValues.VictoryD.DisplayMessageHeight;
		runningTop -= PlayAreaConstants.ShToWorld(2f);

        // Move the light
        Transform lightTx = NewGameLight.transform;
        Vector3 pos = MessageDisplay.localPosition;
        lightTx.parent = Tx;
        // The light sits ShToWorld(100f) left of the headline, at the height the next block will
        // use, and keeps its own y.
        lightTx.localPosition = new Vector3(pos.x - PlayAreaConstants.ShToWorld(100f),
                            lightTx.localPosition.y,
                            runningTop);

        pos = MessageDisplay.position;
        // The aim point takes the headline's world x and y and uses runningTop shifted by this
        // menu's local z. A range of four times the distance lets the light reach past it.
        Vector3  target = new Vector3(pos.x, pos.y, runningTop + Tx.localPosition.z);
        float dist = (lightTx.position - target).magnitude;

        lightTx.LookAt(target);
        NewGameLight.range = dist * 4f;
		
		
		// The prompt takes the edge by ref, so the phrase starts below the prompt's used height;
		// with no prompt, the phrase starts right under the headline.
		CreatePromptSetup(p, screenLeft, screenRight, ref runningTop);
		CreatePhraseSetup(p, screenLeft, screenRight, runningTop);
	}
	
	private void CreatePromptSetup(PhraseObject p, float left, float right, ref float top)
	{
		// With no prompt, or an empty subject clause, nothing is built and top is left unchanged.
		if (p.Prompt != null && 
		    string.IsNullOrEmpty(p.Prompt.SubjectClause) == false)
		{
			DisplayableWord[]	dispWords = AnalyzeHintText.GeneratePresentationWords(p.Prompt.SubjectClause);
			float height = PlayAreaConstants.ShToWorld(30f);
			float offset = 0f;

            // Calc left to display line coords
		    float widthToMove = (transform.position.x + left);
			
			PromptDisplay = HintTextBox.CreateInstance(null, dispWords, "VictoryDefeatPrompt",
			                                           new Rect(left, top - height, offset - widthToMove, height),
			                                           MagnetMaker.SansBigWhite,
			                                           PlayAreaConstants.GetFontHeights("SansBig"),
			                                           MagnetMaker.FridgeHint.PromptSubjectTextScale,
			                                           MagnetMaker.FridgeHint.PromptSubjectTextScale,
			                                           0f,
			                                           3);

            PromptDisplay.transform.parent = transform;
            PromptDisplay.transform.localPosition = Vector3.zero;
			
			top = top - (PromptDisplay.UsedHeight + PlayAreaConstants.ShToWorld(6f));
			
			PromptDisplay.ForceFadeIn();
			
			// The background is built from the first line and, when it is narrower than cap,
			// widened while its left edge stays fixed: left 2 and width 3 with cap 5 give width 5
			// centred at 4.5.
			PromptBackground = PromptDisplay.Lines[0].CreateBackgroundBox(transform, 3f, -1f, -1f);
			Vector3 scale = PromptBackground.localScale;
			
			left = PromptBackground.localPosition.x - scale.x * 0.5f;

            float leftPos = PromptBackground.position.x - scale.x * 0.5f;
            right = offset;
			
            float cap = right - leftPos;

			if (scale.x < cap)
			{				
				scale.x = cap;
				PromptBackground.localScale = scale;
				
				Vector3 localPosition = PromptBackground.localPosition;
				
				PromptBackground.localPosition = new Vector3(left + scale.x * 0.5f,
				                                             localPosition.y, 
				                                             localPosition.z);
			}

		}
	}
	
	/// <summary>
	/// Builds one text mesh per word, solved words in SansBlack and unsolved ones in SerifBoldRed,
	/// all at the same scale; the first baseline sits one x-height below top.
	/// </summary>
	private void CreatePhraseSetup(PhraseObject p, float left, float right, float top)
	{
		PhraseDisplay = new Transform[p.Words.Length];
			
		FontHeights	fh = PlayAreaConstants.GetFontHeights("Sans");
				
		float	left2 = left;
		float	runningTop = top;
				
		runningTop -= fh.XHeight(MenuValues.VictoryD.PhraseDisplayHeight);
				
		for (int i=0; i<p.Words.Length; i++)
		{
			PhraseWord	word;
					
			word = p.Words[i];
					
			Transform	newDisp;
			float		scale;
					
			if (word.IsSolved == true)
			{
				newDisp = Instantiate(MagnetMaker.SansBlack) as Transform;
						
				scale = MenuValues.VictoryD.PhraseDisplayHeight;
			}
			else
			{
				newDisp = Instantiate(MagnetMaker.SerifBoldRed) as Transform;
						
				scale = MenuValues.VictoryD.PhraseDisplayHeight;
			}
					
			TextMesh	textMesh;
					
			textMesh = newDisp.GetComponent<TextMesh>();
			textMesh.text = word.Text;
			textMesh.anchor = TextAnchor.LowerLeft;
			
			newDisp.localScale = new Vector3(scale, scale, scale);
			newDisp.parent = Tx;
					
			// The width comes from the renderer bounds, measured after scaling and parenting, so
			// it is in world units.
			Bounds	bounds = textMesh.renderer.bounds;
					
			float	newLeft = left2 + bounds.size.x;
					
			// Wraps when the word would pass right: with left 1, right 10, the cursor at 8 and a
			// width of 3, the end 11 exceeds 10, so the word restarts at 1 one line lower. A word
			// wider than the whole line still gets a line of its own.
			if (newLeft > right)
			{
				left2 = left;
						
				newLeft = left2 + bounds.size.x;
						
				runningTop -= fh.CharacterHeight(MenuValues.VictoryD.PhraseDisplayHeight) +
							PlayAreaConstants.ShToWorld(2f);
			}
					
			newDisp.localPosition = new Vector3(left2, 
											PlayAreaConstants.PlainTextDepth,
											runningTop);
					
			left2 = newLeft + fh.SpaceWidth * scale * 1.25f;
					
			PhraseDisplay[i] = newDisp;
		}
		
		runningTop -= fh.CharacterHeight(MenuValues.VictoryD.PhraseDisplayHeight) + 
					PlayAreaConstants.ShToWorld(2f);
		
		SetupNewGameButton();
	}

	/// <summary>
	/// The two buttons are created once and reused across rounds, each made tappable and linked
	/// back to this menu; their positions are set again on every call.
	/// </summary>
	private void SetupNewGameButton()
	{
		if (Npb == null)
		{
			MagnetController	mag;
			
			mag = MagnetMaker.Make(
					"Next Puzzle",
					new MagnetCreationParams(MagnetMaker.Freezer.RedMagnet,
		                                       MagnetMaker.Freezer.MagnetTextScale,
		                                       TextAnchor.LowerLeft,
		                                       MagnetMaker.SansBlack,
		                                       Tx));
			
			Npb = mag.gameObject.AddComponent<NextPuzzleButton>();
			
			FridgeFreezerInput.MakeInteractive(Npb, FridgeFreezerInput.INTERACTIVE_LAYER.TAP_GESTURE);
			
			Npb.VdMenu = this;
		}
		
		if (Categories == null)
		{
			MagnetController mag;
			mag = MagnetMaker.Make(
					"Categories",
					new MagnetCreationParams(
		                    MagnetMaker.Freezer.RedMagnet,
		                    MagnetMaker.Freezer.MagnetTextScale,
		                    TextAnchor.LowerLeft,
		                    MagnetMaker.SansBlack,
		                    Tx));
			
			Categories = mag.gameObject.AddComponent<CategoriesButton>();
			
			FridgeFreezerInput.MakeInteractive(Categories, FridgeFreezerInput.INTERACTIVE_LAYER.TAP_GESTURE);
			
			Categories.VdMenu = this;		
		}
		
		Transform btx = Npb.transform;
		MagnetController	mc = Npb.GetComponent<MagnetController>();
		float halfMagWidth = mc.magnetWidth * 0.5f;
		float gap = PlayAreaConstants.ShToWorld(5f);
		float leftPos = (VictoryDefeatMenu.MenuLeftOffset() + halfMagWidth);
		
		// Next Puzzle's centre sits half a magnet in from the menu's left offset at a fixed z,
		// with y at half MagnetDepth.
		btx.localPosition = new Vector3(leftPos,
		                                PlayAreaConstants.instance.MagnetDepth * 0.5f,
		                                PlayAreaConstants.ShToWorld(40f));
		
		// Categories goes one magnet height plus ShToWorld(4f) lower, and ShToWorld(5f) further
		// right.
		float catZ = btx.localPosition.z - (mc.magnetHeight + PlayAreaConstants.ShToWorld(4f));
		leftPos = leftPos + gap;
		
		btx = Categories.transform;
		btx.localPosition = new Vector3(leftPos,
		                                PlayAreaConstants.instance.MagnetDepth * 0.5f,
		                                catZ);
	}
}
