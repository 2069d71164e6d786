/*
 * Shows the current chapter name and puzzle name on two hint magnets placed inside a hint
 * presentation. Attaching to a prompt or puzzle title presentation creates the magnets on first
 * use, writes the names into them and then positions them, first waiting for both magnets to
 * finish any transition when the panel is active. DoSinkSetup picks a vertical band from the
 * prompt presentation or fixed fallbacks, widens it to the store icon area when it is too small,
 * and sets the chapter magnet higher and further left than the puzzle magnet.
 */
#define _DEBUG

using UnityEngine;

public class PuzzleTitlePanel : HintPresentationContainer {
   public HintTextMagnet[] Magnets;

   public float TextScale = 0.2f;
   public float SizeDistanceMultiplier = 0.6f;

   public Transform TextPrefab;

   private Transform Tx;

   protected string mChapterName;
   protected string mPuzzleName;

   //===============
   // interface
   //===============

   public string ChapterName {
      get { return mChapterName; }
   }

   public string PuzzleName {
      get { return mPuzzleName; }
   }

   //===============
   // protected
   //===============

   private void Awake() {
      Tx = transform;
   }

   //===============
   // transition
   //===============

   public override TransitionState transitState {
      get {
         return base.transitState;
      }
      set {
         base.transitState = value;
      }
   }

   /// <summary>
   /// Busy while either magnet is mid-transition; indexes 0 and 1 are read, so a non-empty Magnets
   /// is taken to hold two entries.
   /// </summary>
   public override bool isBusy {
      get {
         if (Magnets==null || Magnets.Length==0) return false;
         if (Magnets[0].transitState != TransitionState.IDLE || 
             Magnets[1].transitState != TransitionState.IDLE) return true;
         return false;
      }
   }

   //===============
   // Presentation
   //===============
   protected void SetupMagnets( float boundsMaxWidth) {
      // Magnets are created once and reused afterwards. Width is boundsMaxWidth times
      // SizeDistanceMultiplier, e.g. 10 at 0.6 gives 6; height is the SansBig font height at
      // TextScale.
      if (Magnets==null || Magnets.Length==0) {
         float w=boundsMaxWidth;
         w*=SizeDistanceMultiplier;

         FontHeights fh=PlayAreaConstants.GetFontHeights("SansBig");
         float height=fh.FullHeight*TextScale;
         Vector3 size=new Vector3(w,PlayAreaConstants.instance.MagnetDepth,height);
         int colors=MagnetMaker.FridgeHint.Colors.Length+1;
         Magnets=HintTextMagnet.CreateInstances(new string[]{
            "Chapter 1","Puzzle 1"
         },new Vector3[]{size,size},new int[]{colors,colors},
         new HintPresentationContainer[]{this,this},TextScale
         ,MagnetMaker.SansBigBlack,true);
         Magnets[0].Magnet.Permanence=ColorPermanence.COLORED;
         Magnets[1].Magnet.Permanence=ColorPermanence.COLORED;
         Magnets[0].transform.parent=transform;
         Magnets[1].transform.parent=transform;
         mElements.Add(Magnets[0]);
         mElements.Add(Magnets[1]);
      }
      for (int i=0;i<Magnets.Length;i++) {
         GameObjectUtils.SetActiveRecursively(Magnets[i].gameObject,true);
      }
      
      // Names are written while the magnets are active, and the magnets are then deactivated
      // again.
      string chapterText=ChapterManager.CurChapter.chptr_name;
      string puzzleText=ChapterManager.CurPuzzleName;
      Magnets[0].MagController.textContents.text=chapterText;
      Magnets[1].MagController.textContents.text=puzzleText;

      for (int i=0;i<Magnets.Length;i++) {
         GameObjectUtils.SetActiveRecursively(Magnets[i].gameObject, false);
      }
      // An inactive panel cannot run coroutines, so it positions at once instead of waiting for
      // the magnets.
      if (gameObject.activeInHierarchy) {
         StartCoroutine(PerformSinkSetup());
      } 
      else {
         DoSinkSetup();
      }
   }

   System.Collections.IEnumerator PerformSinkSetup() {
      while(isBusy) {
         yield return new WaitForEndOfFrame();
      }
      DoSinkSetup();
   }

