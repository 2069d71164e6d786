/*
 * Builds the common-word hint presentation: a single title label line, a wrapped body text box,
 * and a stack of small italic source lines chosen by the kind of common word.
 * CommonWordPresentation.CreateInstance lays these out top to bottom, deriving each region's upper
 * edge from the lower edge of the one above it less a spacing, and registers every box as an
 * element of the presentation. CommonWordLabelBox packs its label into one line and fades the
 * line's alpha during transitions by counting mTextTransitionElapsed down in Update. Its text is
 * activated whenever a transition is set and deactivated once a transit out has ended.
 */
#define _DEBUG

using System.Text;

using UnityEngine;

public class CommonWordLabelBox :HintPresentationContainer {
   private float mBoxUsedWidth;
   private float mBoxUsedHeight;

   /// <summary>
   /// Box geometry copied from the bounds rect in SetupBox; BoxMaxWidth limits how wide the packed
   /// label line may grow.
   /// </summary>
   public float BoxBottom;
   public float BoxLeft;
   public float BoxMaxWidth;
   public float BoxLineSpacing;
   public CommonWordData CwData;
   public DisplayableWord[] LabelWords;

   public HintTextUnit LabelLine;

   /// <summary>
   /// Seconds left in the current fade, start delay included; at zero Update leaves the alpha
   /// alone.
   /// </summary>
   protected float mTextTransitionElapsed;

   //=====
   // interface
   //=====
   public float UsedWidth {
      get { return mBoxUsedWidth; }
   }

   public float UsedHeight {
      get { return mBoxUsedHeight; }
   }

   public float BoxTop {
      get { return BoxBottom+mBoxUsedHeight; }
   }

   public float BoxRight {
      get { return BoxLeft+BoxMaxWidth; }
   }

   public float BoxUsedRight {
      get { return BoxLeft+mBoxUsedWidth; }
   }

   /// <summary>
   /// The as cast yields null when the element at ndx is not a HintTextMagnet.
   /// </summary>
   public HintTextMagnet GetMagnet(int ndx) {
      return mElements[ndx] as HintTextMagnet;
   }
   //=========================
   // transitions
   //=========================
   public float FadeInTime {
      // Fade durations are fractions of the fridge sink's transit in and transit out times.
      get {
         return MagnetMaker.FridgeHint.TextFadeInTimeInterp*FridgeFreezerInput.FridgeSink.TransitInTime;
      }
   }

   public float FadeOutTime {
      get {
         return MagnetMaker.FridgeHint.TextFadeOutTimeInterp*FridgeFreezerInput.FridgeSink.TransitOutTime;
      }
   }

   /// <summary>
   /// During TRANSIT_IN the alpha stays 0 through the delay, then follows t squared: with
   /// FadeInTime 1 and delay 0.5 the countdown starts at 1.5, and at 0.5 remaining t is 0.5 and
   /// alpha 0.25. During TRANSIT_OUT the alpha holds at 1 through the delay, then falls linearly.
   /// Clamping the countdown at zero makes the last frame land exactly on 1 when fading in and 0
   /// when fading out.
   /// </summary>
   protected void Update() {
      if (mTextTransitionElapsed>0) {
         mTextTransitionElapsed=Mathf.Max(mTextTransitionElapsed-Time.deltaTime,0);
         float a=0;
         TransitionState state=transitState;
         switch (state) {
         case TransitionState.TRANSIT_IN: {
               float totalIn=FadeInTime;
               if (mTextTransitionElapsed>totalIn) {
                  a=0;
               } else {
                  float t=1-(mTextTransitionElapsed/totalIn);
                  a=Mathf.Clamp01(t*t);
               }
            }
            break;
         case TransitionState.TRANSIT_OUT: {
               float totalOut=FadeOutTime;
               if (mTextTransitionElapsed>totalOut) {
                  a=1;
               } else {
                  float t=mTextTransitionElapsed/totalOut;
                  a=Mathf.Clamp01(t);
               }
            }
            break;
         }
         LabelLine.Alpha=a;
      }
   }

