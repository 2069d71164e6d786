/*
 * Slot for a common-word hint; unlike the base it starts with empty rather than null URL and
 * title, and its CwType reads UNKNOWN until CwData is set.
 */
using UnityEngine;


public class CommonWordHintResult : HintResult
{
    protected CommonWordData                mCwData;

    public CommonWordHintResult()
    {
        DisplayUrl = string.Empty;
        Title = string.Empty;
    }

    public override HintType HType { get { return HintType.WORD_COMMON_HINT; } }

    public CwHintType     CwType
    {
        get
        {
            return mCwData == null ? CwHintType.UNKNOWN : mCwData.CwType;
        }
    }

    public CommonWordData CwData
    {
        get
        {
            return mCwData;
        }

        set
        {
            mCwData = value;
        }
    }
}
