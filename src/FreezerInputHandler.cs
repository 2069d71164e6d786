using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

public class FreezerInputHandler : SwipeableInputHandler
{
  public static FreezerInputHandler instance;

  public FreezerScrollableList ActiveList;                  // The object that is currently presented for interaction to the user.
  public Transform            FreezerListTx;                // The transform of the freezer list object.
  protected Rigidbody          FreezerRb;          // Rigidbody component of the currently active freezer item.
  public Transform            SpringBody;         // Rigidbody (isKinematic) that interfaces with the spring joint and list rigidbody.
  public SpringJoint            Spring;               // Spring joint that connects the spring rigidbody and the freezer item rigidbody.
  public Rigidbody          SwipeTarget;        // Rigidbody that gets the velocity added when a swipe action is recognized.
  protected float mSwipeElapsed = 0f;
  protected Vector3 mDragWorldPos = Vector3.zero;
  protected Vector3 mSpringDragStart = Vector3.zero;
  protected bool mIsFingerDown = false;
  protected bool mIsDragging = false;
  protected float mDragDx = 0f;
  protected float mFingerDownTime = 0f;
  protected bool mDragReceived = false;

  public float MinSwipeDrag = 10f;
  public float MaxSwipeDrag = 8f;
  public float SwipeDragTime = 1.25f;

  public float FingerPickMaxVelocitySh = 33f;
  public float XDeadZonePixels = 20f;
  public float YDeadZonePixels = 30f;
  public float FingerDownXDragTime = 0.333f;

  public bool RecoveryEnabled = true;           // Control whether or not we try to recover from bad swipes (e.g. spring out of bounds).
  public Rigidbody          RecoverTarget;            // The target we snap to when recover mode is on.
  public SpringJoint            RecoverSpring;          // Spring that connects swipe target to the recover target.
  protected bool mRecoverActive = false;        // Are we in recovery mode?  Redundant to the state of RecoverTarget.isKinematic.
  public float RecoveryMinActiveTime = 1.5f;    // Min amount of time we stay in recover mode (tried to keep the object from running back and forth).
  public float RecoveryDeactivateVelocity = 0.05f;      // Turn off recover mode if list object's speed comes down under this threshold.
  public float InitialSwipeFreezerVelCoeff = 0.5f;      // Portion of swipe velocity that will be given to the notebook itself when releasing the swipe.

  private float mRecoveryElapsed = 0f;

  public static FreezerScrollableList curList {
    get {
      return instance.ActiveList;
    }
  }

  protected bool DragAllowHold {
    get {
      return (mDragDx < XDeadZonePixels);
    }
  }

  protected bool RecoverActive {
    get {
      return mRecoverActive;
    }
    set {
      // The guard makes repeated sets to the same value do nothing. Begin/EndRecovery therefore
      // run only on a real change, and the elapsed timer is not reset every physics step.
      if (mRecoverActive != value) {
        mRecoverActive = value;
        if (value) {
          RecoverTarget.isKinematic = false;
          RecoverTarget.gameObject.SetActive(value);
          RecoverSpring.gameObject.SetActive(value);
        } else {
          RecoverTarget.isKinematic = true;
        }
        if (value) {
          BeginRecovery();
        } else {
          EndRecovery();
        }
      }
    }
  }

  protected void BeginRecovery() {
    mRecoveryElapsed = 0f;
    // Adopt the swipe target's state before freezing it. After this the recover body drives the
    // list, and RecoverApplyTo copies its position back each physics step.
    RecoverAdoptFrom();
    SwipeTarget.velocity = Vector3.zero;
    SwipeTarget.isKinematic = true;
  }

  protected void EndRecovery() {
    SwipeTarget.isKinematic = false;
  }

  protected void RecoverAdoptFrom() {
    RecoverTarget.position = SwipeTarget.position;
    // The recover body takes the swipe target's place and keeps 1/20 of its velocity. A swipe at 4
    // units/s carries on at 0.2 units/s, so the pull back starts smoothly instead of from rest.
    RecoverTarget.velocity = SwipeTarget.velocity * 0.05f;    // Keep some of the velocity, but fixed at 1/20.

    // Figure out which side of the list we want to adopt.
    float z = SwipeTarget.position.z;
    // The recovery anchor goes to whichever range end the list overshot. A z below RangeMin snaps
    // to RangeMin, and anything else snaps to RangeMax.
    if (z < ActiveList.RangeMin) {
      RecoverSpring.rigidbody.position = new Vector3(0f, 0f, ActiveList.RangeMin);
    } else {
      RecoverSpring.rigidbody.position = new Vector3(0f, 0f, ActiveList.RangeMax);
    }
  }

  protected void RecoverApplyTo() {
    SwipeTarget.position = RecoverTarget.position;
  }

  // When the active list changes, closest item should be reset.
  private void ResetClosestItem() {
    ClosestItem = null;
    ClosestItemIndex = -1;
  }

  // Initiates ticks.  Don't know how much sound is left playing, so
  // we just have a busy counter that is set so long.
  protected float mSoundBusy = 0f;
  public float soundBusy {
    get {
      return mSoundBusy;
    }
  }

  public bool isSoundBusy {
    get {
      return (mSoundBusy > 0f);
    }
  }

  public static void MarkSoundBusy(float t) {
    instance.mSoundBusy = Mathf.Max(instance.mSoundBusy, t);
  }

  public float FingerSpringStrength;                          // How rigid the spring is while the finger is down.
  protected FreezerScrollItem ClosestItem;                    // The closest item to the scroll target, based on the spring strength.  Sound may be played.
  protected int ClosestItemIndex;                             // The closest item to the scroll target, based on the spring strength.  Sound may be played.

  protected float mSpringElapsed = 0f;

  public bool InterpolateSpringStrength = true;
  public float SpringTime = 1f;
  public float MaxSpringStrength = 35f;

