/*
 * Tracks which hint types are introduced in the current chapter and puzzle, and shows a
 * full-screen image the first time each one is presented. InitializeFlow selects the matching
 * definitions, derives NewHintTypes from them, filters the canned results to those types and
 * resets each Shown flag. The hint-presentation exam message then marks one unshown definition per
 * matching request and asks for the temporary image override.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class NewHintDef
{
	public int ChapterNumber;
	public int PuzzleNumber;
	public HintType HType;
	public Texture2D MessageTexture;
	/// <summary>
	/// Reset in InitializeFlow and set when its intro image is requested, so each definition shows
	/// once per flow.
	/// </summary>
	public bool Shown { get; set; }
}
public class NewHintFlow : GameFlow
{
	protected ResultsCan[] AllCans;
	public NewHintDef[] HintDefinitions;
	public NewHintDef[] CurNewHints;
	private HintType[] NewHintTypes = null;
	public Texture2D NewClueTex;
	public float NewClueShowTime = 1f;
	
	//
	//	Returns true if input type is a newly added hint type in this chapter.
	//
	public bool IsNewHintType( HintType t )
	{
		if (NewHintTypes == null)
			return false;
		foreach (HintType ht in NewHintTypes)
		{
			if (ht == t)
				return true;
		}
		return false;
	}
	
	//
	//	Gets the unused newHintDef (if any remaining) of the input type
	//
	private NewHintDef UnusedNewHintDef( HintType t )
	{
		if (CurNewHints == null)
			return null;
		foreach (NewHintDef nhd in CurNewHints)
		{
			if (!nhd.Shown && nhd.HType == t)
				return nhd;
		}
		return null;
	}
	
	/// <summary>
	/// Chapter numbers compare directly, but PuzzleNumber is one-based against the zero-based
	/// PuzzleIndex, so PuzzleIndex 2 matches PuzzleNumber 3. Returns null only when HintDefinitions
	/// is null.
	/// </summary>
	public NewHintDef[] GetDef( StoryChapter c, StoryChapterPuzzle p )
	{
		if (HintDefinitions == null)
			return null;
		List<NewHintDef> ret = new List<NewHintDef>();
		foreach (NewHintDef ht in HintDefinitions)
		{
			if (ht.ChapterNumber == c.chptr_index &&
				p.PuzzleIndex + 1 == ht.PuzzleNumber)
			{
				ret.Add(ht);
			}
		}
		return ret.ToArray();
	}
	/// <summary>
	/// AllCans holds a single canned common-word result.
	/// </summary>
	private void CreateCannedResults()
	{
		CwSongData song = CwSongData.Instantiate(@"I Want to Hold Your Hand|1964|The Beatles|Capitol");
		AllCans = new ResultsCan[] { new CannedClueResult<CommonWordData>(HintType.WORD_COMMON_HINT, song, 0f) };
		
	}
	/// <summary>
	/// Two passes: the first counts cans of new types, the second fills an exactly sized array in
	/// the original order.
	/// </summary>
	private ResultsCan[] GetCannedResults()
	{
		if (AllCans == null)
			CreateCannedResults();
		int forCount = 0;
		foreach (ResultsCan can in AllCans)
		{
			if (IsNewHintType(can.HType))
				++forCount;
		}
		ResultsCan[] ret = new ResultsCan[forCount];
		int index = 0;
		foreach (ResultsCan can in AllCans)
		{
			if (IsNewHintType(can.HType))
			{
				ret[index] = can;
				++index;
			}
		}
		return ret;
	}
	public override void Start ()
	{
		base.Start ();
		if (AllCans == null)
			CreateCannedResults();
	}
	protected override void _PromptIntroduced( MessagePromptIntroduced msg ) {
		MagnetMaker.FridgePhrase.PhraseInput.EnableInput();
		SendWordSelected();
		StartCoroutine(SendWordSelected());
	}
	public override void OnInstructionPanelClose( TutorialMessage instr, int panelIndex )
	{
	}
	public override void InitializeFlow (GameFlowManager mgr, StoryChapter chapter, StoryChapterPuzzle puzzle) {
		base.InitializeFlow(mgr, chapter, puzzle);
		Messenger.Register(typeof(MessageHintPresentationChangeExam), gameObject);
		CurNewHints = GetDef(chapter, puzzle);
		if (CurNewHints != null)
		{
			HintType[] array = new HintType[CurNewHints.Length];
			for (int i = 0; i < CurNewHints.Length; ++i)
				array[i] = CurNewHints[i].HType;
			NewHintTypes = array;
		}
		else
		{
			NewHintTypes = new HintType[0];
		}
		Asserts.Assert(CurNewHints != null);
		if (CurNewHints != null)
			CannedResults = GetCannedResults();
		else
			CannedResults = new ResultsCan[0];
		if (CurNewHints != null)
		{
			for (int i = 0; i < CurNewHints.Length; ++i)
				CurNewHints[i].Shown = false;
		}
	}
	public override void StopFlow (GameFlowManager mgr)
	{
		Messenger.Unregister(typeof(MessageHintPresentationChangeExam), gameObject);
		base.StopFlow (mgr);
	}
	/// <summary>
	/// Requests with no unshown definition of the requested type are ignored.
	/// </summary>
	private void _HintPresentationChangeExam( MessageHintPresentationChangeExam msg )
	{
		HintChangeRequest req = msg.Req;
		if (req == null)
			return;
		NewHintDef hintDef = UnusedNewHintDef(req.ToShow);
		if (hintDef == null)
			return;
		//
		//	Proceed to show a new hint display
		//
		hintDef.Shown = true;
		IntroNewClueDisplay(req.ToShow, req.IndexOfType);
	}
	/// <summary>
	/// The image is built for the selected word with the type's display name and sinks left when
	/// replaced.
	/// </summary>
	private void IntroNewClueDisplay( HintType expectedType, int indexOfType )
	{
		TemporaryImagePresentation tipp = TemporaryImagePresentation.GetInstance(NewClueTex, NewClueShowTime, PhraseWord.SelectedWord, expectedType, indexOfType, HintTypeUtils.GetName(expectedType), /*fullscreen:*/ true);
		FridgeHintInput.HintListener.RequestOverride(tipp, SinkDir.SINK_LEFT);
	}
}
