/*
 * Plays a new-clue-type effect on a hint icon. It fires a ring of particle stars, shows
 * NewClueTypeTex on the icon for a while, then flips the icon and restores its saved texture.
 * BeginAttraction parents this object to the icon and registers it as the icon's transition
 * listener. The icon's sink animation then calls OnTransitionInBegin and OnTransitionInComplete,
 * which start the coroutines. Along the way, the active hint presentation is marked busy for the
 * remaining time. OnFlipComplete reparents to OriginalParent, hides the object and detaches from
 * the icon.
 */
using UnityEngine;
using System.Collections;

public class NewHintAttractor : MonoBehaviour, Sinkable
{
	public ParticleSystem ParticleTrail;
	public float WaitBeforeFlipTime = 0.75f;
	public float StarTargetHeight = 3f;
	public float StarCircleRadius = 12f;
	public int StarsToFire = 12;
	public GameObject Go;
	public Transform Tx;
	public Transform OriginalParent;
	public FridgeHintIcon AttachedIcon;
	public Texture2D NewClueTypeTex;
    protected Texture ClueTex;

    public bool isVisible { get { return false; } }

    public Transform sinkTarget
    {
        get { return null; }
    }

    public void OnTransitionInBegin(SinkAnimation sink)
    {
        StartCoroutine(DoIconSwap());
        StartCoroutine(FireStars());
    }

    public void OnTransitionInComplete(SinkAnimation sink)
    {
        ParticleTrail.enableEmission = false;
        StartCoroutine(DoIconFlip());
    }

    public void OnTransitionOutBegin(SinkAnimation sink)
    {
        //no op
    }

    public void OnTransitionOutComplete(SinkAnimation sink)
    {
        //no op
    }

    public string InSoundName { get { return FridgeFreezerInput.FridgeSinkSound.InSoundName; } }
    public string OutSoundName { get { return FridgeFreezerInput.FridgeSinkSound.OutSoundName; } }
    public float InSoundLeadTime { get { return AudioMixer.TileSounds.TileSoundTime; } }
    public float OutSoundLeadTime { get { return AudioMixer.TileSounds.SecondaryClipLength; } }

	void Awake()
	{
		Go = gameObject;
		Tx = transform;
		// Particles are only emitted by the explicit Emit calls in FireStars.
		ParticleTrail.emissionRate = 0;
	}
	
	public bool isBusy
	{
		get
		{
			// The object counts as busy while it is active, and BeginAttraction asserts that it is
			// not.
			return Go.activeInHierarchy;
		}
	}
	
	public float TotalAttractorTime
	{
		get
		{
			if (AttachedIcon == null) return 0;
			// This is the total of the flip time, the icon's transit-in time and the wait before
			// the flip.
			return MagnetMaker.Freezer.HintNoticeFlipTime + AttachedIcon.SinkAnim.SinkParams.TransitInTime + WaitBeforeFlipTime;
		}
	}
	
	public void BeginAttraction(FridgeHintIcon icon)
	{
        Asserts.Assert(!isBusy);
		AttachedIcon = icon;
        icon.TransitionListener = this;
		Tx.parent = icon.transform;
		Tx.localPosition = Vector3.zero;
		Go.SetActive(true);
	}
	
	protected void DoMarkBusy(float t)
	{
		RootHintPresentation preso = FridgeHintInput.HintListener.ActiveHint;
		if (preso == null)
		{
			Debug.LogError("Cannot mark busy when no active preso");
			return;
		}
		// Adds 0.05 seconds of padding beyond the requested time.
		preso.MarkBusy(t + 0.05f);
	}
	
	IEnumerator FireStars()
	{
		Vector3 curPos = Tx.position;
		for (int i = 0; i < StarsToFire; ++i)
		{
			// With 12 stars, each one is aimed 30 degrees further around a circle of radius 12, 3
			// units above the start position. One star fires per frame.
			float theta = (float)i / (float)StarsToFire * 360.0f * Mathf.Deg2Rad;
			float x = StarCircleRadius * Mathf.Cos(theta);
			float z = StarCircleRadius * Mathf.Sin(theta);
			Vector3 p = new Vector3(x, StarTargetHeight, z);
			Tx.LookAt(curPos + p);
			ParticleTrail.Emit(1);
			yield return new WaitForEndOfFrame();
		}
	}
	
	IEnumerator DoIconFlip()
	{
		// Marks busy for the wait plus the flip, then marks busy again for the flip alone once the
		// wait ends.
		DoMarkBusy(WaitBeforeFlipTime + MagnetMaker.Freezer.HintNoticeFlipTime);
        yield return new WaitForSeconds(WaitBeforeFlipTime);

		AttachedIcon.ReleaseFlare();
		DoMarkBusy(MagnetMaker.Freezer.HintNoticeFlipTime);
		// OnFlipComplete is named as the callback, with Go as its target.
		AttachedIcon.FlipMagnet("OnFlipComplete", Go);
		AudioMixer.Play("TileFlip", MagnetMaker.Freezer.HintNoticeFlipTime * 0.1f);
        // The saved texture goes back halfway through the flip.
        yield return new WaitForSeconds(MagnetMaker.Freezer.HintNoticeFlipTime * 0.5f);
        SwapIconTexture(ClueTex);
	}
	
	IEnumerator DoIconSwap()
	{
		yield return new WaitForEndOfFrame();
		DoMarkBusy(TotalAttractorTime);
		// Saves the icon's current texture so DoIconFlip can restore it.
		ClueTex = AttachedIcon.IconTex;
		SwapIconTexture(NewClueTypeTex);
		AttachedIcon.AcquireFlare();
	}
	
	void SwapIconTexture(Texture tex)
	{
		AttachedIcon.IconTex = tex;
	}
	
	void OnFlipComplete()
	{
		Tx.parent = OriginalParent;
		Go.SetActive(false);
		if (AttachedIcon != null)
		{
			AttachedIcon.TransitionListener = null;
			AttachedIcon = null;
		}
	}
}