   /// <summary>
   /// Setting a transition restarts the fade countdown and activates the label text even for a
   /// transit out, so the text stays visible while it fades.
   /// </summary>
   public override TransitionState transitState {
      set {
         base.transitState=value;
         SetTextTransitionTime(value);
         ActivateLines();
      }
   }

   /// <summary>
   /// The countdown is the configured delay plus the fade time; any other state clears it, which
   /// stops Update from changing the alpha.
   /// </summary>
   private void SetTextTransitionTime(TransitionState state) {
      if (state==TransitionState.TRANSIT_IN) {
         mTextTransitionElapsed=MagnetMaker.FridgeHint.TextFadeInDelay+FadeInTime;
      } else if (state==TransitionState.TRANSIT_OUT) {
         mTextTransitionElapsed=MagnetMaker.FridgeHint.TextFadeOutDelay+FadeOutTime;
      } else {
         mTextTransitionElapsed=0;
      }
   }

   private void ActivateLines() {
      LabelLine.Text.gameObject.SetActive(true);
   }

   private void DeactivateLines() {
      LabelLine.Text.gameObject.SetActive(false);
      mTextTransitionElapsed=0;
   }

   /// <summary>
   /// Once a transit out completes, the text is hidden and any leftover countdown is dropped.
   /// </summary>
   public override void OnTransitionEnded(TransitionState prevState) {
      base.OnTransitionEnded(prevState);
      if (prevState==TransitionState.TRANSIT_OUT) {
         DeactivateLines();
      }
   }
   //----------------------------
   // protected
   //----------------------------
   protected void SetupBox(CommonWordData data,
      Rect bounds, FontHeights font, PhraseWord pw) {
      // With null data the box keeps zero size and has no label line; otherwise the label words
      // are generated against pw and packed.
      CwData=data;
      BoxBottom=bounds.yMin;
      BoxLeft=bounds.xMin;
      BoxMaxWidth=bounds.width;
      if (data==null) {
         mBoxUsedWidth=0;
         mBoxUsedHeight=0;
         LabelLine=null;
      }else {
         GenerateDisplayableWords(pw);
         CompleteSetup(font);
      }
   }

   //---------------------------------
   // protected
   //---------------------------------
   protected void GenerateDisplayableWords(PhraseWord pw) {
      int numPhraseWords;
      LabelWords=AnalyzeHintText.AnalyzeInternetText(CwData.labelText,pw,out numPhraseWords);
   }

   /// <summary>
   /// Packs every label word into one line no wider than BoxMaxWidth in the bold serif font at the
   /// title scale; the used width becomes that line's width.
   /// </summary>
   protected void CompleteSetup(FontHeights font) {
      int numPhraseWords=0;
      foreach(DisplayableWord dw in LabelWords) {
         if (dw.isPhraseWord) ++numPhraseWords;
      }
      StringBuilder spaceBuilder=new StringBuilder();
      float scale=MagnetMaker.FridgeHint.TitleTextScale;
      string spacing=HintTextBox.GenerateSpacingForLength(0,font,scale,spaceBuilder);
      mBoxUsedWidth=0;
      Transform parent=transform;
      LabelLine=new HintTextUnit(MagnetMaker.SerifBoldBlack,scale,0,font);
      LabelLine.PackLine(LabelWords,BoxMaxWidth,parent,0,spacing,spaceBuilder,false);
      mBoxUsedWidth=LabelLine.Width;
      // descent is fraction of total height of font
      float descent=(1-font.Baseline)*font.FullHeight;
      // The placement height is raised above BoxBottom by the font's descent at this scale, e.g.
      // Baseline 0.8 and FullHeight 1 give a descent of 0.2, placed 0.1 up at scale 0.5. The alpha
      // then starts at 0 until a transit in is set.
      LabelLine.PlaceLineFromTop(LabelWords,scale,BoxLeft,BoxBottom+(descent*scale));
      //++++++++++++++++++++++++
      LabelLine.Alpha=0;
   }