   void DoSinkSetup() {
      Rect r=FridgeHintInput.HintLowerRect;
      // the prompt prsentation is controlling the magnets' height
      PromptPresentation pp=PhraseObject.ActivePhrase.PromptClue.Presentation as PromptPresentation;
      // With a prompt presentation the band runs from 1.5 sh below AbovePromptSubject to 3.25 sh
      // above the prompt icon's bottom; without one it is the fixed range from -3.25 sh to 0.
      if (pp!=null) {
         r.yMin=pp.AbovePromptSubject-PlayAreaConstants.ShToWorld(1.5f);
         r.yMax=FridgeHintInput.Icons.Prompt.Bottom+PlayAreaConstants.ShToWorld(3.25f);
      }else {
         r.yMin=-PlayAreaConstants.ShToWorld(3.25f);
         r.yMax=0;
      }
      float maxy=r.yMax;
      float miny=r.yMin;
      float totalSpace=maxy-miny;
      // An inverted band or one shorter than 45 sh falls back to the store icon area, keeping the
      // higher of the two tops.
      if (miny>=maxy || totalSpace<PlayAreaConstants.ShToWorld(45f)) {
         // use whole upper fridge
         Rect r1=StoreManager.PowerPreso.TotalIconArea;
         miny=r1.yMin;
         maxy=Mathf.Max(maxy,r1.yMax-PlayAreaConstants.ShToWorld(2.5f));
      } else {
         // A band bottom at exactly 0 is extended down to halfway between the fridge bottom and 0.
         if (miny==0) {
            // use back area below subject
            miny=Mathf.Lerp(PlayAreaConstants.FridgeSize.Bottom,0,0.5f);
         }
      }

      // Chapter sits 90% and puzzle 70% up the band, each then lowered by half a magnet height; a
      // band from 0 to 10 gives 9 and 7 before that shift.
      float chapterFraction=0.9f;
      float puzzleFraction=0.7f;
      float chapterZ=Mathf.Lerp(miny,maxy,chapterFraction);
      float puzzleZ=Mathf.Lerp(miny,maxy,puzzleFraction);
      // miny<=puzzleZ<=chapterZ<=maxy
      float wide=Magnets[0].magnetWidth;
      float high=Magnets[0].magnetHeight;
      chapterZ-=high*0.5f;
      puzzleZ-=high*0.5f;
      PromptPresentation uipp=PhraseObject.ActivePhrase.PromptClue.Presentation as PromptPresentation;

      float left,right;
      if (uipp!=null) {
         left=uipp.Prompt.BoxLeft;
         right=uipp.Prompt.BoxRight;
      } else {
         Rect r1=FridgeHintInput.HintLowerRect;
         left=r1.xMin;
         right=r1.xMax;
      }
      // horizInterp is 1 - 0.2/0.9, about 0.78. x0 puts the chapter magnet's left edge at left and
      // w is the span left for magnet centres; with left 0, right 10 and width 2, x0 is 1, w is 8
      // and x1 is about 7.22.
      float horizInterp=1-((chapterFraction-puzzleFraction)/chapterFraction); // make line level
      float x0=left+(wide*0.5f);
      float w=(right-left)-wide;
      float x1=x0+(w*horizInterp);
      Vector3 p0=new Vector3(x0,PlayAreaConstants.instance.MagnetDepth*0.5f,chapterZ);
      Vector3 p1=new Vector3(x1,PlayAreaConstants.instance.MagnetDepth*0.5f,puzzleZ);
      Magnets[0].SetInterfacePos(p0);
      Magnets[0].magnetTx.localPosition=p0;
      Magnets[1].SetInterfacePos(p1);
      Magnets[1].magnetTx.localPosition=p1;
   }

   public void AttachToPromptPresentation(PromptPresentation pp) {
      SetupMagnets(pp.Prompt.BoxMaxWidth);
      // Tx is assigned here as well because Awake has not run on a panel that was never active.
      if (Tx==null) Tx=transform;
      pp.AddToElements(this);
      ContainerParent=pp;
   }

   public void AttachToPuzzleTitlePresentation(PuzzleTitlePresentation ptp) {
      Rect r=FridgeHintInput.HintLowerRect;
      SetupMagnets(r.width);
      if (Tx==null) Tx=transform;
      ptp.AddToElements(this);
      ContainerParent=ptp;
   }

}
