/*
 * Holds two helpers. VersioningStrings turns dotted version strings that end in a date into
 * readable text, or into a version and a DateTime, and builds such strings from today's date.
 * AnimatedTextureArray plays a flipbook by setting textures from an array as the shared material's
 * main texture. It follows the same forward, ping-pong and loop flow as a tiled animation, but
 * draws its delays from min/max ranges. Animating, OnEnable and Start all start the coroutine
 * through StartAnimating, which runs it only when not already animating.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
public class VersioningStrings
{
	static public string ToString(string versionText){
		try{
			string[] sTokens = new string[3];
			string sToken = versionText;

			// Needs at least three dots. The text before each of the first three dots becomes
			// Major, Minor and SubMinor, and everything after the third dot is the date.
			for(int iLoop=0;iLoop<3;++iLoop){
				int iIndex = sToken.IndexOf('.');
				if(iIndex<0){
					Debug.LogWarning("Illegal version text "+versionText);
					return versionText;
				}
				sTokens[iLoop] = sToken.Substring(0,iIndex);
				sToken = sToken.Substring(iIndex+1);
			}

			string sDate = sToken;
			// Date dots become slashes before DateTime.Parse, which reads the parts according to
			// the current culture.
			sDate = sDate.Replace('.','/');
			sDate = DateTime.Parse(sDate).ToString();
			return "Build date: "+sDate+"\nMajor: "
				+sTokens[0]+"; Minor: "+sTokens[1]+"; SubMinor: "+sTokens[2];
		}catch(Exception e){
			// Any exception, including an unparseable date, is logged and the untouched input is
			// returned.
			Debug.LogWarning("Illegal versionText "+versionText+" "+e.Message);
			return versionText;
		}
	}
	
	//flattened MM.dd.yy
	public static string BuildTodayString( string version )
	{
		DateTime date = DateTime.Now;

        // Version "2" gives "2." followed by a two-digit month, day and year, which has exactly
        // the three dots BreakDownVersionString requires.
        string dateString = date.ToString("MM.dd.yy");

		return version + "." + dateString;
	}

	public static bool BreakDownVersionString(string fullString, out string version, out DateTime date )
	{
		version = string.Empty;
		date = DateTime.MinValue;
		
		int iIndex = fullString.IndexOf('.');
		if(iIndex<0){
            Debug.LogError(string.Format("Unable to parse the version string \"{0}\"", fullString) );
            return false;
		}

		int dotCount = StringUtils.CharacterCount( fullString, '.');
		// Exactly three dots means a version with no dot of its own, followed by a three-part
		// date; a version like "1.2" fails here.
		if(dotCount!=3){
			Debug.LogError("Illegal dot count "+dotCount+" in version string "+fullString);
			return false;
		}
		
		version = fullString.Substring(0,iIndex);
		string sDate = fullString.Substring(iIndex+1);
		sDate = sDate.Replace('.','/');
		try{
			date = DateTime.Parse(sDate);
		}catch( FormatException){
			Debug.LogError(string.Format("{0} is not in the correct date format.", sDate ) );
		}
        return true;
	}
}

public class AnimatedTextureArray : MonoBehaviour
{
    public float framesPerSecond = 10.0f;
    public bool AutoPlay = true;
	public bool Loop = true;
    public bool PingPong;
    public int StartAnimationFrame = 0;
    public bool SendMessages = false;
	
    public Vector2 _InitAnimationDelay = Vector2.zero;
    public Vector2 _AnimationDelay = Vector2.zero;
    public Vector2 _PingPongDelay = Vector2.zero;

	// PUBLIC VARIABLES
    public Texture[] TexArray;

	// PRIVATE VARIABLES
    private int mIndex = 0;
    protected bool mAnimating;
    protected bool mAnimationShutdown = false;
    /// <summary>
    /// Each read draws a new value between x and y, so every wait can differ; (0,0) gives 0 and
    /// skips the wait.
    /// </summary>
    protected float InitAnimationDelay { get { return UnityEngine.Random.Range(_InitAnimationDelay.x, _InitAnimationDelay.y); } }
    protected float AnimationDelay { get { return UnityEngine.Random.Range(_AnimationDelay.x, _AnimationDelay.y); } }
    protected float PingPongDelay { get { return UnityEngine.Random.Range(_PingPongDelay.x, _PingPongDelay.y); } }

    public bool Animating
    {
        set
        {
            if (value)
            {
                // A missing or empty TexArray makes the request do nothing.
                if (!mAnimating && ArrayReady)
                {
                    StartAnimating();
                }
            }
            else if (mAnimating)
            {
                mAnimationShutdown = true;
            }
        }
        get { return mAnimating; }
    }

    public int AnimationFrame { get { return mIndex; } }

    public int FrameCount { get { return TexArray.Length; } }
	public bool ArrayReady { get { return TexArray!=null && TexArray.Length>0; } }
    void Start ()
    {
        if (ArrayReady && AutoPlay)
        {
            StartAnimating();
        }
    }

    public bool ForceStopAnimation()
    {
        if (Animating)
        {
            StopCoroutine("updateTiling");
            mAnimating = false;
            mAnimationShutdown = false;

            return true;
        }

        return false;
    }

    void StartAnimating()
    {
        // OnEnable runs before Start, and the coroutine sets mAnimating before its first yield, so
        // this check stops Start from launching a second copy.
        if (Animating == false)
        {
            StartCoroutine("updateTiling");
        }
    }
	
	protected void OnEnable()
 	{
		if(AutoPlay){
			Animating = true;
		}
	}

	protected void OnDisable()
	{
		// Unity stops coroutines when the object is deactivated, so the flag is cleared here to
		// let OnEnable start again.
		mAnimating = false;
	}
	
	//Reset Animation call when you want to maunally play the aimation
	public void ResetAnimation()
    {
        if (Animating)
        {
            Debug.LogWarning("Cannot reset while animating");
            return;
        }
        mIndex = 0;
        UpdateAnimationFrame();
    }

    public float FrameDelay
    {
        get
        {
            if (framesPerSecond > 0.0f)
            {
                return 1.0f / framesPerSecond;
            }
            else
            {
                return (1.0f / 9.0f); //roughly 110ms
            }
        }
    }

    IEnumerator updateTiling()
    {

        mAnimating = true;

        mIndex = StartAnimationFrame;
        mIndex = Mathf.Clamp(mIndex, 0, TexArray.Length - 1);

        // Drawn once per run, before the first pass only.
        float initDelay = InitAnimationDelay;
        if (initDelay > 0)
        {

            yield return new WaitForSeconds(initDelay);
        }

        do
        {

            if (SendMessages)
            {
                new MessageArrayAnimationStart(this);
            }


            while (mIndex < FrameCount)
            {
                UpdateAnimationFrame();

                yield return new WaitForSeconds(FrameDelay);

                ++mIndex;
            }

            bool pingPonged = false;

            if (PingPong && mAnimationShutdown == false)
            {
                if (SendMessages)
                {
                    new MessageArrayAnimationPingPong(this, MessageArrayAnimationPingPong.PingPongState.FORWARD_COMPLETE);
                }


                float ppd = PingPongDelay;
                if (ppd > 0)
                {
                    yield return new WaitForSeconds(ppd);
                }

                pingPonged = true;

                // The reverse pass decrements before drawing, so it shows FrameCount-2 down to 0.
                mIndex = FrameCount - 1;

                if (SendMessages)
                {
                    new MessageArrayAnimationPingPong(this, MessageArrayAnimationPingPong.PingPongState.REVERSE_START);
                }


                while (mIndex > 0)
                {
                    --mIndex;
                    UpdateAnimationFrame();
                    yield return new WaitForSeconds(FrameDelay);
                }
            }

            if (SendMessages)
            {
                new MessageArrayAnimationComplete(this);
            }


            float ad = AnimationDelay;
            if (ad > 0)
            {
                yield return new WaitForSeconds(ad);
            }

            // After the reverse pass, frame 0 was just shown, so the next pass starts at 1.
            mIndex = pingPonged ? 1 : 0;


        } while (Loop == true && mAnimationShutdown == false);

        Debug.LogWarning("Stopped animation " + name);
        mAnimationShutdown = false;
        mAnimating = false;
    }

    protected void UpdateAnimationFrame()
    {
        Renderer rend = renderer;
        if (rend != null)
        {
            // Because sharedMaterial is used, every renderer using this material changes frame
            // together.
            rend.sharedMaterial.SetTexture("_MainTex", TexArray[mIndex]);
        }
    }

	
}