  protected bool mHeldNotified = false;
  protected bool mHeldDuringGesture = false;
  protected bool mSwipeReceived = false;

  public bool RequireActiveListForTap = true;               // If true, a list must be active in order to process a tap.

  #region Player Interaction

  protected bool mScrollingEnabled = true;
  protected EndLight EndLeft;
  protected EndLight EndRight;

  public bool scrollingEnabled {
    get {
      return mScrollingEnabled;
    }
    set {
      if (mScrollingEnabled && !value) {
        ResetInput();
      }
      mScrollingEnabled = value;
    }
  }

  public static void ShowLeftEndLight() {
    if (instance.EndLeft != null) {
      instance.EndLeft.Show(EndLight.Place.OUTSIDE_LEFT);
    }
  }

  public static void ShowRightEndLight() {
    if (instance.EndRight != null) {
      instance.EndRight.Show(EndLight.Place.INSIDE_LEFT);
    }
  }

  #endregion

  #region Operation Queue

  private InputHandlerOperationQueue<FreezerListOperation> mOpQueue = new InputHandlerOperationQueue<FreezerListOperation>();

  public static FreezerOrder CurOrder {
    get {
      return instance.mCurOrder;
    }
    set {
      instance.mOpQueue.Enqueue(new ChangeOrderObj(value));
    }
  }

  public static string CurOrderName {
    get {
      return (instance.mCurOrder == null) ? "NoOrder" : instance.mCurOrder.name;
    }
    set {
      instance.mOpQueue.Enqueue(new ChangeOrderName(value));
    }
  }

  public static void OrderTo(string listName) {
    instance.mOpQueue.Enqueue(new OrderToListOperation(listName));
  }

  public static void OrderTo(string listName, SinkDir dir) {
    instance.mOpQueue.Enqueue(new OrderToListOperation(listName, dir));
  }

  public static void OrderLeft() {
    instance.mOpQueue.Enqueue(new OrderLeftOperation());
  }

  public static void OrderRight() {
    instance.mOpQueue.Enqueue(new OrderRightOperation());
  }

  public static void OrderClear() {
    instance.mOpQueue.Enqueue(new OrderClearOperation());
  }

  public static void OrderBounce(SinkDir dir) {
    instance.mOpQueue.Enqueue(new OrderBounceOperation(dir));
  }

  public static void QueueSpecialOperation(FreezerListOperation op) {
    if (op != null) {
      instance.mOpQueue.Enqueue(op);
    }
  }

  public void ClearOperationQueue() {
    mOpQueue.ClearQueue();
  }
  public bool IsOperationQueueEmpty() {
    return mOpQueue.IsEmpty;
  }

  #endregion

  // Are we doing anything that will prohibit a new order to be enabled?
  public static bool isBusy {
    get {
      if (instance.mCurOrder == null) {
        return false;
      }
      return instance.mCurOrder.isBusy;
    }
  }

  public static void PrvSetOrder(FreezerOrder order) {
    instance.EnableOrder(order);
  }

  public static void PrvSetOrder(string orderName) {
    instance.EnableOrder(orderName);
  }

  public FreezerOrder[] AllOrders() {
    return mAllOrders;
  }

  public FreezerOrder GetOrder(string orderName) {
    foreach (FreezerOrder e in mAllOrders) {
      if (string.Compare(e.name, orderName, true) == 0) {
        return e;
      }
    }
    return null;
  }

  public bool HasOrder(string orderName) {
    foreach (FreezerOrder e in mAllOrders) {
      if (string.Compare(e.name, orderName, true) == 0) {
        return true;
      }
    }
    return false;
  }

  public void EnableOrder(string orderName) {
    EnableOrder(GetOrder(orderName));
  }

  protected bool mWordSolvedSinceLastOperation = false;

  public void EnableOrder(FreezerOrder order) {
    mWordSolvedSinceLastOperation = false;
    
    if (order == CurOrder) {
      return;
    }

    FreezerOrder old = CurOrder;

    DisableCurOrder();

    if (order == null) {
      Debug.LogWarning("EnableOrder called with null order.  Current order will be disabled, but no new order enabled.  Prefer DisableCurOrder for this purpose.");
    }
    mCurOrder = order;

    if (mCurOrder != null) {
      mCurOrder.OnOrderEnable(old);
    }
  }

  public void DisableCurOrder() {
    if (mCurOrder != null) {
      mCurOrder.OnOrderDisable();
      mCurOrder = null;
    }
  }

  protected void BuildOrders() {
    mAllOrders = GetComponentsInChildren<FreezerOrder>();
  }

  public string StringOrderHierarchy() {
    if (mAllOrders == null) {
      return string.Empty;
    }

    StringBuilder bldr = new StringBuilder(mAllOrders.Length * 16);

    bldr.Append(name);
    bldr.Append("\n");
    foreach (FreezerOrder order in mAllOrders) {
      bldr.Append(order.StringHierarchy());
    }
    return bldr.ToString();
  }

  #region ActiveList / Item Activation

  public static bool IsActive(FreezerScrollableList list) {
    return (list == instance.ActiveList);
  }

  // Activation Functions
  protected static void DeactivateList() {
    instance.ShutdownList();
  }

  public static void DeactivateList(FreezerScrollableList list) {
    if (instance.ActiveList != null) {
      if (instance.ActiveList != list) {
        Debug.LogWarning("Cannot deactivate a list that is not the active list (" + list.name + ")");
        return;
      }
      DeactivateList();
    }
  }

  public static void ActivateList(FreezerScrollableList list, bool enableScrolling) {
    instance.ResetActiveList(list, enableScrolling);
  }

  public void ShutdownList() {
    if (ActiveList) {
      CaptureSpringRestoration(ActiveList);
      DisconnectFreezerSpring();
      scrollingEnabled = false;
      ActiveList.OnListDeactivated();
      ActiveList = null;
      ResetClosestItem();
    }
  }