   //-------------------

   public static CommonWordLabelBox CreateInstance(HintPresentationContainer parent,
      CommonWordData data,
      string boxName, Rect bounds, FontHeights font, PhraseWord pw) {
      GameObject go=new GameObject();
      go.name=boxName;
      Transform tx=go.transform;
      // The box is parented under the shared presentation parent, and the container passed in is
      // recorded as mParent only after setup.
      tx.parent=FridgeHintInput.PresentationParent;
      CommonWordLabelBox bx=go.AddComponent<CommonWordLabelBox>();
      bx.SetupBox(data,bounds,font,pw);
      bx.mParent=parent;
      return bx;
   }

}


/// <summary>
/// Presentation for WORD_COMMON_HINT results, reported as a gameplay presentation.
/// </summary>
public class CommonWordPresentation :RootHintPresentation {
   protected CommonWordLabelBox TitleBox;
   protected HintTextBox BodyBox;
   protected HintTextBox[] SupplementalLines;

   public override HintType HType {
      get { return HintType.WORD_COMMON_HINT; }
   }

   public override bool isGameplayPresentation {
      get { return true; }
   }

   protected override void Update() {
      base.Update();
   }

   //================================================+++++
   public static CommonWordPresentation CreateInstance(CommonWordHintResult result) {
      GameObject go=new GameObject();
      go.name=HintType.WORD_COMMON_HINT.ToString();
      CommonWordPresentation presentation=go.AddComponent<CommonWordPresentation>();
      go.transform.parent=FridgeHintInput.PresentationParent;
      Rect iconArea=FridgeHintInput.HintIconRect;
      Rect promptArea=FridgeHintInput.HintLowerRect;
      // The owner word of the result's parent cache is used when there is one, otherwise the
      // selected word, for both title and body analysis.
      PhraseWord ownerWord=result.ParentCache==null ? PhraseWord.SelectedWord : result.ParentCache.OwnerWord;
      result.Presentation=presentation;
      CommonWordData cwd=result.CwData;
      int numWords=0;
      DisplayableWord[]allWords=AnalyzeHintText.AnalyzeTextString(cwd.bodyText,ownerWord,out numWords);
      // Sections: Title, body, supplement
      presentation.TitleBox=CommonWordLabelBox.CreateInstance(presentation,cwd,
         "TitleBox",iconArea,PlayAreaConstants.GetFontHeights("SerifBold"),ownerWord);
      presentation.OwnerWord=ownerWord;
      float boundBottom=presentation.TitleBox.BoxBottom;
      float separation=PlayAreaConstants.ShToWorld(MagnetMaker.FridgeHint.InterRegionSpacingSh);
      float userIconTop=FridgeHintInput.instance.HintIcon.IconBottom-separation;
      // The body's top is the lower of the title bottom and the hint icon bottom, each less one
      // inter-region spacing; title bottom 5, icon bottom 4 and spacing 0.5 give 4.5 and 3.5, so
      // the top is 3.5.
      boundBottom=boundBottom-PlayAreaConstants.ShToWorld(MagnetMaker.FridgeHint.InterRegionSpacingSh);
      boundBottom=Mathf.Min(boundBottom,userIconTop);
      // The prompt rect keeps its bottom, left and width; only its height is cut to end at that
      // top.
      promptArea=new Rect(promptArea.xMin,promptArea.yMin,promptArea.width,boundBottom-promptArea.yMin);
      float spacingy=PlayAreaConstants.ShToWorld(MagnetMaker.FridgeHint.BodyTextSpacingSh);
      presentation.BodyBox=HintTextBox.CreateInstance(presentation,allWords,
         "BodyBox",promptArea,MagnetMaker.SerifBlack,
         PlayAreaConstants.GetFontHeights("SerifSpaced"),
         MagnetMaker.FridgeHint.BodyTextScale,MagnetMaker.FridgeHint.BodyTextScale,
         spacingy,FridgeHintInput.MaxHintBodyLines,true);
      presentation.mElements.Add(presentation.TitleBox);
      presentation.mElements.Add(presentation.BodyBox);
      // Supplemental lines start one separation below the body's bottom and are indented by the
      // first common-word offset.
      Rect bottomArea=promptArea;
      bottomArea.yMax=presentation.BodyBox.BoxBottom-separation;
      bottomArea.xMin+=PlayAreaConstants.ShToWorld(MagnetMaker.FridgeHint.CommonWordOffset1Sh);
      // Each case calls the overload for the data's type, which sizes SupplementalLines and fills
      // its slots.
      switch (cwd.CwType) {
      case CwHintType.BOOK:
         presentation.SetupSupportingBoxes(cwd as CwBookData,bottomArea);
         break;
      case CwHintType.SONG:
         presentation.SetupSupportingBoxes(cwd as CwSongData,bottomArea);
         break;
      case CwHintType.MOVIE:
         presentation.SetupSupportingBoxes(cwd as CwMovieData,bottomArea);
         break;
      case CwHintType.QUOTATION:
         presentation.SetupSupportingBoxes(cwd as CwQuotationData,bottomArea);
         break;
      case CwHintType.SAYING:
         presentation.SetupSupportingBoxes(cwd as CwSayingData,bottomArea);
         break;
      default:
         Asserts.Assert(false);
         break;
      }
      foreach(HintTextBox box in presentation.SupplementalLines) {
         presentation.mElements.Add(box);
      }
      // Supplemental boxes are added after the title and body, so AttemptPromptAdd runs with every
      // element already in place.
      presentation.AttemptPromptAdd(true);
      return presentation;
   }

