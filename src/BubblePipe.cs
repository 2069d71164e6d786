/*
 * Drives an animated pipe prompt that grows into view, emits bubble particles in a repeating
 * cooldown-then-puff cycle and types an optional hint line, then shrinks away and deactivates
 * itself when hidden. Show and Hide act only from the matching side of the MenuComponent.ViewState
 * machine. Enabling the object resets the pipe to zero scale and starts UpdatePipe, which switches
 * the state to VIEWING and runs until the state changes. DoHide sets DEPARTING, which ends
 * UpdatePipe's loops, shrinks the pipe and finally deactivates the object, after which OnDisable
 * settles the state to NOT_VIEWING. CreateIcon builds a configured instance from the hint prefab
 * and registers it for tap input.
 */
using UnityEngine;

public class BubblePipe :TransitionInterfaceElement {
   public Transform MagnetBase;
   public Transform Pipe;
   public Transform BubbleTx;
   public ParticleSystem Bubbles;

   public float SubPuffScale=1;
   public bool ShowBackground=false;
   public float PuffInterval=0;
   public float NormalScale;
   public float PuffScale;
   public float CooldownInterval;
   public int SubPuffs;
   public float BubbleScale;
   public float ShowDelay=0;
   public float ShowTime;
   public float HideTime;
   public float ParticleSystemSpeed=3.25f;
   public float HideParticleSpeed=8;
   public float ParticleEmissionRate=8;
   public HintTextUnit Text=null;

   /// <summary>
   /// Shared by all instances; CreateIcon fills it from a created icon's magnet size only while it
   /// is still zero.
   /// </summary>
   private static Vector3 sIconSize=new Vector3();
   public static Vector3 IconSize { get { return sIconSize; } }

   /// <summary>
   /// No transition sounds: both sound names are empty and both lead times are zero.
   /// </summary>
   public override string InSoundName {
      get {
         return string.Empty;
      }
   }

   public override string OutSoundName {
      get {
         return string.Empty;
      }
   }

   public override float InSoundLeadTime {
      get {
         return 0;
      }
   }

   public override float OutSoundLeadTime {
      get {
         return 0;
      }
   }

   private GameObject mGo;

   protected override void Awake() {
      base.Awake();
      mGo=gameObject;
   }

   protected override void Start() {
      base.Start();
   }

   protected MenuComponent.ViewState mViewState;

   /// <summary>
   /// Runs on every activation, including activation from Show or DoShow. BubbleScale is recovered
   /// by dividing out SubPuffScale, e.g. a bubble scale of 0.5 with SubPuffScale 2 gives 0.25.
   /// UpdatePipe is started by name so that StopCoroutine("UpdatePipe") can stop it, and Unity runs
   /// it up to its first yield here, so the state is already VIEWING when OnEnable returns.
   /// </summary>
   private void OnEnable() {
      Pipe.localScale=Vector3.zero;
      BubbleScale=BubbleTx.localScale.x/SubPuffScale;
      mViewState=MenuComponent.ViewState.ARRIVING;
      renderer.enabled=ShowBackground;
      if (Text!=null) {
         Text.Text.gameObject.SetActive(true);
      }
      Bubbles.Clear();
      StartCoroutine("UpdatePipe");
   }

   private void OnDisable() {
      StopCoroutine("UpdatePipe");
      mViewState=MenuComponent.ViewState.NOT_VIEWING;
      if (Text!=null && Text.Text!=null) {
         Text.Text.gameObject.SetActive(false);
      }
   }

   public void SetInterfacePos(Vector3 p) {
      mInterfacePos=p;
   }

   public MenuComponent.ViewState ViewState {
      get { return mViewState; }
      set { mViewState=value; }
   }

   public bool IsShowing {
      get { return mGo.activeInHierarchy; }
   }

   /// <summary>
   /// Acts only when hidden or departing, so a repeated Show while arriving or viewing does
   /// nothing. Showing during a hide sets ARRIVING, which ends DoHide's loop before it can
   /// deactivate the object.
   /// </summary>
   public void Show() {
      if (HiddenOrDepart) {
         if (mGo.activeInHierarchy) {
            StartCoroutine(DoShow());
         } else {
            // An inactive object cannot run the show coroutine, so it is activated directly.
            mViewState=MenuComponent.ViewState.ARRIVING;
            GameObjectUtils.SetActiveRecursively(mGo,true);
         }
      }
   }

   public bool ShowOrArrive {
      get { return mViewState==MenuComponent.ViewState.VIEWING || mViewState==MenuComponent.ViewState.ARRIVING; }
   }

