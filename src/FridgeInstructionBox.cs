/*
 * Builds and animates a one-line instruction prompt with a background bar and optional tap
 * buttons. CreateInstance makes an empty child object and runs SetupBox, which splits the text
 * into words, creates and stacks the buttons, then packs the words into one line, builds the bar,
 * attaches a sink and hides it all. Setting transitState loads countdown timers that Update uses
 * to fade text and bar, starts the bar's sink move and a typing coroutine on TRANSIT_IN, and
 * passes the state to every button. OnTransitionEnded turns the lines off after a TRANSIT_OUT.
 */
using System.Collections.Generic;
using System.Text;
using System;
using UnityEngine;

/// <summary>
/// One button's label, the magnet prefab to build it from, and the callback put on the magnet's
/// tap.
/// </summary>
public class ButtonBlueprint
{
	public ColoredMagnet MagPrefab;
	public FreezerPlainMagnet.OnPlainMagnetTap TapFunc;
	public string Text;

	public ButtonBlueprint()
	{
	}
	public ButtonBlueprint(string text, ColoredMagnet magPrefab, FreezerPlainMagnet.OnPlainMagnetTap tap)
	{
		Text = text;
		MagPrefab = magPrefab;
		TapFunc = tap;
	}
}

public class FridgeInstructionBox : HintPresentationContainer
{
	public float BoxBottom;
	public float BoxLeft;
	public float BoxMaxWidth;
	public float BoxLineSpacing;
	public string InstructionText;

	/// <summary>
	/// Width of the packed subject line, which is the only line.
	/// </summary>
	float mBoxUsedWidth;
	/// <summary>
	/// Distance from the text area top down to the lower edge of the bar.
	/// </summary>
	float mBoxUsedHeight;

	public DisplayableWord[] SubjectClauseWords;
	public HintTextUnit SubjectLine;
	public HintTextUnit[] Lines;
	public Transform SubjectParent;
	public Transform BottomBar;
	public Material BarMaterial;
	SinkHelper_Activation mSinkHelper;

	/// <summary>
	/// Fade durations are fractions of the sink transit times; an interp of 0.5 with a 2 s transit
	/// gives 1 s.
	/// </summary>
	public float FadeInTime { get { return MagnetMaker.FridgeHint.TextFadeInTimeInterp * FridgeFreezerInput.FridgeSink.TransitInTime; } }
	public float FadeOutTime { get { return MagnetMaker.FridgeHint.TextFadeOutTimeInterp * FridgeFreezerInput.FridgeSink.TransitOutTime; } }
	public float BarFadeInTime { get { return MagnetMaker.FridgeHint.BarFadeInTimeInterp * FridgeFreezerInput.FridgeSink.TransitInTime; } }
	public float BarFadeOutTime { get { return MagnetMaker.FridgeHint.BarFadeOutTimeInterp * FridgeFreezerInput.FridgeSink.TransitOutTime; } }

	/// <summary>
	/// When true, TRANSIT_IN moves the bar in through its sink and types the text; when false, text
	/// and bar fade in by alpha.
	/// </summary>
	public bool TransitBar = true;
	FreezerPlainMagnet[] mButtons;
	/// <summary>
	/// Both timers count down to zero; Update refreshes text and bar only while the matching timer
	/// is above zero.
	/// </summary>
	protected float mTextTransitionElapsed;
	protected float mBarTransitionElapsed;

	public float UsedWidth { get { return mBoxUsedWidth; } }
	public float UsedHeight { get { return mBoxUsedHeight; } }
	public float BoxTop { get { return BoxBottom + mBoxUsedHeight; } }
	public float BoxRight { get { return BoxLeft + BoxMaxWidth; } }
	public float BoxUsedRight { get { return BoxLeft + mBoxUsedWidth; } }
	public FreezerPlainMagnet[] Buttons { get { return mButtons; } }
	/// <summary>
	/// Zero until SetupBarSinks has created the sink helper.
	/// </summary>
	public Vector3 BarPos { get { return mSinkHelper == null ? Vector3.zero : mSinkHelper.InterfacePos; } }

