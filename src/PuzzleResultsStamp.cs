/*
 * Listens for messenger events and plays a stamp animation either at once or after a requested
 * delay. Start registers the object for five message types. A stamp request runs PerformStamp
 * directly or through a delayed coroutine. PerformStamp stamps at StampPosition, which
 * GameFlowManager computes for the middle of the fridge and hint area.
 */
using UnityEngine;
using System.Collections;

public class PuzzleResultsStamp : MonoBehaviour
{
	public StampAction Stamper;
	private PromptPresentation mPrompt;
    public Texture2D SolvedTexture;
    public Texture2D UnsolvedTexture;
	
	void Start()
	{
		Messenger.Register(typeof(MessageRequestStamp), gameObject);
		Messenger.Register(typeof(MessageStampHit), gameObject);
		Messenger.Register(typeof(MessageStampRelease), gameObject);
		Messenger.Register(typeof(MessagePromptCreated), gameObject);
		Messenger.Register(typeof(MessageWordSolved), gameObject);
	}
	
	bool mStampSetup;
	private void SetupStampSurface()
	{
		if (!mStampSetup)
		{
			mStampSetup = true;
		}
	}
	
	public Vector3 StampPosition
	{
		get
		{
			Vector3 p = GameFlowManager.CalculateInstructionPosition(Stamper.StampSize, 
				MessageHorizontal.MID_FRIDGE, MessageVertical.MID_HINT_AREA);
			// The height is overridden so the stamp sits at the plain-text depth.
			p.y = PlayAreaConstants.PlainTextDepth;
			return p;
		}
	}
	
	void _RequestStamp(MessageRequestStamp msg)
	{
		// A delay of zero or less stamps immediately.
		if (msg.Delay > 0.0f)
		{
			StartCoroutine(DelayedStamp(msg.Delay));
		}
		else
		{
			PerformStamp();
		}
	}
	
	IEnumerator DelayedStamp(float delay)
	{
		yield return new WaitForSeconds(delay);
		PerformStamp();
	}
	
	void PerformStamp()
	{
		Vector3 pos = StampPosition;
		Stamper.Stamp(pos);
		SetupStampSurface();
	}
	
	void _StampHit(MessageStampHit msg)
	{
	}
	
	void _StampRelease(MessageStampRelease msg)
	{
		if(!ChapterManager.HasWorkingPrompt)
		{
			return;
		}
	}

	void _WordSolved(MessageWordSolved msg)
    {
    }

}