   /// <summary>
   /// Acts only while arriving or viewing; an inactive object has nothing to animate, so it is just
   /// marked NOT_VIEWING.
   /// </summary>
   public void Hide() {
      if (ShowOrArrive) {
         if (base.gameObject.activeInHierarchy) {
            StartCoroutine(DoHide());
         } else {
            mViewState=MenuComponent.ViewState.NOT_VIEWING;
         }
      }
   }

   public bool HiddenOrDepart {
      get {
         return mViewState==MenuComponent.ViewState.NOT_VIEWING || mViewState==MenuComponent.ViewState.DEPARTING;
      }
   }

   /// <summary>
   /// The state is checked again after ShowDelay so that a Hide issued during the delay cancels the
   /// show. If the object is still active, as after an interrupted hide, UpdatePipe is stopped and
   /// OnEnable is rerun by hand, restarting the pipe from zero scale and calling BeginTyping again.
   /// </summary>
   protected System.Collections.IEnumerator DoShow() {
      mViewState=MenuComponent.ViewState.ARRIVING;
      yield return new WaitForSeconds(ShowDelay);
      if (IsShowing==false && mViewState==MenuComponent.ViewState.ARRIVING) {
         GameObjectUtils.SetActiveRecursively(mGo,true);
      } else if (mViewState==MenuComponent.ViewState.ARRIVING) {
         StopCoroutine("UpdatePipe");
         OnEnable();
      }
   }

   protected System.Collections.IEnumerator DoHide() {
      mViewState=MenuComponent.ViewState.DEPARTING;
      float t=0;
      float startScale=Pipe.localScale.x;
      bool updateTyping=Text!=null;
      if (updateTyping) {
         Text.BeginDeleting(MagnetMaker.FridgeHint.PromptLeadCharsPerSec);
      }
      StopAddingBubbles();
      // s falls from 1 to 0 over HideTime, so the pipe shrinks from whatever scale it had when the
      // hide began while playback speed moves from ParticleSystemSpeed toward HideParticleSpeed;
      // halfway through, both sit at their midpoints.
      while (mViewState==MenuComponent.ViewState.DEPARTING && t<HideTime) {
         t+=Time.deltaTime;
         float s=1-((Mathf.Min(t/HideTime,1)));
         Bubbles.playbackSpeed=Mathf.Lerp(HideParticleSpeed,ParticleSystemSpeed,s);
         float scale=s*startScale;
         Pipe.localScale=new Vector3(scale,scale,scale);
         if (updateTyping) {
            Text.UpdateDeleting(Time.deltaTime);
         }
         yield return new WaitForEndOfFrame();
      }
      // Deactivates only if no Show interrupted the hide; with HideTime zero the loop is skipped
      // and deactivation is immediate.
      if (mViewState==MenuComponent.ViewState.DEPARTING) {
         mGo.SetActive(false);
      }
   }

   /// <summary>
   /// Refuses once a hide has begun, so a puff that follows an exited cooldown loop cannot resume
   /// emission after DoHide stopped it.
   /// </summary>
   private void StartAddingBubbles() {
      if (mViewState!=MenuComponent.ViewState.DEPARTING && mViewState!=MenuComponent.ViewState.NOT_VIEWING) {
         Bubbles.emissionRate=ParticleEmissionRate;
      }
   }

   private void StopAddingBubbles() {
      Bubbles.emissionRate=0;
   }

   private System.Collections.IEnumerator UpdatePipe() {
      float t=0;
      mViewState=MenuComponent.ViewState.VIEWING;
      Bubbles.Play();
      Bubbles.playbackSpeed=ParticleSystemSpeed;
      Bubbles.emissionRate=0;
      bool updateTyping=Text!=null;
      if (updateTyping) {
         Text.BeginTyping(MagnetMaker.FridgeHint.PromptLeadCharsPerSec);
      }
      // +++++++++++++++++++++++++ show pipe
      while (t<ShowTime && mViewState==MenuComponent.ViewState.VIEWING) {
         t+=Time.deltaTime;
         // Pipe scale and emission ramp linearly from zero, e.g. at a quarter of ShowTime the pipe
         // is at a quarter of NormalScale.
         float s=Mathf.Min(t/ShowTime,1);
         float scale=s*NormalScale;
         Pipe.localScale=new Vector3(scale,scale,scale);
         Bubbles.emissionRate=ParticleEmissionRate*s;
         if (updateTyping) {
            Text.UpdateTyping(Time.deltaTime);
         }
         yield return new WaitForEndOfFrame();
      }
      // Typing continues only while the text unit still reports typing; once it stops,
      // updateTyping stays false.
      if (Text!=null) {
         updateTyping&=Text.isTyping;
      }
      // +++++++++++++++++++++++++ bubbles
      while (mViewState==MenuComponent.ViewState.VIEWING) {
         // Each pass runs a cooldown and then a puff. The enclosing loop yields only inside these
         // inner loops, so it relies on CooldownInterval or PuffInterval being positive.
         Pipe.localScale=new Vector3(NormalScale,NormalScale,NormalScale);
         t=0;
         while (t<CooldownInterval && mViewState==MenuComponent.ViewState.VIEWING) {
            yield return new WaitForEndOfFrame();
            t+=Time.deltaTime;
            // s reaches 1 at 95% of the cooldown, so (1-s)*s peaks at 0.25 when s is 0.5 and is
            // zero for the last 5%; with CooldownInterval 2 it is zero from t = 1.9.
            float s=Mathf.Min(t/(CooldownInterval*0.95f),1);
            Bubbles.emissionRate=(1-s)*s;
            if (updateTyping) {
               Text.UpdateTyping(Time.deltaTime);
               updateTyping&=Text.isTyping;
            }
         }
         t=0;
         StartAddingBubbles();
         while (t<PuffInterval && mViewState==MenuComponent.ViewState.VIEWING) {
            yield return new WaitForEndOfFrame();
            t+=Time.deltaTime;
            if (updateTyping) {
               Text.UpdateTyping(Time.deltaTime);
               updateTyping&=Text.isTyping;
            }
         }
      }
   }

