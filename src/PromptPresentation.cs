/*
 * Root hint presentation for a prompt, owning the PromptBox, optionally a detective magnet, and an
 * optional story panel whose magnet can be added to and removed from the shared element list. One
 * factory builds the full gameplay prompt from a PhrasePrompt; the other builds a bare lead and
 * subject prompt whose bar slides in and which sends no introduced message. Panel removal waits
 * for the presentation to stop being busy before sliding the panel's magnet out and requesting a
 * stamp.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PromptPresentation : RootHintPresentation
{
   protected DetectiveMagnet mDetective;
   protected PromptBox mPrompt;
   protected StoryPanel mPanel;

   public override HintType HType
   { get { return HintType.PROMPT; } }

   public override bool isGameplayPresentation
   { get { return true; } }

   PhrasePrompt PPrompt
   { get { return mPrompt.PromptParent; } }

   public PromptBox Prompt { get { return mPrompt; } }

   public List<HintPresentationElement> HintElements
   { get { return mElements; } }

   /// <summary>
   /// Falls back to 0 when no prompt box exists.
   /// </summary>
   public float AbovePromptSubject
   { get {
      if (mPrompt != null)
         return mPrompt.AboveSubject;
      return 0; }
   }

   /// <summary>
   /// Planar transit sounds play only while a story panel is attached.
   /// </summary>
   public override bool PlaySoundOnPlanarTransit
   { get { return mPanel != null; } }

   public override string PlanarInSoundName
   { get { return "PromptArrive"; } }

   public override float PlanarInSoundTime
   { get {return FridgeFreezerInput.FridgeSinkSound.PlanarInSoundTime + 0.05f; } }
   public override string PlanarOutSoundName
   { get { return "PromptDepart"; } }

   public StoryPanel Panel
   {
      get { return mPanel; }
      set { mPanel = value; }
   }

   /// <summary>
   /// Panel must be set first, since this adds the panel's magnet.
   /// </summary>
   public void AddPanelToElements()
   {
      mElements.Add(mPanel.Magnet);
   }


   protected override void Update()
   {
      base.Update();
   }

   public void ClearPanelFromElements(bool requestStamp)
   {
      StartCoroutine(DoPanelClear(requestStamp));
   }

   public void AddToElements(HintPresentationElement el)
   {
      mElements.Add(el);
   }

   /// <summary>
   /// A stamp is requested on every path when asked, even when there is no panel to clear.
   /// </summary>
   private IEnumerator DoPanelClear(bool requestStampOnDone)
   {
      if (mPanel == null)     // already bye-bye
      {
         if (requestStampOnDone)
            new MessageRequestStamp();
         yield break;
      }
      // Checked once per frame; the panel may go away meanwhile, hence the second null check.
      while (isBusy)          // wait for panel readback to complete
         yield return new WaitForEndOfFrame();

      if (mPanel == null)     // in case it disappeared while we were waiting
      {
         if (requestStampOnDone)
            new MessageRequestStamp();
         yield break;
      }

      // The magnet slides out only if it was actually in the element list; mPanel is cleared
      // either way.
      HintImageMagnet mag = mPanel.Magnet;
      bool removed = mElements.Remove(mag);
      if (!removed)
         Debug.Log("Panel magnet not found in PromptPresentation elements");
      else
      {
         mag.MoveMode = SinkAnimation.MovementMode.VERTICAL;
         mag.transitState = TransitionState.TRANSIT_OUT;
      }
      mPanel = null;
      if (requestStampOnDone)
         new MessageRequestStamp(0.25f);
   }

   public void IntroDetective()
   {
      // The detective comes in only for the active hint with the detective enabled, and the
      // presentation is marked busy for one sink transit-in.
      if (this == FridgeHintInput.HintListener.ActiveHint && MagnetMaker.FridgeHint.DetectiveMagnetEnabled)
      {
         MarkBusy(FridgeFreezerInput.instance.FridgeSinkParams.TransitInTime);
         mDetective.transitState = TransitionState.TRANSIT_IN;
      }
   }

   public static PromptPresentation CreateInstance(PhrasePrompt prompt)
   {
      ProfileStruct pro = new ProfileStruct();
      GameObject go = new GameObject();
      go.name = HintType.PROMPT.ToString();
      PromptPresentation pp = go.AddComponent<PromptPresentation>();
      go.transform.parent = FridgeHintInput.PresentationParent;

      Rect parentArea = FridgeHintInput.HintLowerRect;
      pp.mDetective = DetectiveMagnet.CreateInstance(pp);
      pp.OwnerWord = null;
      float top = FridgeHintInput.instance.HintIcon.IconTop;
      float left = FridgeHintInput.instance.HintIcon.IconLeft;
      // Places the detective's center half a magnet width inside the hint icon's top-left corner,
      // resting on half its depth.
      Vector3 pos = new Vector3(left + pp.mDetective.magnetWidth * .5f, pp.mDetective.magnetDepth * 0.5f,
                                      top - pp.mDetective.magnetWidth * .5f);
      pp.mDetective.SetInterfacePos(pos);
      pp.mPrompt = PromptBox.CreateInstance(pp, prompt, "PromptBox", parentArea, PlayAreaConstants.GetFontHeights("SansBig"));
      if (MagnetMaker.FridgeHint.DetectiveMagnetEnabled)
          pp.mElements.Add(pp.mDetective);
      pp.mElements.Add(pp.mPrompt);
      pro.Report();
      return pp;
   }
   public static PromptPresentation CreateInstance(string lead, string subject)
   {
      GameObject go = new GameObject();
      go.name = HintType.PROMPT.ToString();
      PromptPresentation pp = go.AddComponent<PromptPresentation>();
      go.transform.parent = FridgeHintInput.PresentationParent;

      Rect parentArea = FridgeHintInput.HintLowerRect;
      pp.OwnerWord = null;
      pp.mPrompt = PromptBox.CreateInstance(pp, new PhrasePrompt(lead, subject), "PromptBox", parentArea, PlayAreaConstants.GetFontHeights("SansBig"));
      pp.mElements.Add(pp.mPrompt);
      pp.mPrompt.TransitBar = true;
      pp.mPrompt.SendPromptMessage = false;
      return pp;
   }

}
