/*
 * Abstract base for hints that can show a URL bar. It listens for solved words and fetches a
 * shared HintUrl from FridgeHintInput when the owner word is solved or ForceShowUrl is set, unless
 * PreventUrl is set. It sends that bar in with the presentation and out with it. A bar that is
 * still moving in when the presentation leaves is kept until Update sees it idle. Static helpers
 * mask the letters and digits of a URL.
 */
using System;
using System.Text;
using UnityEngine;

public abstract class UrlDisplayPresentation : RootHintPresentation
{
    /// <summary>
    /// The prefixes used to determine what the start of the url is.
    /// </summary>
    public static string[] UrlStarters = new string[]
    {
        "wikipedia.org/wiki",
        "www",
        "http",
        "https",
    };
    
    public HintUrl UrlDisplay;
    public bool ForceShowUrl;
    public bool PreventUrl;
    
    protected string mHiddenUrl;
    
    /// <summary>
    /// Gets the url desccription.
    /// </summary>
    /// <value>The url desccription.</value>
    public abstract string UrlDesccription { get; }
    /// <summary>
    /// Gets the display URL.
    /// </summary>
    /// <value>The display URL.</value>
    public abstract string DisplayUrl { get; }

    protected UrlDisplayPresentation()
    {   
    }

    /// <summary>
    /// Start this instance.
    /// </summary>
    public virtual void Start()
    {
        Messenger.Register(typeof(MessageWordSolved), gameObject);
    }
        
    protected override void Update()
    {
        base.Update();

        // This completes a deferred exit. Once a kept bar has finished arriving and this
        // presentation is leaving, the bar is sent out and released.
        if(UrlDisplay != null && mBusyTime >= 0.0f && UrlDisplay.transitState == TransitionState.IDLE 
           && this.transitState == TransitionState.TRANSIT_OUT)
        {
            UrlDisplay.MoveMode = MoveMode;
            UrlDisplay.transitState = TransitionState.TRANSIT_OUT;
            UrlDisplay = null;
        }
    }

    private void _WordSolved(MessageWordSolved msg)
    {
        // A forced bar is already shown on transit-in, so only unforced, unprevented presentations
        // of the solved owner word react here.
        if(msg.Word == OwnerWord && this.transitState != TransitionState.TRANSIT_OUT && !ForceShowUrl && !PreventUrl)
        {
            PresentUrl();
        }
    }
    
    /// <summary>
    /// Gets a value indicating whether this instance has a hidden url.
    /// </summary>
    /// <value><c>true</c> if this instance has hidden url; otherwise, <c>false</c>.</value>
    public virtual bool HasHiddenUrl 
    { 
        get
        {
            // An empty hidden URL counts as hidden. Otherwise the URL counts as hidden when it
            // differs from the displayed one.
            if(String.IsNullOrEmpty(mHiddenUrl))
                return true;
            return mHiddenUrl != DisplayUrl;
        }    
    }
    /// <summary>
    /// Gets or sets the hidden URL.
    /// </summary>
    /// <value>The hidden URL.</value>
    public string HiddenUrl
    {
        get
        {
            return mHiddenUrl;
        }
        set
        {
            mHiddenUrl = value;
        }
    }
    