   /// <summary>
   /// Splits each cooldown into SubPuffs pulses that scale BubbleTx, relative to BubbleScale, from
   /// 1 to SubPuffScale over the first half of a pulse and back over the second. With SubPuffs 2
   /// and CooldownInterval 1, t = 0.125 gives s = 0.25 and s1 = 0.5, halfway toward SubPuffScale.
   /// </summary>
   private System.Collections.IEnumerator DoSmokeUpdate() {
      float t=0;
      while (mViewState==MenuComponent.ViewState.ARRIVING || mViewState==MenuComponent.ViewState.VIEWING) {
         t=0;
         while (t<CooldownInterval) {
            yield return new WaitForEndOfFrame();
            t+=Time.deltaTime;
            float s=Mathf.Min(t/CooldownInterval,1);
            s*=SubPuffs;
            float s1=s-Mathf.Floor(s);
            s1*=2;
            if (s1<1) {
               float scale=Mathf.Lerp(1,SubPuffScale,s1);
               BubbleTx.localScale=new Vector3(
                  BubbleScale*scale,BubbleScale*scale,BubbleScale*scale);
            } else {
               float scale=Mathf.Lerp(SubPuffScale,1,s1-1);
               BubbleTx.localScale=new Vector3(
                  BubbleScale*scale,BubbleScale*scale,BubbleScale*scale);
            }
         }
      }
   }

   /// <summary>
   /// Holds are always accepted, while taps are never consumed or reported.
   /// </summary>
   public override bool BeginHold(FingerHoldNotifier notifier) {
      return true;
   }

   public override void EndHold(FingerHoldNotifier notifier, bool fingerDown) {
   }

   public override bool Tap(FingerHoldNotifier notifier) {
      return false;
   }

   public override bool IsTapped() {
      return false;
   }

   public override Collider _Collider {
      get { return Go.collider; }
   }

   /// <summary>
   /// Registers the sink with the fridge geometry, half the magnet size and the shared fridge sink
   /// parameters; a missing sink trips an assertion.
   /// </summary>
   protected override void SetupSink() {
      if (mSink!=null) {
         mSink.Setup(PlayAreaConstants.instance.FridgeGeometry,this,
            Magnet.magnetSize*0.5f,FridgeFreezerInput.instance.FridgeSinkParams,0,this);
      } else {
         Asserts.Assert(false);
      }
   }

   /// <summary>
   /// Position is applied only when icon layout data exists. The sink is set up before
   /// mSetupComplete is raised, then the icon is registered for tap gestures.
   /// </summary>
   public static BubblePipe CreateIcon() {
      Transform tx=Instantiate(MagnetMaker.FridgeHint.InstructionPromptPrefab) as Transform;
      GameObject go=tx.gameObject;
      BubblePipe bp=go.GetComponent<BubblePipe>();
      if (FridgeHintInput.Icons!=null) {
         tx.localPosition=FridgeHintInput.Icons.InstructionPromptPosition;
         bp.mInterfacePos=FridgeHintInput.Icons.InstructionPromptPosition;
      }
      if (IconSize.sqrMagnitude==0) {
         sIconSize=bp.Magnet.magnetSize;
      }
      bp.SetupSink();
      bp.mSetupComplete=true;
      FridgeFreezerInput.MakeInteractive(bp,FridgeFreezerInput.INTERACTIVE_LAYER.TAP_GESTURE);
      return bp;
   }
}
