// Stand-in for the Unity engine: UnityEngine.YieldInstruction, Coroutine, WaitForSeconds and WaitForEndOfFrame.
using System.Collections;

namespace UnityEngine
{
    /// <summary>Base of the things a coroutine can yield.</summary>
    public class YieldInstruction
    {
    }

    /// <summary>Waits the given number of seconds of (scaled) game time.</summary>
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float mSeconds;

        public WaitForSeconds(float seconds) { mSeconds = seconds; }
    }

    /// <summary>Waits until the end of the frame, after LateUpdate.</summary>
    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    /// <summary>
    /// A running coroutine: the enumerator, what it waits for, and its owner. Yielding one waits until it ends.
    /// </summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour mOwner;
        internal readonly IEnumerator mRoutine;
        internal readonly string mMethodName;
        internal bool mDone;
        internal object mWait;
        internal float mResumeTime;
        internal int mLastStepFrame;
        internal Coroutine mWaiter;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            mOwner = owner;
            mRoutine = routine;
            mMethodName = methodName;
        }

        internal bool WaitsForEndOfFrame { get { return !mDone && mWait is WaitForEndOfFrame; } }

        /// <summary>True when what it yielded is over (not for WaitForEndOfFrame, which the end-of-frame pass handles).</summary>
        internal bool Ready
        {
            get
            {
                if (mDone || mLastStepFrame >= Time.frameCount) return false;
                if (mWait == null) return true;
                if (mWait is WaitForSeconds) return Time.time >= mResumeTime;
                if (mWait is WaitForEndOfFrame) return false;
                Coroutine other = mWait as Coroutine;
                if (other != null) return other.mDone;
                WWW www = mWait as WWW;
                if (www != null) return www.isDone;
                return true;
            }
        }

        /// <summary>Runs the routine up to its next yield.</summary>
        internal void Step()
        {
            if (mDone) return;
            mLastStepFrame = Time.frameCount;
            mWait = null;
            bool more;
            try
            {
                more = mRoutine.MoveNext();
            }
            catch (System.Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            if (mDone) return;
            if (!more)
            {
                Finish();
                return;
            }
            mWait = mRoutine.Current;
            WaitForSeconds wfs = mWait as WaitForSeconds;
            if (wfs != null) mResumeTime = Time.time + wfs.mSeconds;
            Coroutine other = mWait as Coroutine;
            if (other != null && !other.mDone) other.mWaiter = this;
        }

        void Finish()
        {
            mDone = true;
            Coroutine waiter = mWaiter;
            mWaiter = null;
            if (waiter != null && !waiter.mDone && waiter.mWait == this) waiter.Step();
        }
    }
}