    public virtual void PresentUrl()
    {
        // A bar is fetched only if URLs are enabled, no bar is present or staying, this
        // presentation is not leaving, and it is either active or on its way in.
        if(!FridgeHintInput.instance.ShowUrls)
        {
            return;
        }
        if(UrlDisplay != null && UrlDisplay.transitState != TransitionState.TRANSIT_OUT)
        {
            return;
        }

        TransitionState curTransit = transitState;
        
        if(curTransit == TransitionState.TRANSIT_OUT)
        {
            return;
        }
        if(!isActivePreso && curTransit != TransitionState.TRANSIT_IN)
        {
            return;
        }
        
        TransitInUrl();
    }
    public virtual void UpdateUrlText()
    {
        if(!FridgeHintInput.instance.ShowUrls)
        {
            return;
        }

        if(UrlDisplay == null)
        {
            return;
        }

        UrlDisplay.SetupUrlText(DisplayUrl);
    }
    /// <summary>
    /// On transition change
    /// </summary>
    public override TransitionState transitState 
    { 
        get
        {
            return mTransitState;
        }
        
        set
        {
            // Setting the same state again returns early, so a URL is not presented twice.
            if(mTransitState == value)
                return;
            
            base.transitState = value;
            
            if(value == TransitionState.TRANSIT_IN)
            {
                if(OwnerWord != null)
                {
                    if(OwnerWord.IsSolved || ForceShowUrl)
                    {
                        if(!PreventUrl)
                        {
                            PresentUrl();
                        }
                    }
                }
            }
            else if(value == TransitionState.TRANSIT_OUT)
            {
                // A bar still moving in cannot leave yet; it is kept, and Update sends it out
                // once it is up.
                if(UrlDisplay != null && UrlDisplay.transitState == TransitionState.TRANSIT_IN)
                {
                    return;
                }
                if(UrlDisplay != null)
                {
                    UrlDisplay.MoveMode = MoveMode;
                    UrlDisplay.transitState = value;
                }
                UrlDisplay = null;
            }
        }
    }
    
    protected virtual void TransitInUrl()
    {   
        // The shared bar for this description is taken before the active URL is rotated. Its
        // transit-in is started only if it is not already moving.
        HintUrl url = FridgeHintInput.CurUrl(UrlDesccription);
        FridgeHintInput.RotateActiveUrl();
        UrlDisplay = url;
        UrlDisplay.RepositionUrl(HType);
        UrlDisplay.MoveMode = MoveMode;
        if(!UrlDisplay.inTransition)
        {
            UrlDisplay.transitState = TransitionState.TRANSIT_IN;
        }
    }
    /// <summary>
    /// Gets a value indicating whether this instance is busy.
    /// </summary>
    /// <value><c>true</c> if this instance is busy; otherwise, <c>false</c>.</value>
    public override bool isBusy 
    { 
        get 
        {
            if(mBusyTime > 0)
            {
                return true;
            }
            if(!mRequireBusyCheck)
            {
                return false;
            }
            // The bar's own busy state also keeps this presentation busy.
            if(UrlDisplay != null)
            {
                if(UrlDisplay.isBusy)
                {
                    return true;
                }
            }
            
            return CheckBusy();            
        }
    }

    public static string StripUrl(string url)
    {
        StringBuilder strB = new StringBuilder(url.Length);

        int ndx;
        int start = 0;
        for(int i = 0; i < UrlStarters.Length; i++ )
        {
            string beginText = UrlStarters[i];
            if(url.Length > beginText.Length)
            {
                ndx = url.IndexOf(beginText);
                if(ndx >= 0)
                {
                    start = ndx + beginText.Length;
                    strB.Append(url.Substring(0, start));
                    break;
                }
            }
        }

        int extStart = url.LastIndexOf('.');
        if(extStart < 0)
        {
            extStart = url.Length;
        }

        int extLen = url.Length - extStart;
        if(extLen > 6)
        {
            Debug.LogWarning(url.Substring(extStart, extLen));
            extStart = url.Length;
        }
        
        // strip the main name
        for(int i = start; i < extStart; i++)
        {
            char curC = url[i];

            if(Char.IsPunctuation(curC))
            {
                strB.Append(curC);
            }
            else
            {
                strB.Append("?");
            }
        }

        for(int i = extStart; i < url.Length; i++)
        {
            strB.Append(url[i]);
        }
        
        return strB.ToString();
    }

    /// <summary>
    /// Every character that is not punctuation becomes "?". For example, "a-b" becomes "?-?".
    /// </summary>
    public static string StripNonPunctation(string url)
    {
        StringBuilder strB = new StringBuilder(url.Length);
        
        char curC;
        foreach(char c in url)
        {
            curC = c;
            if(Char.IsPunctuation(curC))
            {
                strB.Append(curC);
            }
            else
            {
                strB.Append("?");
            }
        }
        
        return strB.ToString();
    }
}