	public override TransitionState transitState
	{
		set
		{
			// Timers are reloaded and lines activated for every value, FINISHED included, before
			// the in-transit check runs.
			base.transitState = value;
			SetTextTransitionTime(value);
			ActivateLines();

			if (inTransition)
			{
				Debug.LogError("Unable to begin transition while already in transit");
			}
			else if (value == TransitionState.TRANSIT_IN)
			{
				// Turn on text to prepare the transition
				GameObjectUtils.SetActiveRecursively(SubjectParent.gameObject, true);

				if(TransitBar)
				{
					// Begin sink transition
					mSinkHelper.SAnimation.Mode = SinkAnimation.MovementMode.PLANAR;
					// The bar moves in planar mode toward its stored interface position.
					mSinkHelper.SAnimation.TransitionIn(mSinkHelper.InterfacePos, 0.0f);

					// Typing starts only on this bar path; otherwise UpdateText fades the text.
					StartCoroutine(StartTyping());
				}
			}

			// Push transit state down to magnets
			if (mButtons != null)
				for (int i = 0; i < mButtons.Length; i++)
					mButtons[i].transitState = value;
		}
	}

	public override SinkAnimation.MovementMode MoveMode
	{
		set
		{
			base.MoveMode = value;
		}
	}

	/// <summary>
	/// Always returns null.
	/// </summary>
	public HintTextMagnet GetMagnet(int ndx) { return null; }

	/// <summary>
	/// True from the start of StartTyping until the last line has finished typing.
	/// </summary>
	protected bool mIsIntroducing = false;
	/// <summary>
	/// Counts the text timer down by the frame time; on TRANSIT_IN with TransitBar set the alpha is
	/// left to StartTyping.
	/// </summary>
	protected void UpdateText()
	{
		mTextTransitionElapsed = Mathf.Max(mTextTransitionElapsed - Time.deltaTime, 0.0f);
		float alpha = 1.0f;

		TransitionState state = transitState;
		if (state == TransitionState.TRANSIT_IN && TransitBar)
			return;

		if (state == TransitionState.TRANSIT_IN)
		{
			float fadeIn = FadeInTime;

			if(TransitBar)
				alpha = 1.0f;
			else
			{
				// While the timer is still inside the delay part the text stays hidden; after that
				// alpha rises as a square, e.g. fadeIn 1 s with 0.5 s left gives 0.25.
				if (mTextTransitionElapsed > fadeIn)
					alpha = 0.0f;
				else
				{
					float realFade = 1.0f - (mTextTransitionElapsed / fadeIn);
					alpha = Mathf.Clamp01(realFade * realFade);
				}
			}
		}
		else if (state == TransitionState.TRANSIT_OUT)
		{
			// Fade out stays opaque through its delay, then falls linearly, e.g. 0.25 s left of a
			// 1 s fade gives 0.25; the last call, at zero, gives 0.
			float fadeOut = FadeOutTime;
			if (mTextTransitionElapsed > fadeOut)
				alpha = 1.0f;
			else
			{
				float realFade = mTextTransitionElapsed / fadeOut;
				alpha = Mathf.Clamp01(realFade);
			}
		}


		// Push times in
		if (Lines != null)
			foreach (HintTextUnit line in Lines)
				line.Alpha = alpha;
	}

	/// <summary>
	/// Same countdown as UpdateText, but the bar's fade out is squared and TRANSIT_IN with
	/// TransitBar set forces it opaque.
	/// </summary>
	protected void UpdateBars()
	{
		mBarTransitionElapsed = Mathf.Max(mBarTransitionElapsed - Time.deltaTime, 0.0f);
		float alpha = 1.0f;

		if (transitState == TransitionState.TRANSIT_IN)
		{
			if (TransitBar)
			{
				Color c = BarMaterial.color;
				c.a = 1;
				BarMaterial.color = c;
				// nothing to do here, bar has Activation_Sink component
			}
			else
			{
				float fadeInTime = BarFadeInTime;
				if (mBarTransitionElapsed > fadeInTime)
					alpha = 0;
				else
				{
					float realFade = 1.0f - (mBarTransitionElapsed / fadeInTime);
					alpha = Mathf.Clamp01(realFade*realFade);
				}
			}
		}
		else if (transitState == TransitionState.TRANSIT_OUT)
		{
			float fadeOutTime = BarFadeOutTime;
			if (mBarTransitionElapsed > fadeOutTime)
				alpha = 1.0f;
			else
			{
				float realFade = mBarTransitionElapsed / fadeOutTime;
				alpha = Mathf.Clamp01(realFade * realFade);
			}
		}

		// Draw bars
		Color newC = BarMaterial.color;
		newC.a = alpha;
		BarMaterial.color = newC;
	}