  public void StartupList() {
    if (ActiveList) {
      ResetActiveList(ActiveList, true);
    }
  }
  #endregion

  protected FreezerOrder[] mAllOrders = null;
  protected FreezerOrder mCurOrder = null;

  protected string mCategoryListToRestore = null;
  protected bool[] mCatAvailabilityBackup = null;

  protected override void Awake() {
    if (instance == null) {
      instance = this;
    } else {
      Destroy(gameObject);
      return;
    }
    // Only the first instance survives. Later copies destroy their own GameObject before building
    // orders.
    DontDestroyOnLoad(this);

    BuildOrders();

    base.Awake();
  }

  // Use this for initialization
  protected void Start() {
    AdoptListParameters();
    if (SwipeTarget != null) {
      SwipeTarget.drag = MinSwipeDrag;
    }
    DragDeltas = new List<DragSample>();

    FridgeFreezerInput.MakeInteractive(this, FridgeFreezerInput.INTERACTIVE_LAYER.ALL_GESTURES);

    Messenger.Register(typeof(MessagePhraseWordSelected), gameObject);
    Messenger.Register(typeof(MessageEndCurrentGame), gameObject);
    Messenger.Register(typeof(MessageWordSolved), gameObject);
  }

  private IEnumerator CreateEdgeLights() {
    yield return new WaitForEndOfFrame();
    EndLeft = EndLight.CreateInstance(transform);
    EndRight = EndLight.CreateInstance(transform);
  }

  // Update is called once per frame
  protected void Update()
  {
    #region Operation Queue Handling

    // At most one queued operation is applied per frame, and only while the current order is not
    // busy, so switches never overlap. A switch queued during a busy transition waits; it is not
    // dropped.
    if (!mOpQueue.IsEmpty && !isBusy) {
      FreezerListOperation op = mOpQueue.Dequeue();
      op.Apply();
    }

    #endregion

    if (scrollingEnabled && (ActiveList != null)) {
      ActiveList.FirstScrollApplied = true;
    }

    #region Taps / Swipes

    if (IsDragBegun) {
      mFingerDownTime += Time.deltaTime;
    }

    // A frame with no drag move records a zero sample, so a finger that pauses before lifting does
    // not produce a flick from older motion.
    if (!mDragReceived && IsDragBegun) {
      // If we're dragging, we want to push a sample into the drag deltas to say we've reached
      // a period that we did not move the finger.
      QueueSample(Vector2.zero);
    }

    mDragReceived = false;
    // The tap is deferred to Update and skipped if a swipe came in the same gesture, so a flick
    // never also counts as a tap.
    if (mToTap != null) {
      if (!mSwipeReceived) {
        if (ActiveList || !RequireActiveListForTap) {
          mToTap.Tap(ActiveList);
        }
      }
      mToTap = null;
    }
    mSwipeReceived = false;

    if ((SwipeTarget != null) && (FreezerRb != null)) {
      // While the list moves, swipe drag eases from MinSwipeDrag toward MaxSwipeDrag along a
      // squared curve over SwipeDragTime. At half of SwipeDragTime, t is 0.25.
      bool accel = (FreezerRb.velocity.sqrMagnitude > 0.05f);
      if (accel) {
        mSwipeElapsed += Time.deltaTime;
        float t = Mathf.Min(mSwipeElapsed / SwipeDragTime, 1f);
        t *= t;
        SwipeTarget.drag = Mathf.Lerp(MinSwipeDrag, MaxSwipeDrag, t);
      } else {
        mSwipeElapsed = 0f;
      }
    }
    #endregion

    #region Finger Hold Event

    if (mFingerDownPicked != null && !mIsDragging && DragAllowHold) {
      UpdateHoldCheck();
      if (FreezerRb != null) {
        // If the list is still coasting under the finger, the item under the finger can change.
        // Re-pick it and restart the hold timer so a hold lands on what the finger is actually
        // over.
        if (FreezerRb.velocity.sqrMagnitude > 0f) {
          // We've picked an input item while the freezer is moving!!
          GestureReceiver cur = PickClickableObject(mDragCurPos);
          if (cur != mFingerDownPicked) {
            mFingerDownPicked = cur;
            mHeldElapsed = 0f;
          }
        }
      }
    }
    #endregion

    UpdateSound();
  }

  protected virtual void FixedUpdate() {
    if (ActiveList == null)
      return;

    // Need a way to distinguish interpolating the spring from interpolating when the finger is down.
    if (InterpolateSpringStrength && mSpringElapsed < SpringTime) {
      mSpringElapsed = Mathf.Clamp(mSpringElapsed + Time.fixedDeltaTime, 0f, SpringTime);
      float springT = mSpringElapsed / SpringTime;
      Spring.spring = Mathf.Lerp(MaxSpringStrength * 0.1f, MaxSpringStrength, springT);
    } else if (mIsFingerDown) {
      Spring.spring = FingerSpringStrength;
    } else {
      Spring.spring = MaxSpringStrength;
    }

    if (RecoveryEnabled) {
      CheckRecoveryStatus();
      if (RecoverActive) {
        RecoverApplyTo();
      }
    }

    // Clamping runs last, after any recovery copy, so the spring body never ends a physics step
    // outside the allowed range.
    ClampSpringPosition();
  }

  protected void UpdateSound() {
    mSoundBusy = Mathf.Max(mSoundBusy - Time.deltaTime, 0f);
    FreezerScrollItem old = ClosestItem;

    // Ticks play only when no sound is marked busy, and only when the closest item changes to one
    // that allows a tick.
    if (!isSoundBusy) {
      GrabClosestItem();
      // ClosestItem is assumed non-null once GrabClosestItem has run on a non-empty list.
      if (old != ClosestItem && ClosestItem.PlayTickSound) {
        AudioMixer.Play("Flick");
      }
    }
  }
  
