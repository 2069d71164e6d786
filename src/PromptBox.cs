/*
 * Lays out and animates a hint prompt made of a lead clause and a subject clause. SetupBox packs
 * the words into text lines, stacks them upward from the bottom of the hint area, and builds one
 * background bar that carries the subject line under SubjectParent. Everything starts transparent
 * and hidden. Setting transitState loads two countdown timers that Update spends to fade the lines
 * and bar in or out; with TransitBar set, the bar slides in on its sink animation and StartTyping
 * reveals the lines instead. IntroducePrompt runs the bar arrival and typing directly, and may
 * bring in the puzzle title.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;

public class PromptBox : SubPresentationContainer
{
   /// <summary>
   /// SetupBox copies these from the bounds rect; BoxMaxWidth is the width every line is packed
   /// into.
   /// </summary>
   public float BoxBottom;
   public float BoxLeft;
   public float BoxMaxWidth;
   public float BoxLineSpacing;

   public PhrasePrompt PromptParent;

   /// <summary>
   /// The widest packed line and the height derived at the end of CompleteSetup; both stay 0 for an
   /// empty prompt.
   /// </summary>
   private float mBoxUsedWidth;
   private float mBoxUsedHeight;
   protected TransitionState mTransitState;

   //Temporary word list until the prompt is packed and transformed into text units
   public DisplayableWord [] LeadClauseWords;
   public DisplayableWord [] SubjectClauseWords;

   //these are text magnet display units
   public HintTextUnit [] LeadLines;
   public HintTextUnit SubjectLine;
   public HintTextUnit [] Lines;    // combined from above

   /// <summary>
   /// Created in GenerateDisplayableWords and reparented under this box in CompleteSetup; the bar
   /// sinks are added to it, so the subject text and its bar move together.
   /// </summary>
   public Transform SubjectParent; // contains the subject text, and its background bars
   public Transform [] BottomBars;
   /// <summary>
   /// Filled by GetBarMaterials from renderer.material, which gives each bar its own material
   /// instance, so alpha changes here touch only this box's bars.
   /// </summary>
   public Material [] BarMaterials;
   private SinkHelper_Activation[] mSinkHelpers;

   /// <summary>
   /// Despite the names, both hold seconds remaining: SetTextTransitionTime loads them, Update
   /// counts them down to 0, and transitState reads IDLE once both are 0.
   /// </summary>
   protected float mTextTransitionElapsed;
   protected float mBarTransitionElapsed;
   /// <summary>
   /// Set when a transit out starts and cleared by a transit in, so CoDeactivation hides the
   /// subject only if no transit in came in between.
   /// </summary>
   protected bool mDoDeactivation;

   public bool TransitBar;
   public bool SendPromptMessage = true;

   protected float mAboveSubject;

   /// <summary>
   /// Sizes the bar arrays, but CompleteSetup fills only index 0, so the bar code relies on this
   /// staying 1.
   /// </summary>
   protected static int NUM_BAR_SEGMENTS = 1;

   public float UsedWidth
   { get { return mBoxUsedWidth; }
   }
   public float UsedHeight
   { get { return mBoxUsedHeight; }
   }

   public float BoxTop
   { get { return BoxBottom + mBoxUsedHeight; }
   }
   public float BoxRight
   { get { return BoxLeft + BoxMaxWidth; }
   }

   public float BoxUsedRight
   { get { return BoxLeft + mBoxUsedWidth; }
   }

   /// <summary>
   /// Vector3.zero until SetupBarSinks has run, which never happens for an empty prompt.
   /// </summary>
   public Vector3 BarPos
   { get {
        if (mSinkHelpers == null)
           return Vector3.zero;
        return mSinkHelpers[0].InterfacePos; }
   }

   public float AboveSubject
   { get { return mAboveSubject; }
   }

   /// <summary>
   /// Starts a box transition: resets the fade timers and reactivates the lines after the
   /// in-transit check, so neither step runs when the call is refused.
   /// </summary>
   private void DoBoxActivation(TransitionState value)
   {
      if (inTransition)
      {
         Debug.LogError("Unable to begin transition while already in transit");
         return;
      }
      SetTextTransitionTime(value);
      ActivateLines();
      // With TransitBar the bar arrives on its sink animation and typing fades the text in, so
      // UpdateText and UpdateBars skip their fade-in for this case.
      if (value == TransitionState.TRANSIT_IN)
      {
         mDoDeactivation = false;
         if (SubjectParent)
            GameObjectUtils.SetActiveRecursively(SubjectParent.gameObject, true);
         if (TransitBar)
         {
            for (int i = 0; i < mSinkHelpers.Length; i++)
            {
               mSinkHelpers[i].SAnimation.Mode = SinkAnimation.MovementMode.PLANAR;
               mSinkHelpers[i].SAnimation.TransitionIn(mSinkHelpers[i].InterfacePos, 0);
            }
            StartCoroutine(StartTyping());
         }
            
      }
      else if (value == TransitionState.TRANSIT_OUT) // boxed just started transit out
      {
         mDoDeactivation = true;
      }
   }

   /// <summary>
   /// Dropping to IDLE means that if timers are still running when the box is enabled again,
   /// UpdateText and UpdateBars take the IDLE branch and set full alpha.
   /// </summary>
   private void OnDisable()
   {
        mTransitState = TransitionState.IDLE;
   }


/// <summary>
/// Reports the stored state only while either timer is running. Setting it while on hold neither
/// stores the state nor starts the transition, yet a TRANSIT_IN always clears the hold.
/// </summary>
public override TransitionState transitState
{
    get
    {
        if (mTextTransitionElapsed > 0 || mBarTransitionElapsed > 0)
            return mTransitState;
        return TransitionState.IDLE;
    }
    set
    {
        if (!isOnHold)
        {
            mTransitState = value;
            base.transitState = value;
            DoBoxActivation(value);
        }
        if (value == TransitionState.TRANSIT_IN)
            ClearHold();
    }
}

 
   /// <summary>
   /// After the delay, hides the subject and its bar only if a transit out is still pending, then
   /// clears the flag either way.
   /// </summary>
   private IEnumerator CoDeactivation(float delay)
   {
      yield return new WaitForSeconds(delay);
      if (mDoDeactivation && SubjectParent)
         SubjectParent.gameObject.SetActive(false);
      mDoDeactivation = false;
   }
   public override SinkAnimation.MovementMode MoveMode
   {
      set { base.MoveMode = value; }
   }

   public HintTextMagnet GetMagnet(int ndx)
   {
      return null;
   }

   /// <summary>
   /// Each fade time is a fraction of the sink's transit time, e.g. an interp of 0.5 with a 0.6 s
   /// transit gives 0.3 s.
   /// </summary>
   public float FadeInTime
   { get { return MagnetMaker.FridgeHint.TextFadeInTimeInterp * FridgeFreezerInput.FridgeSink.TransitInTime; }}
   public float FadeOutTime
   { get { return MagnetMaker.FridgeHint.TextFadeOutTimeInterp * FridgeFreezerInput.FridgeSink.TransitOutTime; }}
   public float BarFadeInTime
   { get { return MagnetMaker.FridgeHint.BarFadeInTimeInterp * FridgeFreezerInput.FridgeSink.TransitInTime; }}
   public float BarFadeOutTime
   { get { return MagnetMaker.FridgeHint.BarFadeOutTimeInterp * FridgeFreezerInput.FridgeSink.TransitOutTime; }}

   protected void UpdateText()
   {
      // The state is read before the countdown is decremented, so on the frame the timer reaches 0
      // the old state still applies and the final alpha is 1 for in and 0 for out.
      TransitionState state = transitState;
      mTextTransitionElapsed = Mathf.Max(mTextTransitionElapsed - Time.deltaTime, 0);

      float val = 1;
      // During a TRANSIT_IN with TransitBar, StartTyping owns line alpha.
      if (state == TransitionState.TRANSIT_IN && TransitBar)
         return;
      if (state == TransitionState.TRANSIT_IN)
      {
          float fadeIn = FadeInTime;
          if (TransitBar)
              val = 1;
          // While more time remains than the fade itself, the text is still in its delay and stays
          // invisible.
          if (mTextTransitionElapsed > fadeIn)
              val = 0;
          else
          {
              // Quadratic ease-in: with fadeIn 0.4 and 0.2 s left, tmp is 0.5 and alpha 0.25.
              float tmp = 1 - mTextTransitionElapsed / fadeIn;
              val = Mathf.Clamp01(tmp * tmp);
          }


      }
      else if (state == TransitionState.TRANSIT_OUT)
      {
         float fadeOut = FadeOutTime;
         if (mTextTransitionElapsed > fadeOut)
            val = 1;
         else
         {
            // Linear fade-out: with fadeOut 0.4 and 0.1 s left, alpha is 0.25.
            float tmp = mTextTransitionElapsed / fadeOut;
            val = Mathf.Clamp01(tmp);
         }
          
      }
      if (Lines != null)
      {
         foreach (HintTextUnit unit in Lines)
            unit.Alpha = val;
      }

   }

   protected void UpdateBars()
   {
      TransitionState state = transitState;
      mBarTransitionElapsed = Mathf.Max(mBarTransitionElapsed - Time.deltaTime, 0);

      float val = 1;
      if (state == TransitionState.TRANSIT_IN)
      {
          // The sliding bar must be visible for its whole trip, so alpha jumps straight to 1.
          if (TransitBar)
          {
             for (int i = 0; i < BarMaterials.Length; i++)
             {
                Color c = BarMaterials[i].color;
                c.a = 1;
                BarMaterials[i].color = c;
             }
             return;
          }
         float fadeIn = BarFadeInTime;
         if (mBarTransitionElapsed > fadeIn)
            val = 0;
         else
         {
            float tmp = 1 - mBarTransitionElapsed / fadeIn;
            val = Mathf.Clamp01(tmp * tmp);
         }
      }
      else if (state == TransitionState.TRANSIT_OUT)
      {
         float fadeOut = BarFadeOutTime;
         if (mBarTransitionElapsed > fadeOut)
            val = 1;
         else
         {
            float tmp = mBarTransitionElapsed  / fadeOut;
            // Unlike the text, bars fade out quadratically: half the time left gives alpha 0.25.
            val = Mathf.Clamp01(tmp * tmp);
         }
      }
      if (BarMaterials != null)
      {
         for (int i = 0; i < BarMaterials.Length; i++)
         {
            Color c = BarMaterials[i].color;
            c.a = val;
            BarMaterials[i].color = c;
         }
      }
   }

   /// <summary>
   /// Fades run only while their own countdown is positive, so text and bar timers finish
   /// independently.
   /// </summary>
   protected override void Update()
   {
      base.Update();
      if (mTextTransitionElapsed > 0)
         UpdateText();
      if (mBarTransitionElapsed > 0)
         UpdateBars();
   }

   /// <summary>
   /// Only the bar's fade-in delay is scaled by the sink transit time; the text delay is used as
   /// given. E.g. TextFadeInDelay 0.2 plus FadeInTime 0.3 loads 0.5 s, and the text stays at alpha
   /// 0 for the first 0.2 s. Transit out has no bar delay.
   /// </summary>
   private void SetTextTransitionTime(TransitionState state)
   {
      if(state == TransitionState.TRANSIT_IN)
          {
              mTextTransitionElapsed = MagnetMaker.FridgeHint.TextFadeInDelay + FadeInTime;
              mBarTransitionElapsed = BarFadeInTime + MagnetMaker.FridgeHint.BarFadeInDelay * FridgeFreezerInput.FridgeSink.TransitInTime;
          }
      else if(state == TransitionState.TRANSIT_OUT)
          {
              mTextTransitionElapsed = MagnetMaker.FridgeHint.TextFadeOutDelay + FadeOutTime;
              mBarTransitionElapsed = BarFadeOutTime;
          }
      else
      {
          mTextTransitionElapsed = 0;
          mBarTransitionElapsed = 0;
      }
   }

      private void ActivateLines()
   {
      if (Lines != null)
      {
         foreach (HintTextUnit unit in Lines)
         {
            unit.Text.gameObject.SetActive(true);
         }
      }
      if (SubjectParent)
         GameObjectUtils.SetActiveRecursively(SubjectParent.gameObject, true);
   }
   /// <summary>
   /// Zeroing both timers makes transitState report IDLE and stops the fades in Update.
   /// </summary>
   private void DeactivateLines()
      {
      if (Lines != null)
         {
         foreach (HintTextUnit unit in Lines)
            {
            unit.Text.gameObject.SetActive(false);
            }
         }
      if (SubjectParent)
         GameObjectUtils.SetActiveRecursively(SubjectParent.gameObject, false);
      mTextTransitionElapsed = 0;
      mBarTransitionElapsed = 0;
      }

      public override void OnTransitionEnded(TransitionState prevState)
      {
      base.OnTransitionEnded(prevState);

      // A box held through a swap never took the transit out, so it keeps its lines.
      if (prevState == TransitionState.TRANSIT_OUT && mTransitState == TransitionState.TRANSIT_OUT)
         DeactivateLines();
      // else if incoming, typewriter takes care of that
      }

   /// <summary>
   /// Records the bounds before the empty check, so even an empty box keeps its position and width.
   /// </summary>
   protected void SetupBox(PhrasePrompt prompt, Rect bounds, FontHeights font)
   {
      PromptParent = prompt;
      BoxBottom = bounds.yMin;
      BoxLeft = bounds.xMin;
      BoxMaxWidth = bounds.width;

      // No subject means nothing to show; Lines stays null, which IntroducePrompt checks, and no
      // bars or sinks are built.
      if (prompt == null || string.IsNullOrEmpty(prompt.SubjectClause))
      {
         mBoxUsedWidth = 0;
         mBoxUsedHeight = 0;
         Lines = null;
         LeadClauseWords = null;
         SubjectClauseWords = null;
         LeadLines = null;
         return;
      }

      // GenerateDisplayableWords must run first; it creates the word arrays, SubjectParent and the
      // bar arrays that CompleteSetup fills.
      GenerateDisplayableWords();

      CompleteSetup(font);
   }

   protected void GenerateDisplayableWords()
   {
      LeadClauseWords = AnalyzeHintText.GeneratePresentationWords(PromptParent.LeadClause);
      SubjectClauseWords = AnalyzeHintText.GeneratePresentationWords(PromptParent.SubjectClause);

      SubjectParent = new GameObject().transform;

      BottomBars = new Transform[NUM_BAR_SEGMENTS];
      BarMaterials = new Material[NUM_BAR_SEGMENTS];
   }

   /// <summary>
   /// Must follow bar creation in CompleteSetup, since it reads each bar's renderer.
   /// </summary>
   protected void GetBarMaterials()
   {
      for (int i = 0; i < NUM_BAR_SEGMENTS; i++)
         BarMaterials[i] = BottomBars[i].renderer.material;
   }
   // Attach the text to the phrase region background
   protected void CompleteSetup(FontHeights font)
   {
      // Packs, places and parents every line, then builds the bar and its sink. The StringBuilder
      // is shared scratch for all measuring calls.
      StringBuilder measure = new StringBuilder();
      int n = 0;
      float leadTextScale = MagnetMaker.FridgeHint.PromptLeadTextScale;
      float subjectTextScale = MagnetMaker.FridgeHint.PromptSubjectTextScale;
      // The spacing is measured at the lead scale and reused for the subject line too.
      string spacing = HintTextBox.GenerateSpacingForLength(0, font, leadTextScale, measure);

      // pack the words into a multi-line sequence

      mBoxUsedWidth = 0;
      List<HintTextUnit> leadLines = new List<HintTextUnit>();
      Transform lineParent = transform;
      int lineCount = 0;
      mBoxUsedWidth = 0;

       FontHeights sansFont = PlayAreaConstants.GetFontHeights("Sans");
       // Each PackMultiline call starts at word n and returns the first word it did not place, so
       // the loop adds lines until every lead word is placed.
       while (n < LeadClauseWords.Length)
       {
            HintTextUnit line = new HintTextUnit(MagnetMaker.SansBlack, leadTextScale, 0, sansFont);
            n = line.PackMultiline(LeadClauseWords, BoxMaxWidth, lineParent, n, spacing, measure, 2);
            mBoxUsedWidth = Mathf.Max(mBoxUsedWidth, line.Width);  // we wont have many lines, so who cares about efficient calc
            leadLines.Add(line);

            lineCount++;
       }

       SubjectLine = new HintTextUnit(MagnetMaker.SansBigWhite, subjectTextScale, 0, font);
       // If the subject does not fit, it is repacked at the smaller scale, then at the smallest;
       // whatever the smallest scale places is kept without a further check.
       int nextFreeWord = SubjectLine.PackMultiline(SubjectClauseWords, BoxMaxWidth, lineParent, 0, spacing, measure, 1);
       if (nextFreeWord != SubjectClauseWords.Length)
       {
           subjectTextScale = MagnetMaker.FridgeHint.PromptSubjectTextScale_Smaller;
           SubjectLine.TextScale = subjectTextScale;
           nextFreeWord = SubjectLine.PackMultiline(SubjectClauseWords, BoxMaxWidth, lineParent, 0, spacing, measure, 2);
           if (nextFreeWord != SubjectClauseWords.Length)
           {
               subjectTextScale = MagnetMaker.FridgeHint.PromptSubjectTextScale_Smallest;
               SubjectLine.TextScale = subjectTextScale;
               nextFreeWord = SubjectLine.PackMultiline(SubjectClauseWords, BoxMaxWidth, lineParent, 0, spacing, measure, 2);
           }
       }
       mBoxUsedWidth = Mathf.Max(mBoxUsedWidth, SubjectLine.Width);

      LeadLines = leadLines.ToArray();

       // Combine the above line arrays to create a grand list to manage activation/transition/deactivation
       Lines = new HintTextUnit[LeadLines.Length + 1];
       for (int i = 0; i < LeadLines.Length; i++)
           Lines[i] = LeadLines[i];
       Lines[Lines.Length - 1] = SubjectLine;

      // prior word startpoint is above bottom by bbox height & space
      float VertSpacing = PlayAreaConstants.ShToWorld(MagnetMaker.FridgeHint.TwitterTitleSpacingSh);
      float subjectLinePos = GetAreaBottom() + VertSpacing * 0.5f;
      SubjectLine.PlaceLineFromBottom(SubjectClauseWords, subjectTextScale, BoxLeft, subjectLinePos);

      float areaTop = subjectLinePos + SubjectLine.Height;
      // Walking backward puts the last lead line just above the subject and the first one on top.
      for (int ndx = LeadLines.Length - 1; ndx >= 0; ndx--)
      {
          areaTop += VertSpacing;
          LeadLines[ndx].PlaceLineFromBottom(LeadClauseWords, leadTextScale, BoxLeft, areaTop);
          areaTop += LeadLines[ndx].Height;
      }
      // Above the lead lines too: clue bodies, the url and story panels end here.
      mAboveSubject = areaTop + VertSpacing;


      // Create bar background to aid in reading
      BottomBars[0] = SubjectLine.CreateBackgroundBox(transform, 1.5f, BoxMaxWidth, -1);
      // SubjectParent takes the bar's position, then adopts the bar and the subject text, so
      // animating SubjectParent moves both.
      SubjectParent.parent = transform;    // move to prompt background
      SubjectParent.localPosition = BottomBars[0].localPosition;
      BottomBars[0].parent = SubjectParent;    // and to the  prompt parent box
      SubjectLine.Text.transform.parent = SubjectParent;       // and the subject to *its* own parent prompt box
      GetBarMaterials();
      // Establish size based on text size
      mBoxUsedHeight = areaTop - SubjectParent.localPosition.z - BottomBars[0].localScale.z * 0.5f;

      // Reset transition
      for (int ndx = 0; ndx < Lines.Length; ndx++)
         Lines[ndx].Alpha = 0;
      // The box starts fully transparent; a transit or IntroducePrompt brings it up.
      for (int ndx = 0; ndx < BarMaterials.Length; ndx++)
      {
         Color c = BarMaterials[ndx].color;
         c.a = 0;
         BarMaterials[ndx].color = c;
      }

      // Must run after SubjectParent is positioned, since each sink's interface position is its
      // current localPosition.
      SetupBarSinks();

      // Stays hidden until a TRANSIT_IN or IntroduceBottomBars activates it.
      SubjectParent.gameObject.SetActive(false);
   }


   protected float BarWidthSub
   { get
   { { return PlayAreaConstants.ShToWorld(10); } }
}

   /// <summary>
   /// Sits 1.5 inter-region spacings above the phrase layout's top.
   /// </summary>
   public static float GetAreaBottom()
   {
      return MagnetMaker.FridgePhrase.PhraseInput.Layout.LayoutTop +
             PlayAreaConstants.ShToWorld(MagnetMaker.FridgeHint.InterRegionSpacingSh) * 1.5f;
   }

   protected void SetupBarSinks()
   {
      // Each sink is added to SubjectParent with half the bar's scale, so the moving object is the
      // subject and bar together.
      mSinkHelpers = new SinkHelper_Activation[NUM_BAR_SEGMENTS];
      for (int ndx = 0; ndx < NUM_BAR_SEGMENTS; ndx++)
      {
         StandardFridgeSink sinkBhvr = SubjectParent.gameObject.AddComponent<StandardFridgeSink>();
         mSinkHelpers[ndx] = new SinkHelper_Activation(SubjectParent, BottomBars[ndx].renderer, SubjectParent.localPosition, sinkBhvr);
         sinkBhvr.Setup(PlayAreaConstants.instance.FridgeGeometry, mSinkHelpers[ndx], BottomBars[ndx].localScale * 0.5f, FridgeFreezerInput.instance.FridgeSinkParams, 0, null);
      }
   }
   public void IntroducePrompt()
   {
      // Lines is null only for an empty prompt, where IntroduceBottomBars also returns at once
      // because no sinks exist.
      StartCoroutine(IntroduceBottomBars());
      if (Lines != null)   // might be null if prompt is just the word/phrase (eg: "Happy")
         StartCoroutine(StartTyping());
   }

   private IEnumerator IntroduceBottomBars()     // get parent and child bar arrived in place
   {
      if (mSinkHelpers == null)
         yield break;
      // After a short pause, the subject group is shown, its bars made opaque and sent in on their
      // planar sink animation.
      yield return new WaitForSeconds(0.1f);
      GameObjectUtils.SetActiveRecursively(SubjectParent.gameObject, true);
      int ndx = 0;
      while (ndx < mSinkHelpers.Length)
      {
         Color c = BarMaterials[ndx].color;
         c.a = 1;
         BarMaterials[ndx].color = c;
         mSinkHelpers[ndx].SAnimation.Mode = SinkAnimation.MovementMode.PLANAR;
         mSinkHelpers[ndx].SAnimation.TransitionIn(mSinkHelpers[ndx].InterfacePos, 0);
         ndx++;
      }

      // Only a box whose parent is a PromptPresentation can bring in the puzzle title, and only
      // when the current flow asks for one.
      PromptPresentation pp = mParent as PromptPresentation;
      if (pp != null)
      {
         GameFlow flow = GameStateManager.GameFlow.CurFlow;
         if (flow != null && flow.AddPuzzleTitle)
            StartCoroutine(SetupPuzzleTitle(FridgeHintInput.instance.PuzzleTitle));
      }      
   }

    protected IEnumerator SetupPuzzleTitle(PuzzleTitlePanel pt)
    {
        // A busy or missing title panel is skipped; otherwise it slides in vertically and the
        // parent presentation is marked busy for one sink transit.
        if (pt != null && !pt.isBusy)
        {
            yield return new WaitForSeconds(0.1f);

            pt.MoveMode = SinkAnimation.MovementMode.VERTICAL;
            pt.transitState = TransitionState.TRANSIT_IN;
            PromptPresentation pp = mParent as PromptPresentation;
            pp.MarkBusy(FridgeFreezerInput.instance.FridgeSinkParams.TransitInTime);

        }
    }

   private IEnumerator StartTyping()
   {
      // Lines start invisible and the first line begins typing after half a second.
      foreach (var unit in Lines)
         unit.Alpha = 0;
      mIsIntroducing = true;

       yield return new WaitForSeconds(.5f);

      int curLine = 0;
      HintTextUnit line = Lines[curLine];
      line.BeginTyping(MagnetMaker.FridgeHint.PromptLeadCharsPerSec);
      while (true)
      {
         // A non-negative result means the line finished; that leftover time is passed into the
         // next line so no frame time is lost between lines.
         float remainder = line.UpdateTyping(Time.deltaTime);
         if (remainder >= 0)
         {
            curLine++;
            if (curLine >= Lines.Length)
               break;

            line = Lines[curLine];
            if (curLine == Lines.Length - 1)// Subject
            {
                // If the subject would take over 1.75 s, the rate rises by a third of the
                // characters beyond what fits in 1.75 s: 50 chars at 20 cps is 2.5 s, the excess
                // is 50 − 35 = 15, and the rate becomes 25 cps, or 2.0 s.
                float STANDARD_TIME = 1.75f;
                int cps = MagnetMaker.FridgeHint.PromptSubjectCharsPerSec;
                int totalChars = line.Text.text.Length;
                float time = (float)totalChars / (float)cps;
                if (time > STANDARD_TIME)
                {
                    float extra = totalChars - cps * STANDARD_TIME;
                    // cut the difference by 1/3
                    cps = (int)(cps + extra / 3);
                }
               line.BeginTyping(cps);
            }
            else
               line.BeginTyping(MagnetMaker.FridgeHint.PromptLeadCharsPerSec);
            line.UpdateTyping(remainder);
         }
         yield return new WaitForEndOfFrame();
      }
      mIsIntroducing = false;

      // Only the PhrasePrompt path leaves this set; the lead and subject overload of
      // PromptPresentation clears it.
      if (SendPromptMessage)
         new MessagePromptIntroduced();
   }

   /// <summary>
   /// True while StartTyping is running, from its initial alpha reset until the last line finishes.
   /// </summary>
   protected bool mIsIntroducing;

   public static PromptBox CreateInstance(HintPresentationContainer parent, PhrasePrompt prompt, string boxName, Rect bounds, FontHeights font)
   {
      GameObject go = new GameObject();
      go.name = boxName;
      Transform tr = go.transform;
      tr.parent = parent.transform;   // all boxes attached to Hint Presentation

      PromptBox pb = go.AddComponent<PromptBox>();
      pb.SetupBox(prompt, bounds, font);
      // mParent is set only after SetupBox, so setup code cannot reach the parent; later
      // coroutines read it.
      pb.mParent = parent;
      return pb;
   }

}
