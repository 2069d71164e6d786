/*
 * Fires single particles ("stars") from above toward points in the scene, one or more shots per
 * request, and can shake the camera as a volley starts. Fire queues a StarTarget in mTargets and
 * fires its first shot at once when there is no delay. Update counts each target's delay down,
 * then either fires the next shot through PerformFire or drops the target once its shots are done,
 * and stops firing when the list is empty. PerformFire places and aims the particle system, and
 * the actual Emit is deferred to end of frame. FireCollision fires at once without queuing and
 * raises CollisionPlane, which each Fire call moves back to the origin.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ShootingStars : MonoBehaviour {
  public ParticleSystem[] AllStars;
  public ParticleSystem Hearts;
  public ParticleSystem InvisoHearts;
  public float StartHeight = 10f;
  public float CircleRadius = 10f;
  public float FireQueueTime = 3f;
  public float InterFireDelay = 0.15f;
  public bool EnableCameraShake = true;
  public NewHintAttractor NewHint;

  public Transform CollisionPlane;
  public Vector3 ColliderPosition;

  public CameraShake Shaker;
  private bool mRunning;
  private float mFireElapsed;

  /// <summary>
  /// Per-request state. Because this is a struct, a copy taken from mTargets must be written back
  /// for its changes to stick.
  /// </summary>
  private struct StarTarget {
    public Vector3 TargetA;
    public Vector3 TargetB;
    public float Delay;
    public int FireTotal;
    public int FireCount;
    public float LastAngle;
    /// <summary>
    /// A value of 0 or below means the component's StartHeight is used instead.
    /// </summary>
    public float StartHeight;
    public bool AllowCircleOffset;
    public ParticleSystem Particles;
    public GameObject Obj;

    public StarTarget(float delay, int fireTotal, ParticleSystem p) {
      TargetA = Vector3.zero;
      TargetB = Vector3.zero;
      Delay = delay;
      FireTotal = fireTotal;
      FireCount = 0;
      LastAngle = 0;
      StartHeight = -1;
      AllowCircleOffset = true;
      Particles = p;
      Obj = p.gameObject;
    }

    /// <summary>
    /// Copies targets, timing and particle system, but sets StartHeight to -1 and AllowCircleOffset
    /// to true instead of copying them.
    /// </summary>
    public StarTarget(StarTarget st) {
      TargetA = st.TargetA;
      TargetB = st.TargetB;
      Delay = st.Delay;
      FireTotal = st.FireTotal;
      FireCount = st.FireCount;
      LastAngle = st.LastAngle;
      StartHeight = -1;
      AllowCircleOffset = true;
      Particles = st.Particles;
      Obj = st.Obj;
    }

    public void Reset() {
      Delay = -1;
      FireTotal = -1;
      FireCount = 0;
      LastAngle = 0;
      StartHeight = -1;
    }

    /// <summary>
    /// FireCount starts at 0 and PerformFire adds one per shot, so with FireTotal 3 this stays true
    /// before the first, second and third shots.
    /// </summary>
    public bool HasMoreTargets {
      get { return FireCount < FireTotal; }
    }
  }

  private List<StarTarget> mTargets = new List<StarTarget>();

  private bool hasTarget { get { return mTargets.Count > 0; } }

  public int TargetCount {
    get { return mTargets.Count; }
  }

  /// <summary>
  /// Picks the star particle system for the ShootingStars power's upgrade level, clamped so a level
  /// past the end uses the last entry and a negative one the first.
  /// </summary>
  public ParticleSystem Stars {
    get {
      int index = PowerManager.ShootingStars.UpgradeLevel;
      index = Mathf.Clamp(index, 0, AllStars.Length - 1);
      return AllStars[index];
    }
  }

  private void Awake() {
    foreach (var ps in AllStars) {
      // With emission rate 0 the systems put out particles only through the Emit calls below.
      ps.emissionRate = 0;
    }
    Hearts.emissionRate = 0;
    InvisoHearts.emissionRate = 0;
    if (!isBusy) {
      StopFiring();
      DisableChildren(transform);
    }
  }

  public bool isBusy {
    get {
      // mFireElapsed is raised above zero by PerformFire and set back to 0 only by
      // ImmediateFireStop.
      return (mFireElapsed > 0 || hasTarget || mTargets.Count > 0);
    }
  }

  public float timeToTarget {
    get {
      // Flight time along the slant from StartHeight above to CircleRadius away; with both at 10
      // and a start speed of 20 that is about 14.14 / 20 = 0.71 seconds. It also sets how long the
      // camera shakes.
      var dist = Mathf.Sqrt(StartHeight * StartHeight + CircleRadius * CircleRadius);
      return dist / AllStars[0].startSpeed;
    }
  }

  private void Update() {
    // Each entry is copied out, changed and stored back; after RemoveAt the index steps back so
    // the entry that slid into this slot is not skipped.
    for (int f = 0; f < mTargets.Count; f++) {
      var st = mTargets[f];
      st.Delay -= Time.deltaTime;
      if (st.Delay <= 0) {
        if (st.HasMoreTargets) {
          // PerformFire returns the copy with FireCount raised and a fresh Delay.
          mTargets[f] = PerformFire(st);
          continue;
        } else {
          mTargets.RemoveAt(f);
          --f;
          // StopFiring runs only once the last target is gone.
          if (!hasTarget) {
            StopFiring();
          }
        }
      } else {
        mTargets[f] = st;
      }
    }
  }

  public void Fire(Vector3 target, int timesToFire, float delay = 0, ParticleSystem ps = null) {
    // TargetA and TargetB are the same point, so the random blend in PerformFire always lands on
    // it.
    Fire(target, target, timesToFire, delay, ps, -1, true);
  }

  public void Fire(Vector3 targetA, Vector3 targetB, int timesToFire, float delay = 0, ParticleSystem ps = null, float startHeight = -1, bool allowCircleOffset = true) {
    if (ps == null) {
      ps = Stars;
    }
    // Activating the system sets mRunning, which ImmediateFireStop checks before deactivating and
    // resetting.
    if (!ps.gameObject.activeInHierarchy) {
      ps.gameObject.SetActive(true);
      mRunning = true;
    }
    CollisionPlane.position = Vector3.zero;

    var st = new StarTarget();
    st.TargetA = targetA;
    st.TargetB = targetB;
    st.Delay = delay;
    st.FireTotal = timesToFire;
    st.FireCount = 0;
    st.LastAngle = 0;
    st.StartHeight = startHeight;
    st.AllowCircleOffset = allowCircleOffset;
    st.Particles = ps;
    st.Obj = st.Particles.gameObject;

    // With zero delay the first shot fires now, and the target is still added so Update handles
    // the remaining shots and the FireQueueTime wait after the last. While this object is inactive
    // nothing fires here, and Update fires the shot on a later frame.
    if (delay <= 0 && gameObject.activeInHierarchy) {
      st = PerformFire(st);
    }

    mTargets.Add(st);
  }

  /// <summary>
  /// Fires all fireCount shots in this frame as one-shot targets that are never queued, so each
  /// takes its own random angle and, when enabled, starts a mild shake. The returned copies are
  /// dropped, and the plane is then moved to ColliderPosition at collisionHeight.
  /// </summary>
  public void FireCollision(Vector3 target, float collisionHeight, int fireCount = 1, ParticleSystem ps = null, float startHeight = -1, bool allowCircleOffset = true) {
    if (ps == null) {
      ps = Stars;
    }
    if (!ps.gameObject.activeInHierarchy) {
      ps.gameObject.SetActive(true);
      mRunning = true;
    }
    var st = new StarTarget();
    for (int f = 0; f < fireCount; f++) {
      st.TargetA = target;
      st.TargetB = target;
      st.Delay = 0;
      st.FireTotal = 1;
      st.FireCount = 0;
      st.LastAngle = 0;
      st.Particles = ps;
      st.Obj = ps.gameObject;
      st.StartHeight = startHeight;
      st.AllowCircleOffset = allowCircleOffset;

      PerformFire(st);
    }
    Vector3 pos = ColliderPosition;
    pos.y = collisionHeight;
    CollisionPlane.position = pos;
  }

  private float FireRemainder {
    get {
      float ret = 0;
      if (mRunning) {
        ret = FireQueueTime - mFireElapsed;
      }
      for (int f = 0; f < mTargets.Count; f++) {
        ret += mTargets[f].Delay + FireQueueTime;
      }
      return ret;
    }
  }

  private StarTarget PerformFire(StarTarget st) {
    mFireElapsed = .001f;
    // A random point on the segment from TargetA to TargetB; bareTarget keeps its original height
    // and is the aim point.
    Vector3 targ = Vector3.Lerp(st.TargetA, st.TargetB, UnityEngine.Random.value);
    Vector3 bareTarget = targ;
    // Horizontal direction from the target toward the world origin, used to push the launch point
    // out onto the circle; for a target at the origin it is zero and there is no offset.
    Vector2 elliptical = (new Vector2(-bareTarget.x, -bareTarget.z)).normalized;
    float defaultSH = 1;
    if (st.StartHeight <= 0) {
      targ.y = StartHeight;
    } else {
      targ.y = st.StartHeight;
      // A custom start height scales the circle offset in proportion: start height 20 with
      // StartHeight 10 gives twice CircleRadius, keeping the same slope.
      defaultSH = st.StartHeight / StartHeight;
    }

    var colVec = Vector3.zero;
    if (st.AllowCircleOffset) {
      colVec = (new Vector3(elliptical.x, 0, elliptical.y)) * CircleRadius * defaultSH;
    }

    float angle;
    if (st.FireCount == 0) {
      // The first shot takes a random whole-number angle from -20 to 19, since Random.Range with
      // int arguments excludes the maximum.
      angle = UnityEngine.Random.Range(-20, 20);
      st.LastAngle = angle;
      if (Shaker && EnableCameraShake) {
        CameraShake.ShakeViolence shake;
        // Shake strength follows the number of shots in the volley: 1 mild, 2 normal, 3 strong,
        // more violent.
        switch (st.FireTotal) {
        case 1:
          shake = CameraShake.ShakeViolence.MILD;
          break;
        case 2:
          shake = CameraShake.ShakeViolence.NORMAL;
          break;
        case 3:
          shake = CameraShake.ShakeViolence.STRONG;
          break;
        default:
          shake = CameraShake.ShakeViolence.VIOLENT;
          break;
        }
        Shaker.StartShaking(shake, timeToTarget);
      }
    } else {
      // Later shots step around the circle by 360 / FireTotal in integer division, plus or minus
      // up to a quarter of that step. Example: FireTotal 4 gives steps of 90 ± 22.5 degrees;
      // FireTotal 7 gives 51 instead of 51.43.
      float div = 360 / st.FireTotal;
      div += UnityEngine.Random.Range(-div / 4, div / 4);
      var newAngle = st.LastAngle + div;
      st.LastAngle = newAngle;
      angle = newAngle;
    }
    var rot = UnityEngine.Quaternion.Euler(new Vector3(0, angle, 0));
    // The offset is turned about the vertical axis by the angle, so the shots of a volley come in
    // from different sides.
    targ = targ + rot * colVec;
    var particlesTx = st.Particles.transform;
    particlesTx.position = targ;
    particlesTx.LookAt(bareTarget);
    ++st.FireCount;
    // Between shots the gap is InterFireDelay; after the last shot the target waits FireQueueTime
    // before Update removes it.
    if (st.HasMoreTargets) {
      st.Delay = InterFireDelay;
    } else {
      st.Delay = FireQueueTime;
    }
    // Emission waits until end of frame, where the particle system is put back at the position
    // and facing set just above so each shot starts from its own.
    StartCoroutine(EmitParticle(st, particlesTx.position, particlesTx.rotation));
    return st;
  }

  private IEnumerator EmitParticle(StarTarget st, Vector3 pos, Quaternion rot) {
    yield return new WaitForEndOfFrame();
    st.Particles.transform.position = pos;
    st.Particles.transform.rotation = rot;
    st.Particles.Emit(1);
  }

  private IEnumerator LateFire(ParticleSystem ps) {
    yield return new WaitForEndOfFrame();
    if (ps != null) {
      ps.Emit(1);
    }
  }

  private void ClearTargets() {
    mTargets.Clear();
  }

  public void StopFiring() {
    StartCoroutine(DelayedFireStop());
  }

  private IEnumerator DelayedFireStop() {
    // The two end-of-frame waits let emissions queued by EmitParticle in this frame run before
    // StopAllCoroutines in ImmediateFireStop would cancel them.
    yield return new WaitForEndOfFrame();
    yield return new WaitForEndOfFrame();
    ImmediateFireStop();
  }

  /// <summary>
  /// Clears all targets and cancels every coroutine on this component, including pending emissions
  /// and delayed stops.
  /// </summary>
  public void ImmediateFireStop() {
    mFireElapsed = 0;
    ClearTargets();
    StopAllCoroutines();
    if (mRunning) {
      ClearTargets();
      DisableChildren(transform);
      mRunning = false;
    }
  }

  public void DisableChildren(Transform parent) {
  }
}