  /// <summary>
  /// Only the sign of z picks which end is tested. coeff is the overshoot as a fraction of that
  /// end. With RangeMax 10 and coeff 0.035, z must pass 10.35 to count. RangeMax must be non-zero,
  /// or the division is by zero.
  /// </summary>
  protected bool PositionOutOfListBounds(float z, float coeff) {
    if (z < 0f) {
      float delta = (ActiveList.RangeMin - z) / Mathf.Abs(ActiveList.RangeMin);
      return delta > coeff;
    } else {
      float delta = (z - ActiveList.RangeMax) / ActiveList.RangeMax;
      return delta > coeff;
    }
  }

  #region Recovery
  protected void CheckRecoveryStatus() {
    if (!RecoverActive && !mIsFingerDown) {
      float swipeZ = SwipeTarget.position.z;
      // Entry needs a 3.5% overshoot but exit needs under 2.5%. The gap keeps the list from
      // flickering in and out of recovery near an edge.
      if (PositionOutOfListBounds(swipeZ, 0.035f)) {
        // Turn on recovery mode.
        RecoverActive = true;
      }
    } else if (RecoverActive) {
      mRecoveryElapsed += Time.fixedDeltaTime;
      // Recovery is left only after the minimum time, once the recover body has nearly stopped and
      // the list is back within bounds.
      if (mRecoveryElapsed > RecoveryMinActiveTime) {
        if (RecoverTarget.velocity.magnitude <= RecoveryDeactivateVelocity) {
          float swipeZ = SwipeTarget.position.z;
          if (!PositionOutOfListBounds(swipeZ, 0.025f)) {
            RecoverActive = false;
          }
        }
      }
    }
  }
  #endregion

  public void ResetActiveList(FreezerScrollableList obj, bool enableScrolling) {
    if (obj == ActiveList) {
      scrollingEnabled = enableScrolling;
      return;
    }

    if (ActiveList != null) {
      // Remove current list reference.
      ShutdownList();
    }
    ActiveList = obj;

    if (obj == null) {
      scrollingEnabled = false;
      return;
    }
    Rigidbody rb = ActiveList.rigidbody;
    if (rb == null) {
      Debug.LogError("Attempt to set a scroll object without a rigid body.  Scrolling will not work.");
    }
    FreezerRb = rb;
    FreezerListTx = ActiveList.transform;

    // Zeroing the positions before the joint is connected keeps it from anchoring to the previous
    // list's offsets. Saved restore positions are applied after the joint is connected.
    FreezerListTx.position = Vector3.zero;
    SpringBody.position = Vector3.zero;

    Spring.connectedBody = rb;

    FreezerListTx.position = ActiveList.FreezerRestorePosition;
    SpringBody.position = ActiveList.SpringRestorePosition;

    SwipeTarget.position = SpringBody.position;

    scrollingEnabled = enableScrolling;
    mSpringElapsed = 0f;
    ResetClosestItem();
  }

  public void ClearScrollObject() {
    ResetActiveList(null, false);
  }

  public void DisconnectFreezerSpring() {
    Spring.connectedBody = null;
  }

  public void SetSpringPosition(float z, bool resetSpringElapsed = true) {
    SwipeTarget.position = new Vector3(SpringBody.localPosition.x, SpringBody.localPosition.y, z);
    SpringBody.position = new Vector3(SpringBody.localPosition.x, SpringBody.localPosition.y, z);
    ClampSpringPosition();
    if (resetSpringElapsed) {
      ResetSpringElapsed();
    }
  }

  public void ResetSpringElapsed() {
    mSpringElapsed = 0f;
  }

  protected virtual void OnEnable() {
    ClearSwipeHandlers();
    ResetInput();
    mWordSolvedSinceLastOperation = false;
  }

  public static void ResetGestures() {
    instance.ResetInput();
  }

  protected override void ResetInput() {
    base.ResetInput();
    mDragWorldPos = Vector3.zero;
    mIsDragging = false;
    mDragDx = 0f;
    mFingerDownTime = 0f;
    mSwipeElapsed = 0f;
    RecoverActive = false;
    SwipeFingerDownStartTime = 0f;
    if (DragDeltas != null) {
      DragDeltas.Clear();
    }
    if (SwipeTarget != null) {
      SwipeTarget.velocity = Vector3.zero;
    }
    mIsFingerDown = false;
    mSwipeReceived = false;
    mHeldNotified = false;
    mHeldDuringGesture = false;
  }

  public Vector3 SpringBodyPos {
    get {
      return SpringBody.position;
    }
  }

  public void CaptureSpringRestoration() {
    ActiveList.SpringRestorePosition = SpringBody.position;
    ActiveList.FreezerRestorePosition = ActiveList.SpringRestorePosition;
    // The restore z is at least RangeMax and at least one play-area height beyond the spring. This
    // puts the list off-screen when it is reactivated, and the spring ramp pulls it back in.
    ActiveList.FreezerRestorePosition.z = Mathf.Max(ActiveList.RangeMax, ActiveList.FreezerRestorePosition.z + PlayAreaConstants.playAreaHeight);
  }

  public void CaptureSpringRestoration(FreezerScrollableList list) {
    // ByRef semantics on struct, so we can modify list directly.
    list.SpringRestorePosition = SpringBody.position;
    list.FreezerRestorePosition = list.SpringRestorePosition;
    list.FreezerRestorePosition.z = Mathf.Max(list.RangeMax, list.FreezerRestorePosition.z + PlayAreaConstants.playAreaHeight);
  }

