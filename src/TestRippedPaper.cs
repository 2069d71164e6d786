using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This is a simple test sandbox that displays the rolled paper effect and will roll out
/// the paper and roll in another paper with a new image each time the screen is touched.  Although
/// the effect looks good in context of the game, the actual work required to organize and change the
/// states or ready the effect would have taken too much time given we needed to complete the game
/// for review by the publisher and do other work.
/// </summary>
public class TestRippedPaper : MonoBehaviour 
{
    delegate void GuiClickFunc();
    class ButtonObj
    {
        public string Text;
        public GuiClickFunc Func;
        public ButtonObj(string t, GuiClickFunc f) { Text = t; Func = f; }
    }

    protected bool mBusy = false;
    public RippedPaper Paper1;
    public RippedPaper Paper2;
    
    public int RowVerts = 5;
    public int ColVerts = 23;
    public float HeightCoefficient = 1.0f/3.0f;
    public float IllustrationSizeCoeff = 0.8f;
    public Vector2 NormalizedImageOffset = Vector2.zero;

    public RippedPaper CurPaper = null;//just for this test, normally each paper handles itself / resides in an overall scene graph

    void Start()
    {
        StartCoroutine(SetupPaper());
        // Registering this GameObject routes MessageRippedPaperNext to the _RippedPaperNext
        // handler.
        Messenger.Register(typeof(MessageRippedPaperNext), gameObject);
    }

    IEnumerator SetupPaper()
    {
        yield return new WaitForSeconds(2f);

        // The bottom of the paper is placed a fixed offset above the hearts, then converted to
        // world units.
        float paperBottom = HeartManager.HeartHeight + PlayAreaConstants.ShToWorld(3.5f);//a guess, should really reference some assets here!
        Vector2 hDimensions = PlayAreaConstants.instance.DimensionsAtHeight(paperBottom);
        Rect bounds = new Rect();
        bounds.height = hDimensions.y * HeightCoefficient;
        // The width follows a fixed aspect ratio of 2.7631578 to one; for example, a height of 1.9
        // gives a width of 5.25.
        bounds.width = bounds.height * 2.7631578f;

        Paper1.SetupIllustrationBounds(HeightCoefficient, IllustrationSizeCoeff, bounds, NormalizedImageOffset);
        Paper1.CreatePaperMesh(RowVerts, ColVerts);
        Paper1.SetupSubAreas();
        // Both papers are built with the same bounds and then hidden; only the current one is
        // unrolled.
        Paper1.gameObject.SetActive(false);

        Paper2.SetupIllustrationBounds(HeightCoefficient, IllustrationSizeCoeff, bounds, NormalizedImageOffset);
        Paper2.CreatePaperMesh(RowVerts, ColVerts);
        Paper2.SetupSubAreas();
        Paper2.gameObject.SetActive(false);
        
        yield return new WaitForSeconds(0.5f);

        CurPaper = Paper1;
        Paper1.UnrollIn();
    }

    void _RippedPaperNext(MessageRippedPaperNext msg)
    {
        // mBusy drops messages that arrive while a roll-out or roll-in pair is still running.
        if (mBusy || CurPaper == null) { return; }
        mBusy = true;

        CurPaper.RollOut();
        StartCoroutine(DelayedRollInNext());
    }

    public RippedPaper NextPaper
    {
        get
        {
            // Any value other than Paper1, including null, yields Paper1, so the two papers
            // alternate.
            if (CurPaper == Paper1) { return Paper2; }
            return Paper1;
        }
    }

    IEnumerator DelayedRollInNext()
    {
        RippedPaper next = NextPaper;
        // The next paper starts halfway through the outgoing roll so the two overlap.
        yield return new WaitForSeconds(next.UnrollTime * 0.5f);
        next.UnrollIn();
        CurPaper = next;
        yield return new WaitForSeconds(next.UnrollTime);
        // The lock is released one full unroll time after the new paper starts.
        mBusy = false;
    }
}