	/// <summary>
	/// The last call before a timer reaches zero writes the final alpha, after which updates stop.
	/// </summary>
	protected void Update()
	{
		// Only update when we are already transitioning
		if(mTextTransitionElapsed > 0.0f)
			UpdateText();
		if(mBarTransitionElapsed > 0.0f)
			UpdateBars();
	}

	private void SetTextTransitionTime(TransitionState state)
	{
		if (state == TransitionState.TRANSIT_IN)
		{
			// The text timer is delay plus fade, e.g. 0.5 + 1 = 1.5 s, of which the first 0.5 s
			// keeps alpha at 0; the bar delay, unlike the text delay, is scaled by the transit
			// time.
			mTextTransitionElapsed = MagnetMaker.FridgeHint.TextFadeInDelay + FadeInTime;
			mBarTransitionElapsed = BarFadeInTime + MagnetMaker.FridgeHint.BarFadeInDelay * FridgeFreezerInput.FridgeSink.TransitInTime;
		}
		else if (state == TransitionState.TRANSIT_OUT)
		{
			mTextTransitionElapsed = MagnetMaker.FridgeHint.TextFadeOutDelay + FadeOutTime;
			// The bar fades out with no delay.
			mBarTransitionElapsed = BarFadeOutTime;
		}
		else
		{
			mTextTransitionElapsed = 0.0f;
			mBarTransitionElapsed = 0.0f;
		}
	}

	private void ActivateLines()
	{
		// Lines
		if (Lines != null)
			foreach (HintTextUnit line in Lines)
			{
				line.Text.gameObject.SetActive(true);
			}

		// Text
		GameObjectUtils.SetActiveRecursively(SubjectParent.gameObject, true);
	}

	private void DeactivateLines()
	{
		// Lines
		if (Lines != null)
			foreach (HintTextUnit line in Lines)
			{
				line.Text.gameObject.SetActive(false);
			}
		// Zeroing the timers stops Update from touching alpha while the lines are off.
		mTextTransitionElapsed = 0.0f;
		mBarTransitionElapsed = 0.0f;

		// Text
		GameObjectUtils.SetActiveRecursively(SubjectParent.gameObject, false);
	}

	public void DeactivateButtons()
	{
		// Buttons
		if (mButtons == null)
			return;

		for (int i = 0; i < mButtons.Length; i++)
			GameObjectUtils.SetActiveRecursively(mButtons[i].gameObject, false);
	}

	// De-activate in this callback, so we don't take coroutine with us
	// when statechart is enabled / disabled
	// This should be called when our "transitState" property is set to FINISHED
	public override void OnTransitionEnded(TransitionState prevState)
	{
		base.OnTransitionEnded(prevState);
		// Lines are only turned off after a transit out, not after a transit in.
		if (prevState == TransitionState.TRANSIT_OUT)
			DeactivateLines();
	}

	/// <summary>
	/// The fields must be set first: GenerateDisplayableWords reads InstructionText and
	/// CompleteSetup reads BoxLeft and BoxMaxWidth. Buttons are created before CompleteSetup
	/// because SetupButtonSinks inside it uses mButtons.
	/// </summary>
	protected void SetupBox(string instructionText, Rect bounds, FontHeights font, ButtonBlueprint[] buttons)
	{
		// Set general data
		InstructionText = instructionText;
		BoxBottom = bounds.yMin;
		BoxLeft = bounds.xMin;
		BoxMaxWidth = bounds.width;

		// An empty prompt is warned of, then still gets its empty line, bar, sink helper and buttons,
		// which the transition setter needs.
		if (String.IsNullOrEmpty(instructionText))
		{
			Debug.LogWarning("FridgeInstructionBox created with no instructions");
		}

		GenerateDisplayableWords();
		CreateButtons(buttons);
		CompleteSetup(font);
	}

	/// <summary>
	/// A null array leaves mButtons null, which every later button loop checks for.
	/// </summary>
	protected void CreateButtons(ButtonBlueprint[] buttons)
	{
		// Early out
		if (buttons == null)
			return;

		int count = buttons.Length;
		string[] text = new string[count];
		for (int i = 0; i < count; i++)
			text[i] = buttons[i].Text;

		// Every button is built from the first blueprint's prefab; the red magnet is used only
		// when the array is empty.
		ColoredMagnet refMag = buttons.Length > 0 ? buttons[0].MagPrefab : MagnetMaker.Freezer.RedMagnet;
		mButtons = FreezerPlainMagnet.CreateInstances(
			text,
			MagnetMaker.SansBlack,
			MagnetMaker.Freezer.MagnetTextScale,
			refMag,
			transform);

		// Assumes CreateInstances returns one magnet per label, in order.
		for (int i = 0; i < mButtons.Length; i++ )
			mButtons[i].OnMagnetTap = buttons[i].TapFunc;

		// Magnets will be on top, but we'll layoout again in CompleteSetup, so just place under the bar roughly
		LayoutButtons();
	}