  public override bool ReceiveFingerDown(int fingerIndex, Vector2 fingerPos) {
    RecoverActive = false;
    SwipeTarget.velocity = Vector3.zero;
    float worldSpeed = 0f;
    if (FreezerListTx != null) {
      // Conditional check:  when InterpolateSpringStrength is off, always do the operation.
      // When it's on, only do it if we've nearly resestablished the freezer/spring link.
      if (!InterpolateSpringStrength || mSpringElapsed >= SpringTime * 0.75f) {
        SwipeTarget.position = FreezerListTx.position;
        SpringBody.position = FreezerListTx.position;
        Vector3 vel = FreezerRb.velocity;
        worldSpeed = vel.magnitude;
        FreezerRb.velocity *= 2f / 3f;
      }
    }
    SwipeTarget.position = SpringBody.position;

    // Only pick if the velocity is under some threshold.
    float velSh = PlayAreaConstants.WorldToSh(worldSpeed);
    if (velSh < FingerPickMaxVelocitySh) {
      mFingerDownPicked = PickClickableObject(fingerPos);
    }
    mDragCurPos = mFingerDownPos = fingerPos;
    mDragDx = 0f;
    mFingerDownTime = 0f;
    SwipeFingerDownStartTime = Time.time;
    mHeldDuringGesture = false;
    mIsFingerDown = true;

    DragDeltas.Clear();
    ResetDragDistances();
    return true;
  }

  public override void ReceiveFingerUp(int fingerIndex, Vector2 fingerPos, float timeHeldDown) {
    // INVALID_DRAG_START marks that no drag is under way. Only a real last position adds its final
    // movement to the drag totals.
    if (mDragCurPos != INVALID_DRAG_START) {
      UpdateCumulativeDrags(fingerPos - mDragCurPos);
    }
    if (!mHeldNotified) {
      PerformSwipeCheck(fingerIndex);
    }
    // If nothing was swiped, dragged or held, this is a tap. A picked object without a tap
    // callback still sends the picked message, carrying null.
    if (!mSwipeReceived && !mIsDragging && !mHeldNotified) {
      FingerUpTapCheck(mFingerDownPicked as FingerHoldable);

      // If mToTap is still null, that means the object we had picked doesn't support tap as a callback function.
      // In this case we need to send out the appropriate message telling the rest of the world we've interacted.
      if (mToTap == null) {
        new MessageFreezerItemPicked(null);
      }
    }
    NotifyHoldEnd();
    mFingerDownPicked = null;
    mHeldDuringGesture = false;

    mDragCurPos = INVALID_DRAG_START;
    mIsFingerDown = false;
  }

  public override void ReceiveSwipe(int fingerIndex, Vector2 startPos, FingerGestures.SwipeDirection direction, float velocity) {
    if (mSwipeReceived) {
      return;
    }
    SwipeTarget.drag = MinSwipeDrag;

    // Right and Up keep a positive velocity, and Left and Down are negated, so the handlers get a
    // signed speed.
    if (direction == FingerGestures.SwipeDirection.Left || direction == FingerGestures.SwipeDirection.Right) {
      mSwipeReceived = HandleSwipeLeftRight(fingerIndex, startPos, direction, (direction == FingerGestures.SwipeDirection.Right) ? velocity : -velocity);
    } else {
      mSwipeReceived = HandleSwipeUpDown(fingerIndex, startPos, (direction == FingerGestures.SwipeDirection.Up) ? velocity : -velocity);
    }
  }

  // Return true if we're starting a drag.  Return false if the finger is not being held down.
  public override bool ReceiveDragBegin(int fingerIndex, Vector2 fingerPos, Vector2 startPos) {
    mDragStartPos = startPos;
    mDragWorldPos = PlayAreaConstants.ScreenToPlaySurface(mDragStartPos);
    mSpringDragStart = SpringBody.position;
    DragDeltas.Clear();
    ReceiveDragMove(fingerIndex, fingerPos, fingerPos - startPos);
    QueueSample(fingerPos - startPos);
    return true;
  }

  public override void ReceiveDragEnd(int fingerIndex, Vector2 fingerPos) {
    mDragStartPos = INVALID_DRAG_START;
    mIsDragging = false;
  }

  // Only works for Y drag.
  public override void ReceiveDragMove(int fingerIndex, Vector2 fingerPos, Vector2 delta) {
    // A move can arrive without a begin, so a drag is started here at the current position.
    if (mDragStartPos == INVALID_DRAG_START) {
      ReceiveDragBegin(fingerIndex, fingerPos, fingerPos);
    }
    mDragCurPos = fingerPos;
    UpdateCumulativeDrags(delta);
    if (mHeldDuringGesture) {
      HandleDragHeld(fingerIndex, fingerPos, delta);
    } else {
      HandleDragDragging(fingerIndex, fingerPos, delta);
    }
  }

  private void HandleDragDragging(int fingerIndex, Vector2 fingerPos, Vector2 delta) {
    Vector2 dd = CalcDragDistance(fingerPos);

    // Keep track of the amount of sliding back and forth that has happened...
    mDragDx = Mathf.Max(mDragDx, Mathf.Abs(dd.x));

    // We begin dragging when we're far enough away from the start press and also more Y than X.
    if (!mIsDragging) {
      float absX = Mathf.Abs(dd.x);
      float absY = Mathf.Abs(dd.y);
      if (absY > YDeadZonePixels) {

        // One condition is that we've exceeded the X bounds drag on the end OR if the Y dokes outweigh X by a lot....
        // .....then we start dragging.  Or if the time has greatly exceeded...
        if (absX < absY * 1.33f || mFingerDownTime > FingerDownXDragTime) {
          mIsDragging = true;
        }
      }
    }
    mDragReceived = true;

    QueueSample(delta);

    if (mIsDragging && ActiveList != null && ActiveList.ScrollingEnabled) {
      Vector3 currentPos = PlayAreaConstants.ScreenToPlaySurface(fingerPos);
      float deltaZ = currentPos.z - mDragWorldPos.z;
      ActiveList.PlayerScrollDistance += Mathf.Abs(delta.y);
      // The spring follows the finger in world space relative to where the drag began, not by
      // adding deltas. This way rounding cannot build up.
      SpringBody.position = mSpringDragStart + new Vector3(0f, 0f, deltaZ);
      SwipeTarget.position = SpringBody.position;
      // A drag cancels any leftover fling velocity.
      if (SwipeTarget.velocity.sqrMagnitude > 0f) {
        if (mSwipeReceived) {
          Asserts.Assert(false);
        }
        SwipeTarget.velocity = Vector3.zero;
      }
    }
  }