   //-------------------------
   // sections
   //
   // -------------------- Title Box : Label - the real word 'revealed'
   // -------------------- Body Box : content of the prompt
   // -------------------- SupplementalLines : addendum, source, ect
   private void SetupSupportingBoxes(CwBookData data,Rect area) {
      FontHeights font=PlayAreaConstants.GetFontHeights("SerifItalic");
      float spacing=PlayAreaConstants.ShToWorld(MagnetMaker.FridgeHint.CommonWordSupplementSpacingSh);
      SupplementalLines=new HintTextBox[1];
      string str=string.Format("Written by {0}",data.Author);
      DisplayableWord[]words=AnalyzeHintText.GeneratePresentationWords(str);
      AddSupportingBox(0,words,ref area,font,spacing,0);
   }

   /// <summary>
   /// Two lines: the artist, then studio and year.
   /// </summary>
   private void SetupSupportingBoxes(CwSongData data,Rect area) {
      FontHeights font=PlayAreaConstants.GetFontHeights("SerifItalic");
      float spacing=PlayAreaConstants.ShToWorld(MagnetMaker.FridgeHint.CommonWordSupplementSpacingSh);
      SupplementalLines=new HintTextBox[2];
      DisplayableWord[]words=
         AnalyzeHintText.GeneratePresentationWords(data.Artist);
      AddSupportingBox(0,words,ref area,font,spacing,0);
      string str=string.Format("{0}, {1}",data.Studio,data.Year);
      DisplayableWord[]words1=
         AnalyzeHintText.GeneratePresentationWords(str);
      AddSupportingBox(1,words1,ref area,font,spacing,0);
   }

