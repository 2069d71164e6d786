/*
 * Presents a non-gameplay instruction of PROMPT type as a single FridgeInstructionBox holding text
 * and optional buttons. CreateInstance builds the box inside the lower hint rect using SansBig
 * font heights, with no owner word and the mini prompt suppressed. The properties read the text
 * and buttons back from the box.
 */
using UnityEngine;

public class InstructionPresentation : RootHintPresentation
{
	public override HintType HType
	{
		get
		{
			return HintType.PROMPT;
		}
	}

	public override bool isGameplayPresentation
	{
		get{return false;}
	}

	protected FridgeInstructionBox mBox;

	public string InstructionText
	{
		get
		{
			return mBox.InstructionText;
		}
	}
	public FreezerPlainMagnet[] PromptButtons
	{
		get
		{
			return mBox.Buttons;
		}
	}

	public int PromptButtonCount
	{
		get
		{
			// A box without buttons reports zero instead of reading Length on null.
			if( mBox.Buttons == null )
				return 0;
			return mBox.Buttons.Length;
		}
	}

	protected override void Update()
	{
		base.Update();
	}

	public static InstructionPresentation CreateInstance( string instructionText,
	                                                ButtonBlueprint[] buttons )
	{
		GameObject goTarget = new GameObject();
		goTarget.name = HintType.PROMPT.ToString();
		InstructionPresentation target = goTarget.AddComponent<InstructionPresentation>();
		goTarget.transform.parent = FridgeHintInput.PresentationParent;
		
		Rect HintLowerRect = FridgeHintInput.HintLowerRect;
		target.OwnerWord = null;
		target.mBox = FridgeInstructionBox.CreateInstance( target, instructionText, buttons,
		                                                  "InstructionBox", HintLowerRect,
		                                                  PlayAreaConstants.GetFontHeights( "SansBig" ) );
		// The box is the only element of this presentation.
		target.mElements.Add( target.mBox );
		target.DoNotShowMiniPrompt = true;
		return target;
	}
}