  private void HandleDragHeld(int fingerIndex, Vector2 fingerPos, Vector2 delta) {
    GestureReceiver cur = PickClickableObject(fingerPos);
    if (cur != mFingerDownPicked) {
      NotifyHoldEnd(true);

      // We release our current one and immediately take the new one; this is so improper picks
      // don't break the events for the particular object.
      mFingerDownPicked = cur;
      // The new item gets a full hold timer at once, so the hold passes to it without waiting for
      // the delay again.
      mHeldElapsed = FridgeFreezerInput.HoldTimeBeforeNotify;
      NotifyHoldBegin();
    }
  }

  protected override void NotifyHoldBegin() {
    if (mFingerDownPicked != null) {
      FingerHoldable f = mFingerDownPicked as FingerHoldable;
      if (f != null) {
        if (ActiveList || !RequireActiveListForTap) {
          if (f.BeginHold(ActiveList)) {
            new MessageFreezerItemPicked(mFingerDownPicked);
            mHeldNotified = true;
            mHeldDuringGesture = true;
          }
        }
      }
    }
  }

  protected override void NotifyHoldEnd(bool fingerDown = false) {
    if (mFingerDownPicked != null && mHeldNotified) {
      FingerHoldable f = mFingerDownPicked as FingerHoldable;
      if (f != null && ActiveList) {
        f.EndHold(ActiveList, fingerDown);
      }
    }
    mFingerDownPicked = null;
    mHeldElapsed = 0f;
    mHeldNotified = false;
  }

  protected void ClampSpringPosition() {
    // Depending on if recovery is in effect adjust the values here...
    float listMin;
    float listMax;
    if (RecoveryEnabled) {
      // With recovery on, the wider absolute limits let the list overshoot the normal range so
      // recovery can pull it back.
      listMin = ActiveList.ListAbsoluteMin;
      listMax = ActiveList.ListAbsoluteMax;
    } else {
      listMin = ActiveList.RangeMin;
      listMax = ActiveList.RangeMax;
    }

    Vector3 vec;
    // The swipe target is moved only when it is out of range, which keeps its velocity otherwise.
    // The spring body is always re-clamped to follow it.
    if (SwipeTarget.position.z < listMin || SwipeTarget.position.z > listMax) {
      vec = SwipeTarget.position;
      SwipeTarget.position = new Vector3(vec.x, vec.y, Mathf.Clamp(vec.z, listMin, listMax));
    }

    vec = SwipeTarget.position;
    SpringBody.position = new Vector3(vec.x, vec.y, Mathf.Clamp(vec.z, listMin, listMax));
  }

  protected bool HandleSwipeUpDown(int fingerIndex, Vector2 startPos, float velocity) {
    if (SwipeEligible(VERTICAL) && ActiveList && ActiveList.ScrollingEnabled) {
      float pixveloc = SelectVelocity(VERTICAL, velocity);
      float vel = PlayAreaConstants.PxHeightToWorld(pixveloc);
      // Quick flicks, in time relative to 1.25× the swipe minimum, get a larger starting value for
      // the drag ramp. Slow ones get a smaller one.
      float deltaElapsed = (Time.time - SwipeFingerDownStartTime) / (SwipeCheck_MinTimeSecs * 1.25f);
      deltaElapsed = Mathf.Clamp01(deltaElapsed);
      float newSwipeDrag = Mathf.Lerp(SwipeDragTime, 0f, deltaElapsed);

      // Find a factor depending on screen movement we're calling it
      // 'trivial' vs 'non-trivial'.  If something is non-trivial,
      // this factor heavily increases the amount the list moves.
      float f = Mathf.Abs(pixveloc / Screen.height) / 3f;
      f = Mathf.Min(f * f * 1.4f, 2f);

      float swipeDragF = Mathf.Min(f, 1f);
      mSwipeElapsed = Mathf.Lerp(SwipeDragTime, newSwipeDrag, swipeDragF);
      vel *= f;

      SwipeTarget.velocity = new Vector3(0f, 0f, vel);

      // We want a value at least an fraction of the target list velocity,
      // but we don't slow it down if it's already going faster.
      float targetV = Mathf.Abs(vel);
      float freezerV = Mathf.Abs(FreezerRb.velocity.z);

      // The list gets at least a fraction of the fling speed but is never slowed if it is already
      // faster. It is always turned to the fling's direction.
      float newFreezerV = Mathf.Max(targetV * InitialSwipeFreezerVelCoeff, freezerV);
      FreezerRb.velocity = new Vector3(0f, 0f, Mathf.Sign(vel) * newFreezerV);
      return true;
    }
    return false;
  }

  protected void PerformSwipeCheck(int fingerIndex) {
    if (mSwipeReceived) {
      return;
    }
    float dy = SwipeDirection(VERTICAL);
    float dx = SwipeDirection(HORIZONTAL);

    // SwipeCheckRatio weights vertical motion against horizontal before choosing which one
    // dominates.
    float absDy = Mathf.Abs(dy) * SwipeCheckRatio;
    float absDx = Mathf.Abs(dx);

    if ((dy != 0f) && (absDy > absDx)) {
      // Y Direction is prominent here.
      if (dy < 0f) {
        ReceiveSwipe(fingerIndex, mDragStartPos, FingerGestures.SwipeDirection.Down, Mathf.Abs(dy));
      } else {
        ReceiveSwipe(fingerIndex, mDragStartPos, FingerGestures.SwipeDirection.Up, Mathf.Abs(dy));
      }
      return;
    } else if (dx != 0f) {
      if (dx < 0f) {
        ReceiveSwipe(fingerIndex, mDragStartPos, FingerGestures.SwipeDirection.Left, Mathf.Abs(dx));
      } else {
        ReceiveSwipe(fingerIndex, mDragStartPos, FingerGestures.SwipeDirection.Right, Mathf.Abs(dx));
      }
    }
  }

