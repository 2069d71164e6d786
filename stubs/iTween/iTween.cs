// Stand-in for iTween, the asset-store tweening package: a small replacement written from its
// callers in src/, with only the calls, hash keys and ease types they use.

using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// One running tween. The static calls add an iTween component to the target; it waits out
/// `delay`, then moves its value over `time` (or at `speed`) with the ease each frame, calls
/// `onupdate`, and at the end sets the exact final value and calls `oncomplete` by name.
/// Hash keys are matched case-insensitively.
/// </summary>
public class iTween : MonoBehaviour
{
    public enum EaseType
    {
        linear,
        easeInQuad,
        easeOutQuad,
        easeInOutQuad,
        easeInCubic,
        easeOutCubic,
        easeOutQuart,
        easeInBack,
        easeOutBack,
        easeInOutSine
    }

    public enum LoopType
    {
        loop
    }

    // Tween kind as the static call names it, e.g. "MoveTo"; Stop(go, type) compares against it.
    private string mKind;
    private Hashtable mArgs;

    private float mTime = 1f;
    private float mDelay;
    private float mElapsed;
    private bool mRunning;
    private bool mDone;
    private bool mLoop;
    private bool mHasEase;
    private EaseType mEase;
    private bool mLocal;
    private Space mSpace = Space.Self;

    private Vector3 mFrom;
    private Vector3 mTo;
    // Add, punch and shake tweens: the amount, and how much of it is applied so far.
    private Vector3 mAmount;
    private Vector3 mApplied;
    private Quaternion mStartRotation;
    private Vector3[] mSpline;
    private bool mOrientToPath;
    private float mLookTime;

    private Material mMaterial;
    private TextMesh mTextMesh;
    private Color mFromColor;
    private Color mToColor;
    private Color mFromTextColor;
    private Color mToTextColor;

    private bool mValueIsVector2;
    private float mFromValue;
    private float mToValue;
    private Vector2 mFromVector2;
    private Vector2 mToVector2;
    private float mValueCurrent;
    private Vector2 mVector2Current;
    private bool mShakeStarted;