	/// <summary>
	/// Stacks the buttons centered across the fridge, upward in z from its bottom.
	/// </summary>
	protected void LayoutButtons()
	{
		// Layout
		if (mButtons == null)
			return;

		if (mButtons.Length == 0)
			return;

		// All buttons are assumed to share the first button's height.
		float magHeight = mButtons[0].magnetHeight;
		// The first center sits half a magnet plus 5 screen units above the bottom; each next one
		// is a magnet height plus the spacing further, so a height of 2 with spacing 1 gives steps
		// of 3.
		float curZ = PlayAreaConstants.FridgeSize.Bottom + magHeight * 0.5f + PlayAreaConstants.ShToWorld(5.0f);
		float zSpace = PlayAreaConstants.ShToWorld(MagnetMaker.Freezer.MagnetSpacingSh);
		float midX = (PlayAreaConstants.FridgeSize.Left + PlayAreaConstants.FridgeSize.Right) * 0.5f;

		for (int i = 0; i < mButtons.Length; i++)
		{
			Vector3 p = new Vector3(
				midX,
				PlayAreaConstants.instance.MagnetHeight * 0.5f,
				curZ);

			mButtons[i].transform.localPosition = p;
			mButtons[i].interfacePos = p;

			curZ += zSpace + magHeight;
		}
	}

	protected void GenerateDisplayableWords()
	{
		SubjectClauseWords = AnalyzeHintText.GeneratePresentationWords(InstructionText);
		// A new empty object, parented and placed later in CompleteSetup.
		SubjectParent = new GameObject().transform;
	}

	protected void GetBarMaterials()
	{
		BarMaterial = BottomBar.renderer.material;
	}

	protected void CompleteSetup(FontHeights font)
	{
		StringBuilder tokenBuilder = new StringBuilder();

		// Pack words into lines
		float textScale = MagnetMaker.FridgeHint.PromptSubjectTextScale;
		string spacer = HintTextBox.GenerateSpacingForLength(0, font, textScale, tokenBuilder);
		mBoxUsedWidth = 0.0f;

		Transform parent = transform;
		mBoxUsedWidth = 0.0f;
		SubjectLine = new HintTextUnit(MagnetMaker.SansBigWhite, textScale, 0, font);
		// PackLine returns how many words it fitted; fewer than all means overflow, so the line is
		// repacked at a smaller scale, at most twice, and words left after the smallest scale are
		// not retried.
		int end = SubjectLine.PackLine(SubjectClauseWords, BoxMaxWidth, parent, 0, spacer, tokenBuilder, false);
		if (end != SubjectClauseWords.Length)
		{
			textScale = MagnetMaker.FridgeHint.PromptSubjectTextScale_Smaller;
			SubjectLine.TextScale = textScale;
			end = SubjectLine.PackLine(SubjectClauseWords, BoxMaxWidth, parent, 0, spacer, tokenBuilder, false);
			if (end != SubjectClauseWords.Length)
			{
				textScale = MagnetMaker.FridgeHint.PromptSubjectTextScale_Smallest;
				SubjectLine.TextScale = textScale;
				end = SubjectLine.PackLine(SubjectClauseWords, BoxMaxWidth, parent, 0, spacer, tokenBuilder, false);
			}
		}
		// The width was reset above, so this is just the subject line's width.
		mBoxUsedWidth = Mathf.Max(mBoxUsedWidth, SubjectLine.Width);

		Lines = new HintTextUnit[1];
		Lines[0] = SubjectLine;

		float textAreaTop = GetAreaTop();
		SubjectLine.PlaceLineFromTop(SubjectClauseWords, textScale, BoxLeft, textAreaTop);
		BottomBar = SubjectLine.CreateBackgroundBox(transform, 1.5f, BoxMaxWidth, -1);

		// Setting a parent keeps world positions, so placing SubjectParent on the bar and then
		// reparenting bar and text leaves both in place while one transform now carries both.
		SubjectParent.parent = transform;
		SubjectParent.localPosition = BottomBar.localPosition;
		BottomBar.parent = SubjectParent;
		SubjectLine.Text.transform.parent = SubjectParent;

		GetBarMaterials();
		// Uses the bar's z scale as its depth, so its lower edge is half of it below its center.
		mBoxUsedHeight = textAreaTop - SubjectParent.localPosition.z - BottomBar.localScale.z * 0.5f;

		// Set everything to be invisible
		for (int i = 0; i < Lines.Length; i++)
			Lines[i].Alpha = 0.0f;

		// The bar starts transparent and only becomes visible through UpdateBars.
		Color c = BarMaterial.color;
		c.a = 0;
		BarMaterial.color = c;

		SetupBarSinks();
		SetupButtonSinks();

		// Don't show remaining items, which will be hidden when objective changes
		GameObjectUtils.SetActiveRecursively(SubjectParent.gameObject, false);
	}