  protected bool HandleSwipeLeftRight(int fingerIndex, Vector2 startPos, FingerGestures.SwipeDirection direction, float velocity) {
    if (SwipeEligible(HORIZONTAL)) {
      float pixveloc = SelectVelocity(HORIZONTAL, velocity);
      float vel = PlayAreaConstants.PxHeightToWorld(pixveloc);
      CallSwipeHandlers(fingerIndex, startPos, direction, vel);
      // A sideways swipe queues an order change only when an order is active. Swipe handlers and
      // the swiped message run either way.
      if (mCurOrder != null) {
        if (direction == FingerGestures.SwipeDirection.Left) {
          mOpQueue.Enqueue(new OrderLeftOperation());
        } else {
          mOpQueue.Enqueue(new OrderRightOperation());
        }
      }
      new MessageFreezerSwiped(this, fingerIndex, startPos, direction, vel);
      return true;
    }
    return false;
  }

  private void GrabClosestItem() {
    if (ActiveList == null || ActiveList.Items == null) {
      return;
    }

    float minV = float.MaxValue;
    int minIndex = -1;
    FreezerScrollItem[] items = ActiveList.Items;

    // With no cached index, scan every item. Later calls walk from the cached index toward the
    // neighbour that got closer, and stop at the first item that is not closer still.
    if (ClosestItemIndex < 0) {
      for (int i = 0; i < items.Length; ++i) {
        float v = Mathf.Abs(items[i].ItemTx.position.z);
        if (v < minV) {
          minIndex = i;
          minV = v;
        }
      }
      ClosestItemIndex = minIndex;
      if (minIndex >= 0) {
        ClosestItem = items[minIndex];
      }
      return;
    }

    int len = items.Length;
    // Check to see if we've got a new minimum closest item.
    minV = Mathf.Abs(items[ClosestItemIndex].ItemTx.position.z);
    float before = float.MaxValue;
    float after = float.MaxValue;
    if (ClosestItemIndex > 0) {
      before = Mathf.Abs(items[ClosestItemIndex - 1].ItemTx.position.z);
    }
    if (ClosestItemIndex < len - 1) {
      after = Mathf.Abs(items[ClosestItemIndex + 1].ItemTx.position.z);
    }
    int delta = -1;

    if (before < minV) {
      minV = before;
      minIndex = ClosestItemIndex - 1;
      delta = -1;
    } else if (after < minV) {
      minV = after;
      minIndex = ClosestItemIndex + 1;
      delta = 1;
    } else {
      return;
    }

    int sample = minIndex + delta;
    while (sample >= 0 && sample < len) {
      float v = Mathf.Abs(items[sample].ItemTx.position.z);
      if (v < minV) {
        minIndex = sample;
        minV = v;
      } else {
        break;
      }
      sample += delta;
    }
    Asserts.Assert(minIndex >= 0 && minIndex < len);

    ClosestItemIndex = minIndex;
    if (minIndex >= 0) {
      ClosestItem = items[minIndex];
    }
  }

  public void AdoptListParameters(FreezerPrefabs.FreezerListParams lp = null) {
    if (lp == null) {
      lp = MagnetMaker.Freezer._List;
    }
    Spring = lp.Spring;
    SpringBody = lp.SpringBody;
    SwipeTarget = lp.SwipeTarget;
    MinSwipeDrag = lp.MinSwipeDrag;
    MaxSwipeDrag = lp.MaxSwipeDrag;
    SwipeDragTime = lp.SwipeDragTime;
    XDeadZonePixels = lp.XDeadZonePixels;
    YDeadZonePixels = lp.YDeadZonePixels;
    SwipeCheckQueueSize = lp.SwipeCheckQueueSize;
    SwipeCheckQueueSamples = lp.SwipeCheckQueueSamples;

    HorizontalSwipeCheckVelocityMagnitude = lp.HorizontalSwipeCheckVelocityMagnitude;
    VerticalSwipeCheckVelocityMagnitude = lp.VerticalSwipeCheckVelocityMagnitude;
    SwipeCheckVelocityMag = new Vector2(HorizontalSwipeCheckVelocityMagnitude, VerticalSwipeCheckVelocityMagnitude);

    // When the screen reports its DPI, dead zones are in physical inches. Otherwise they come from
    // screen-height fractions and are clamped.
    if (Screen.dpi > 0) {
      MinSwipeCumulativeDistancePx = new Vector2(Screen.dpi * lp.SwipeDeadZoneInchesX, Screen.dpi * lp.SwipeDeadZoneInchesY);
    } else {
      MinSwipeCumulativeDistancePx = new Vector2(PlayAreaConstants.ScreenHeightToPx(lp.HorizontalSwipeMinDistanceSh), PlayAreaConstants.ScreenHeightToPx(lp.VerticalSwipeMinDistanceSh));
      MinSwipeCumulativeDistancePx = ClampSwipeValues(MinSwipeCumulativeDistancePx);
    }

    SwipeCheck_MinTimeSecs = lp.SwipeCheck_MinTimeSecs;
    DragDistanceKeepTime = lp.DragDistanceKeepTime;

    FingerDownXDragTime = lp.FingerDownXDragTime;

    InterpolateSpringStrength = lp.InterpolateSpringStrength;
    SpringTime = lp.SpringTime;
    MaxSpringStrength = lp.MaxSpringStrength;
    FingerSpringStrength = lp.FingerSpringStrength;
  }