    /// <summary>
    /// Pairs of key and value, keys as strings.
    /// </summary>
    public static Hashtable Hash(params object[] args)
    {
        // An odd trailing argument is dropped without a word here, while iTween's Hash logs an
        // error and returns null when the count of arguments is odd.
        Hashtable table = new Hashtable(args.Length / 2);
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            table[args[i]] = args[i + 1];
        }
        return table;
    }

    public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, "MoveTo"); }
    public static void MoveAdd(GameObject target, Hashtable args) { Launch(target, args, "MoveAdd"); }
    public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, args, "ScaleTo"); }
    public static void RotateAdd(GameObject target, Hashtable args) { Launch(target, args, "RotateAdd"); }
    public static void ColorTo(GameObject target, Hashtable args) { Launch(target, args, "ColorTo"); }
    public static void ValueTo(GameObject target, Hashtable args) { Launch(target, args, "ValueTo"); }
    public static void PunchPosition(GameObject target, Hashtable args) { Launch(target, args, "PunchPosition"); }
    public static void PunchRotation(GameObject target, Hashtable args) { Launch(target, args, "PunchRotation"); }
    public static void PunchScale(GameObject target, Hashtable args) { Launch(target, args, "PunchScale"); }
    public static void ShakePosition(GameObject target, Hashtable args) { Launch(target, args, "ShakePosition"); }
    public static void ShakeRotation(GameObject target, Hashtable args) { Launch(target, args, "ShakeRotation"); }

    /// <summary>
    /// Places the target at the start of the move and moves it back to where it is now: along
    /// `path` (ending at the current position), or from `position` / `x`, `y`, `z`.
    /// </summary>
    public static void MoveFrom(GameObject target, Hashtable args)
    {
        Hashtable clean = CleanArgs(args);
        bool local = clean.Contains("islocal") && (bool)clean["islocal"];
        Transform tx = target.transform;
        Vector3 current = local ? tx.localPosition : tx.position;
        if (clean.Contains("path"))
        {
            Vector3[] supplied = (Vector3[])clean["path"];
            Vector3[] path = supplied;
            if (supplied[supplied.Length - 1] != current)
            {
                path = new Vector3[supplied.Length + 1];
                Array.Copy(supplied, path, supplied.Length);
                path[path.Length - 1] = current;
            }
            SetPosition(tx, local, path[0]);
            clean["path"] = path;
            clean["movetopath"] = false;
        }
        else
        {
            Vector3 from = TargetVector(clean, "position", current);
            SetPosition(tx, local, from);
            clean["position"] = current;
            clean.Remove("x");
            clean.Remove("y");
            clean.Remove("z");
        }
        Launch(target, clean, "MoveTo");
    }

    /// <summary>
    /// Stops every tween on the target at once, without calling oncomplete.
    /// </summary>
    public static void Stop(GameObject target)
    {
        foreach (iTween tween in target.GetComponents<iTween>())
        {
            tween.Dispose();
        }
    }

    /// <summary>
    /// Stops the tweens on the target whose kind starts with type, e.g. "ShakePosition", in any
    /// letter case.
    /// </summary>
    public static void Stop(GameObject target, string type)
    {
        foreach (iTween tween in target.GetComponents<iTween>())
        {
            if (tween.mKind.StartsWith(type, StringComparison.OrdinalIgnoreCase))
            {
                tween.Dispose();
            }
        }
    }

    private static Hashtable CleanArgs(Hashtable args)
    {
        Hashtable clean = new Hashtable(args.Count);
        foreach (DictionaryEntry entry in args)
        {
            clean[((string)entry.Key).ToLowerInvariant()] = entry.Value;
        }
        return clean;
    }

    private static void Launch(GameObject target, Hashtable args, string kind)
    {
        Hashtable clean = CleanArgs(args);
        iTween tween = target.AddComponent<iTween>();
        tween.mKind = kind;
        tween.mArgs = clean;
        if (clean.Contains("time")) tween.mTime = ToFloat(clean["time"]);
        if (clean.Contains("delay")) tween.mDelay = ToFloat(clean["delay"]);
        if (clean.Contains("easetype"))
        {
            tween.mHasEase = true;
            tween.mEase = (EaseType)clean["easetype"];
        }
        // Any looptype entry makes the tween restart from the start, whatever its value. iTween
        // does not loop for LoopType.none and plays pingPong back and forth.
        tween.mLoop = clean.Contains("looptype");
        tween.mLocal = clean.Contains("islocal") && (bool)clean["islocal"];
        if (clean.Contains("space")) tween.mSpace = (Space)clean["space"];
    }

    private static float ToFloat(object value)
    {
        return Convert.ToSingle(value);
    }

    /// <summary>
    /// The Vector3 under key if given, else start with any of x, y, z replaced.
    /// </summary>
    private static Vector3 TargetVector(Hashtable args, string key, Vector3 start)
    {
        if (args.Contains(key)) return (Vector3)args[key];
        Vector3 v = start;
        if (args.Contains("x")) v.x = ToFloat(args["x"]);
        if (args.Contains("y")) v.y = ToFloat(args["y"]);
        if (args.Contains("z")) v.z = ToFloat(args["z"]);
        return v;
    }

    private static void SetPosition(Transform tx, bool local, Vector3 position)
    {
        if (local) tx.localPosition = position;
        else tx.position = position;
    }

    private void Dispose()
    {
        mDone = true;
        Destroy(this);
    }

    void Update()
    {
        if (mDone) return;

        // Time here always comes from Time.deltaTime. An ignoretimescale argument, which iTween
        // honours, has no effect in this stub.
        mElapsed += Time.deltaTime;
        if (mElapsed < mDelay) return;
        if (!mRunning)
        {
            mRunning = true;
            if (!TweenStart()) return;
            Callback("onstart", mArgs["onstartparams"]);
        }

        float t = mTime > 0f ? (mElapsed - mDelay) / mTime : 1f;
        if (t < 1f)
        {
            Apply(t);
            Callback("onupdate", UpdateValue());
            return;
        }

        Apply(1f);
        SetFinal();
        if (mKind == "ValueTo") Callback("onupdate", UpdateValue());
        if (mLoop)
        {
            Apply(0f);
            mElapsed = mDelay;
        }
        else
        {
            Dispose();
        }
        Callback("oncomplete", mArgs["oncompleteparams"]);
    }

    /// <summary>
    /// Reads the start values once the delay is over. A running tween of the same kind on the
    /// object gives way to this one; an identical one keeps running and this one is dropped.
    /// </summary>
    private bool TweenStart()
    {
        if (mKind != "ValueTo")
        {
            foreach (iTween other in GetComponents<iTween>())
            {
                if (other == this || other.mDone || !other.mRunning || other.mKind != mKind) continue;
                if (SameArgs(other.mArgs, mArgs))
                {
                    Dispose();
                    return false;
                }
                other.Dispose();
            }
        }

        Transform tx = transform;
        switch (mKind)
        {
            case "MoveTo":
                mFrom = mLocal ? tx.localPosition : tx.position;
                if (mArgs.Contains("path"))
                {
                    Vector3[] nodes = (Vector3[])mArgs["path"];
                    bool moveToPath = !mArgs.Contains("movetopath") || (bool)mArgs["movetopath"];
                    if (moveToPath)
                    {
                        Vector3[] withStart = new Vector3[nodes.Length + 1];
                        withStart[0] = mFrom;
                        Array.Copy(nodes, 0, withStart, 1, nodes.Length);
                        nodes = withStart;
                    }
                    mSpline = BuildSpline(nodes);
                    mTo = nodes[nodes.Length - 1];
                    mOrientToPath = mArgs.Contains("orienttopath") && (bool)mArgs["orienttopath"];
                    if (mArgs.Contains("looktime")) mLookTime = ToFloat(mArgs["looktime"]);
                    if (mArgs.Contains("speed")) mTime = PathLength(mSpline) / ToFloat(mArgs["speed"]);
                }
                else
                {
                    mTo = TargetVector(mArgs, "position", mFrom);
                    if (mArgs.Contains("speed")) mTime = (mTo - mFrom).magnitude / ToFloat(mArgs["speed"]);
                }
                break;
            // speed is read only for MoveTo in this stub, while iTween's ScaleTo also takes speed
            // in place of time.
            case "ScaleTo":
                mFrom = tx.localScale;
                mTo = TargetVector(mArgs, "scale", mFrom);
                break;
            case "MoveAdd":
            case "RotateAdd":
            case "PunchPosition":
            case "PunchRotation":
                mAmount = TargetVector(mArgs, "amount", Vector3.zero);
                break;
            case "ShakeRotation":
                mAmount = TargetVector(mArgs, "amount", Vector3.zero);
                mStartRotation = tx.rotation;
                break;
            case "PunchScale":
                mAmount = TargetVector(mArgs, "amount", Vector3.zero);
                mFrom = tx.localScale;
                break;
            case "ShakePosition":
                mAmount = TargetVector(mArgs, "amount", Vector3.zero);
                mFrom = mLocal ? tx.localPosition : tx.position;
                break;
            // Only this object's own renderer and TextMesh are colored. iTween's ColorTo also
            // colors the children unless includechildren is false.
            case "ColorTo":
                // A stand-in renderer can be without a material (Unity's always has one).
                Renderer renderer = GetComponent<Renderer>();
                mMaterial = renderer != null ? renderer.material : null;
                mTextMesh = GetComponent<TextMesh>();
                if (mMaterial != null)
                {
                    mFromColor = mMaterial.color;
                    mToColor = TargetColor(mFromColor);
                }
                if (mTextMesh != null)
                {
                    mFromTextColor = mTextMesh.color;
                    mToTextColor = TargetColor(mFromTextColor);
                }
                break;
            case "ValueTo":
                object from = mArgs["from"];
                // Only Vector2 and numeric from and to values are handled here; any other type
                // goes to ToFloat. iTween's ValueTo also tweens Vector3, Color and Rect values.
                mValueIsVector2 = from is Vector2;
                if (mValueIsVector2)
                {
                    mFromVector2 = (Vector2)from;
                    mToVector2 = (Vector2)mArgs["to"];
                }
                else
                {
                    mFromValue = ToFloat(from);
                    mToValue = ToFloat(mArgs["to"]);
                }
                break;
        }
        return true;
    }

    private static bool SameArgs(Hashtable a, Hashtable b)
    {
        if (a.Count != b.Count) return false;
        foreach (DictionaryEntry entry in b)
        {
            if (!a.Contains(entry.Key) || !Equals(a[entry.Key], entry.Value)) return false;
        }
        return true;
    }

    private Color TargetColor(Color from)
    {
        if (mArgs.Contains("color")) return (Color)mArgs["color"];
        Color c = from;
        if (mArgs.Contains("r")) c.r = ToFloat(mArgs["r"]);
        if (mArgs.Contains("g")) c.g = ToFloat(mArgs["g"]);
        if (mArgs.Contains("b")) c.b = ToFloat(mArgs["b"]);
        if (mArgs.Contains("a")) c.a = ToFloat(mArgs["a"]);
        return c;
    }

    /// <summary>
    /// Sets the value for progress t (0..1 of the time).
    /// </summary>
    private void Apply(float t)
    {
        Transform tx = transform;
        float e = t >= 1f ? 1f : Ease(t);
        switch (mKind)
        {
            case "MoveTo":
                if (mSpline != null)
                {
                    SetPosition(tx, mLocal, SplinePoint(mSpline, e));
                    if (mOrientToPath) OrientToPath(tx, e);
                }
                else
                {
                    SetPosition(tx, mLocal, mFrom + (mTo - mFrom) * e);
                }
                break;
            case "ScaleTo":
                tx.localScale = mFrom + (mTo - mFrom) * e;
                break;
            case "MoveAdd":
                tx.Translate(AddStep(mAmount * e), mSpace);
                break;
            case "RotateAdd":
                tx.Rotate(AddStep(mAmount * e), mSpace);
                break;
            case "PunchPosition":
                tx.Translate(AddStep(Punch(mAmount, t)), mSpace);
                break;
            case "PunchRotation":
                tx.Rotate(AddStep(Punch(mAmount, t)), mSpace);
                break;
            case "PunchScale":
                tx.localScale = mFrom + Punch(mAmount, t);
                break;
            case "ShakePosition":
                SetPosition(tx, mLocal, mFrom + Shake(t));
                break;
            case "ShakeRotation":
                tx.rotation = mStartRotation;
                tx.Rotate(Shake(t), mSpace);
                break;
            case "ColorTo":
                if (mMaterial != null) mMaterial.color = LerpColor(mFromColor, mToColor, e);
                if (mTextMesh != null) mTextMesh.color = LerpColor(mFromTextColor, mToTextColor, e);
                break;
            case "ValueTo":
                if (mValueIsVector2) mVector2Current = mFromVector2 + (mToVector2 - mFromVector2) * e;
                else mValueCurrent = mFromValue + (mToValue - mFromValue) * e;
                break;
        }
    }

    /// <summary>
    /// Exact end values where the eased step could leave a rounding error.
    /// </summary>
    private void SetFinal()
    {
        Transform tx = transform;
        switch (mKind)
        {
            case "MoveTo":
                SetPosition(tx, mLocal, mTo);
                break;
            case "ScaleTo":
                tx.localScale = mTo;
                break;
            case "PunchScale":
                tx.localScale = mFrom;
                break;
            case "ShakePosition":
                SetPosition(tx, mLocal, mFrom);
                break;
            case "ShakeRotation":
                tx.rotation = mStartRotation;
                break;
            case "ColorTo":
                if (mMaterial != null) mMaterial.color = mToColor;
                if (mTextMesh != null) mTextMesh.color = mToTextColor;
                break;
            case "ValueTo":
                mValueCurrent = mToValue;
                mVector2Current = mToVector2;
                break;
        }
    }

    /// <summary>
    /// For add and punch tweens: the change since the last frame for the new total offset.
    /// </summary>
    private Vector3 AddStep(Vector3 total)
    {
        Vector3 step = total - mApplied;
        mApplied = total;
        return step;
    }

    private object UpdateValue()
    {
        if (mKind != "ValueTo") return mArgs["onupdateparams"];
        if (mValueIsVector2) return mVector2Current;
        return mValueCurrent;
    }

    private void Callback(string name, object param)
    {
        if (!mArgs.Contains(name)) return;
        GameObject target = mArgs.Contains(name + "target") ? (GameObject)mArgs[name + "target"] : gameObject;
        target.SendMessage((string)mArgs[name], param, SendMessageOptions.DontRequireReceiver);
    }

    private float Ease(float t)
    {
        if (!mHasEase)
        {
            // iTween's default ease, easeOutExpo.
            return 1f - (float)Math.Pow(2.0, -10.0 * t);
        }
        switch (mEase)
        {
            case EaseType.easeInQuad:
                return t * t;
            case EaseType.easeOutQuad:
                return -t * (t - 2f);
            case EaseType.easeInOutQuad:
                t *= 2f;
                if (t < 1f) return 0.5f * t * t;
                t -= 1f;
                return -0.5f * (t * (t - 2f) - 1f);
            case EaseType.easeInCubic:
                return t * t * t;
            case EaseType.easeOutCubic:
                t -= 1f;
                return t * t * t + 1f;
            case EaseType.easeOutQuart:
                t -= 1f;
                return 1f - t * t * t * t;
            case EaseType.easeInBack:
            {
                const float s = 1.70158f;
                return t * t * ((s + 1f) * t - s);
            }
            case EaseType.easeOutBack:
            {
                const float s = 1.70158f;
                t -= 1f;
                return t * t * ((s + 1f) * t + s) + 1f;
            }
            case EaseType.easeInOutSine:
                return -0.5f * (Mathf.Cos(Mathf.PI * t) - 1f);
            default:
                return t;
        }
    }

    /// <summary>
    /// A decaying oscillation of each axis of the amount: zero at the start and the end.
    /// </summary>
    private static Vector3 Punch(Vector3 amount, float t)
    {
        return new Vector3(Punch(amount.x, t), Punch(amount.y, t), Punch(amount.z, t));
    }

    private static float Punch(float amplitude, float t)
    {
        if (t <= 0f || t >= 1f) return 0f;
        const float period = 0.3f;
        return amplitude * (float)Math.Pow(2.0, -10.0 * t) * Mathf.Sin(t * (2f * Mathf.PI) / period);
    }

    /// <summary>
    /// A random offset within the amount, shrinking to nothing by the end; the first frame takes
    /// the full amount.
    /// </summary>
    private Vector3 Shake(float t)
    {
        if (!mShakeStarted)
        {
            mShakeStarted = true;
            return mAmount;
        }
        float left = 1f - t;
        return new Vector3(
            UnityEngine.Random.Range(-mAmount.x * left, mAmount.x * left),
            UnityEngine.Random.Range(-mAmount.y * left, mAmount.y * left),
            UnityEngine.Random.Range(-mAmount.z * left, mAmount.z * left));
    }

    private static Color LerpColor(Color from, Color to, float e)
    {
        return new Color(
            from.r + (to.r - from.r) * e,
            from.g + (to.g - from.g) * e,
            from.b + (to.b - from.b) * e,
            from.a + (to.a - from.a) * e);
    }

    /// <summary>
    /// Turns the object toward a point a little further along the path, eased over looktime.
    /// </summary>
    private void OrientToPath(Transform tx, float e)
    {
        Vector3 ahead = SplinePoint(mSpline, Mathf.Clamp01(e + 0.05f));
        Vector3 here = tx.position;
        if (mLocal && tx.parent != null) ahead = tx.parent.TransformPoint(ahead);
        if ((ahead - here).sqrMagnitude < 1e-10f) return;
        Quaternion before = tx.rotation;
        tx.LookAt(ahead);
        if (mLookTime > 0f)
        {
            tx.rotation = Quaternion.Slerp(before, tx.rotation, Mathf.Min(1f, Time.deltaTime / mLookTime));
        }
    }

    /// <summary>
    /// Control points of a Catmull-Rom spline through the nodes, with one extra point mirrored
    /// past each end.
    /// </summary>
    private static Vector3[] BuildSpline(Vector3[] nodes)
    {
        Vector3[] pts = new Vector3[nodes.Length + 2];
        Array.Copy(nodes, 0, pts, 1, nodes.Length);
        int last = pts.Length - 1;
        pts[0] = pts[1] + (pts[1] - pts[2]);
        pts[last] = pts[last - 1] + (pts[last - 1] - pts[last - 2]);
        return pts;
    }

    private static Vector3 SplinePoint(Vector3[] pts, float t)
    {
        int sections = pts.Length - 3;
        int cur = Mathf.Min(Mathf.FloorToInt(t * sections), sections - 1);
        if (cur < 0) cur = 0;
        float u = t * sections - cur;
        Vector3 a = pts[cur];
        Vector3 b = pts[cur + 1];
        Vector3 c = pts[cur + 2];
        Vector3 d = pts[cur + 3];
        return 0.5f * ((-a + 3f * b - 3f * c + d) * (u * u * u)
            + (2f * a - 5f * b + 4f * c - d) * (u * u)
            + (-a + c) * u
            + 2f * b);
    }

    private static float PathLength(Vector3[] pts)
    {
        int steps = (pts.Length - 2) * 20;
        float length = 0f;
        Vector3 prev = SplinePoint(pts, 0f);
        for (int i = 1; i <= steps; i++)
        {
            Vector3 p = SplinePoint(pts, (float)i / steps);
            length += (p - prev).magnitude;
            prev = p;
        }
        return length;
    }
}