   /// <summary>
   /// Three slots are always filled: the director, 'Starring', and an actor line indented by the
   /// second offset. appendSpace makes the gap below the director equal the large spacing in total,
   /// e.g. 0.3 rather than 0.1. Without Actor1 an empty box fills the third slot, and Actor2 is
   /// read only when Actor1 is present.
   /// </summary>
   private void SetupSupportingBoxes(CwMovieData data,Rect area) {
      FontHeights font=PlayAreaConstants.GetFontHeights("SerifItalic");
      float spacing=PlayAreaConstants.ShToWorld(MagnetMaker.FridgeHint.CommonWordSupplementSpacingSh);
      float dspacing=PlayAreaConstants.ShToWorld(MagnetMaker.FridgeHint.CommonWordLargeSpacingSh);
      float appendSpace=dspacing-spacing;
      SupplementalLines=new HintTextBox[3];
      string str=string.Format("Directed by {0}",data.Director);
      DisplayableWord[]words=
         AnalyzeHintText.GeneratePresentationWords(str);
      AddSupportingBox(0,words,ref area,font,spacing,appendSpace);
      DisplayableWord[]words1=
         AnalyzeHintText.GeneratePresentationWords("Starring");
      AddSupportingBox(1,words1,ref area,font,spacing,0);
      if (string.IsNullOrEmpty(data.Actor1)==false) {
         area.xMin+=PlayAreaConstants.ShToWorld(MagnetMaker.FridgeHint.CommonWordOffset2Sh);
         if (string.IsNullOrEmpty(data.Actor2)==false) {
            DisplayableWord[]words2=
            AnalyzeHintText.GeneratePresentationWords(
               string.Format("{0} as {1} and {2} as {3}",
               data.Actor1,data.Role1,data.Actor2,data.Role2));
            AddSupportingBox(2,words2,ref area,font,spacing,0);
         } else {
            DisplayableWord[]words2=
               AnalyzeHintText.GeneratePresentationWords(
                  string.Format("{0} as {1}",data.Actor1,data.Role1));
            AddSupportingBox(2,words2,ref area,font,spacing,0);
         }
      } else {
         AddSupportingBox(2,new DisplayableWord[0],ref area,font,spacing,0);
      }
   }

   /// <summary>
   /// Two lines: the author, then the source.
   /// </summary>
   private void SetupSupportingBoxes(CwQuotationData data,Rect area) {
      FontHeights font=PlayAreaConstants.GetFontHeights("SerifItalic");
      float spacing=PlayAreaConstants.ShToWorld(MagnetMaker.FridgeHint.CommonWordSupplementSpacingSh);
      SupplementalLines=new HintTextBox[2];
      // lines = <author,source>
      DisplayableWord[]words=
         AnalyzeHintText.GeneratePresentationWords(data.Author);
      AddSupportingBox(0,words,ref area,font,spacing,0);
      DisplayableWord[]words1=
         AnalyzeHintText.GeneratePresentationWords(data.Source);
      AddSupportingBox(1,words1,ref area,font,spacing,0);
   }

   /// <summary>
   /// Sayings get an empty array, so the caller's loop over SupplementalLines adds nothing.
   /// </summary>
   private void SetupSupportingBoxes(CwSayingData data,Rect area) {
      SupplementalLines=new HintTextBox[0];
   }

   // creates a HintTextBox, adds it the SupplementalLines, and updates the indicated rect.
   // the content of the box is defined by the parameter 'words'
   // the placement of the box is defined by the Rect 'area'
   private HintTextBox AddSupportingBox(int index,DisplayableWord[]words,ref Rect area,
      FontHeights f,float spacing,float appendSpacing) {
      HintTextBox box=HintTextBox.CreateInstance(this,words,
         "SupplementalBox",area,MagnetMaker.SerifItalicBlack,
         f,MagnetMaker.FridgeHint.SmallTextScale,
         MagnetMaker.FridgeHint.SmallTextScale,
         spacing,FridgeHintInput.MaxHintBodyLines,true);
      SupplementalLines[index]=box;
      // Because area is passed by ref, this moves the caller's top edge down; a box ending at 2
      // with spacing 0.1 and no append gives the next box a top of 1.9.
      area.yMax=box.BoxBottom-spacing-appendSpacing;
      return box;
   }
}