  protected virtual void OnDrawGizmos() {
    if (SpringBody == null) {
      return;
    }

    if (FreezerListTx != null) {
      Gizmos.color = Color.blue;
      Gizmos.DrawCube(FreezerListTx.position + new Vector3(-6.25f, 1f, 0f), new Vector3(1f, 1f, 1f));
    }
    Gizmos.color = Color.red;
    Gizmos.DrawSphere(SwipeTarget.position + new Vector3(-6.25f, 1f, 0f), 0.5f);
  }

  private void _PhraseWordSelected(MessagePhraseWordSelected msg) {

    if (msg.Word != PhraseWord.SelectedWord) {
      PhraseWord.SelectedWord = msg.Word;
    }

    if ((curList != null) && (curList.name == FreezerPhraseWordList.NAME)) {
      FreezerListOperation queueBack = mOpQueue.Back;

      // Only queue up the eligible word list if we're not already going
      // to be heading back to the phrase word list.
      OrderToListOperation orderTo = queueBack as OrderToListOperation;
      // Skip queuing the eligible-word list if the last queued switch already returns to the
      // phrase-word list.
      if (orderTo == null || orderTo.ListName != FreezerPhraseWordList.NAME) {
        OrderTo(FreezerEligibleWordList.NAME);
      }
    }

    // Provide clues takes precendence over this option.
    if (!PlayAreaConstants.instance.AutoProvideClues) {
      UpdateSolvedCheck(msg.Word);
    }
  }

  private void UpdateSolvedCheck(PhraseWord pw) {

    bool doIt = false;

    // Under these conditions, we may want to have removed a new empty
    // word from the current phrase, and move to the empty hints view.
    if (pw != null && mWordSolvedSinceLastOperation) {
      if (curList != null && curList.name != FreezerWordHintList.NAME) {
        doIt = true;
      }
      if ((mCurOrder != null) && (mCurOrder.name.Contains("Gameplay"))) {
        doIt = true;
      }
    }

    if (doIt) {
      // Special extra filter:  if we are already about to be headed to the word hint list, there is no need to queue the operation.
      FreezerListOperation queueBack = mOpQueue.Back;
      OrderToListOperation orderTo = queueBack as OrderToListOperation;
      if (orderTo == null || orderTo.ListName != FreezerWordHintList.NAME) {
        doIt = true;
      } else {
        doIt = false;
      }
    }

    if (doIt && pw.Hints.WordHintCount == 0) {
      FreezerEligibleWordList elist = mCurOrder.GetList(FreezerEligibleWordList.NAME) as FreezerEligibleWordList;
      FreezerWordHintList hlist = mCurOrder.GetList(FreezerWordHintList.NAME) as FreezerWordHintList;
      if (elist != null && hlist != null && hlist.Available) {
        OrderTo(FreezerWordHintList.NAME);
        elist.SkipUpdate = true;
      }
    }

    // The solved flag is cleared on every call, so one solve triggers at most one jump.
    mWordSolvedSinceLastOperation = false;
  }

  private void _EndCurrentGame(MessageEndCurrentGame msg) {
    mWordSolvedSinceLastOperation = false;
    DisableCurOrder();
    ActiveList = null;
    // Every order is cleared, not only the current one, so a new game starts with no leftover list
    // state.
    foreach (FreezerOrder order in mAllOrders) {
      order.ClearOrder();
    }
  }

  private void _WordSolved(MessageWordSolved msg) {
    mWordSolvedSinceLastOperation = true;
  }

  #region Categories Support

  public bool CategoriesShowing() {
    if (curList == null) {
      return false;
    }
    return string.Equals(curList.name, FreezerPuzzleCategoryList.NAME);
  }

  public bool ShowCategories(ButtonBlueprint button)
  {
    if (CategoriesShowing()) {
      return false;
    }

    if (CurOrder == null) {
      return false;
    }

    if (!CurOrder.Contains(FreezerPuzzleCategoryList.NAME)) {
      Debug.LogWarning(string.Format("Order {0} unable to show categories.", CurOrder.name));
      return false;
    }

    // This remembers the list to go back to and each list's availability, then leaves only the
    // category list available. HideCategories restores both in the same index order, so
    // OrderedLists must not change in between.
    mCategoryListToRestore = (curList == null) ? null : curList.name;

    int len = CurOrder.OrderedLists.Length;
    mCatAvailabilityBackup = new bool[len];
    for (int i = 0; i < len; ++i) {
      mCatAvailabilityBackup[i] = CurOrder.OrderedLists[i].Available;
      bool availability = string.Equals(CurOrder.OrderedLists[i].name, FreezerPuzzleCategoryList.NAME);
      CurOrder.OrderedLists[i].Available = availability;
    }
    OrderTo(FreezerPuzzleCategoryList.NAME);

    InstructionPresentation ip;
    if (button == null) {
      ip = InstructionPresentation.CreateInstance(FreezerPuzzleCategoryList.INSTRUCTION_TEXT, null);
    } else {
      ip = InstructionPresentation.CreateInstance(FreezerPuzzleCategoryList.INSTRUCTION_TEXT, new ButtonBlueprint[] { button });
    }
    FridgeFreezerInput.instance.ClearFridgeGameplay(ip);
    return true;
  }

  public bool HideCategories() {
    if (!CategoriesShowing()) {
      return false;
    }

    int len = CurOrder.OrderedLists.Length;
    for (int i = 0; i < len; ++i) {
      CurOrder.OrderedLists[i].Available = mCatAvailabilityBackup[i];
    }
    OrderTo(mCategoryListToRestore);
    mCategoryListToRestore = null;
    mCatAvailabilityBackup = null;

    FridgeFreezerInput.instance.RestoreFridgeGameplay();
    return true;
  }
  #endregion
}