	protected float BarWidthSub { get { return PlayAreaConstants.ShToWorld(10.0f); } }

	/// <summary>
	/// Three quarters of the way from the hint icon's bottom to its top, e.g. bottom 0 and top 4
	/// give 3.
	/// </summary>
	protected float GetAreaTop()
	{
		return Mathf.Lerp(FridgeHintInput.instance.HintIcon.IconBottom, FridgeHintInput.instance.HintIcon.IconTop, 0.75f);
	}

	protected void SetupBarSinks()
	{
		// The sink sits on SubjectParent so it moves bar and text together; mSinkHelper is also
		// what the transitState setter and BarPos read.
		StandardFridgeSink sink = SubjectParent.gameObject.AddComponent<StandardFridgeSink>();
		mSinkHelper = new SinkHelper_Activation(SubjectParent, BottomBar.renderer, SubjectParent.localPosition, sink);
		sink.Setup(
			PlayAreaConstants.instance.FridgeGeometry,
			mSinkHelper,
			BottomBar.localScale * 0.5f,
			FridgeFreezerInput.instance.FridgeSinkParams,
			0.0f,
			null);
	}

	protected void SetupButtonSinks()
	{
		if (mButtons == null)
			return;

		for (int i = 0; i < mButtons.Length; i++)
		{
			FreezerPlainMagnet mag = mButtons[i];
			// Runs after LayoutButtons has placed each magnet.
			mag.CompleteFridgeSetup();
			mag.SinkAnim.Mode = SinkAnimation.MovementMode.PLANAR;
		}
	}

	/// <summary>
	/// Hides every line, waits half a second, then types each line in turn.
	/// </summary>
	private System.Collections.IEnumerator StartTyping()
	{
		foreach (HintTextUnit textLine in Lines)
			textLine.Alpha = 0.0f;

		mIsIntroducing = true;
		yield return new WaitForSeconds(0.5f);

		int curLine = 0;
		HintTextUnit line = Lines[curLine];
		line.BeginTyping(MagnetMaker.FridgeHint.PromptLeadCharsPerSec);
		while (true)
		{
			float remainder = line.UpdateTyping(Time.deltaTime);
			// A non-negative result means the line has finished, and the leftover time is fed to
			// the next line so no frame time is lost.
			if (remainder >= 0)
			{
				++curLine;
				if (curLine >= Lines.Length)
					break;
				line = Lines[curLine];
				line.BeginTyping(MagnetMaker.FridgeHint.PromptLeadCharsPerSec);
				line.UpdateTyping(remainder);
			}
			yield return new WaitForEndOfFrame();
		}

		mIsIntroducing = false;
	}

	/// <summary>
	/// Builds the box under a new named child of the parent container; mParent is set after setup,
	/// and the buttons are switched off separately because SubjectParent's hiding does not cover
	/// them.
	/// </summary>
	public static FridgeInstructionBox CreateInstance(
		HintPresentationContainer parent,
		string instructionText,
		ButtonBlueprint[] buttons,
		string boxName,
		Rect bounds,
		FontHeights font)
	{
		// Setup an empty parent for the header and instructions
		GameObject boxOwner = new GameObject();
		boxOwner.name = boxName;
		Transform boxTx = boxOwner.transform;
		boxTx.parent = parent.transform;

		FridgeInstructionBox newObj = boxOwner.AddComponent<FridgeInstructionBox>();
		newObj.SetupBox(instructionText, bounds, font, buttons);
		newObj.mParent = parent;
		newObj.DeactivateButtons();
		return newObj;
	}
}
