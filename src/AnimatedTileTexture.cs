/*
 * Plays a sprite-sheet animation by moving the main texture's offset across a grid of columns by
 * rows cells on the shared material. Start sets the tiling scale once. The updateTiling coroutine
 * then steps a frame index, and UpdateAnimationOffset turns that index into a UV offset. The
 * Animating setter either starts the coroutine or asks it to end after its current pass, while
 * ForceStopAnimation halts it at once.
 */
using System.Collections;
using UnityEngine;


public class AnimatedTileTexture : MonoBehaviour
{
    public int columns = 2;
    public int rows = 2;
    public float framesPerSecond = 10.0f;
    public bool AutoPlay = true;
    public bool Loop = true;
    public bool InvertY = true;
    public bool PingPong;
    public int StartAnimationFrame = 0;
    public float AnimationDelay = 0;
    public float PingPongDelay = 0;
    public bool SendMessages = false;

    private int mIndex = 0;
    protected bool mAnimating;
    protected bool mAnimationShutdown = false;
    public bool Animating
    {
        set
        {
            if (value)
            {
                if (!mAnimating)
                {
                    StartAnimating();
                }
            }
            else if (mAnimating)
            {
                // This only sets a flag. The coroutine finishes its current pass, skips ping-pong,
                // and ends when its loop condition is next checked.
                mAnimationShutdown = true;
            }
        }
        get { return mAnimating; }
    }

    public int AnimationFrame
    {
        get{return mIndex;}
    }

    void Start()
    {
        Vector2 uvRepeat = new Vector2(1f / columns, 1f / rows );
        // Because sharedMaterial is used, this scale applies to every renderer sharing the
        // material; a 2 by 2 grid gives 0.5 by 0.5, or one cell.
        renderer.sharedMaterial.SetTextureScale("_MainTex", uvRepeat);

        if (AutoPlay)
        {
            StartAnimating();
        }
    }

    public bool ForceStopAnimation()
    {
        if (Animating)
        {
            // Stopping by name works because StartAnimating started the coroutine with the same
            // string.
            StopCoroutine("updateTiling");
            mAnimating = false;
            mAnimationShutdown = false;

            return true;
        }

        return false;
    }

    void StartAnimating()
    {
        StartCoroutine("updateTiling");
    }

    IEnumerator updateTiling()
    {
        mAnimating = true;
        mIndex = StartAnimationFrame;
        // Keeps an out-of-range start frame valid; in a 2 by 2 grid, 7 clamps to 3.
        mIndex = Mathf.Clamp(mIndex,0, rows*columns-1);

        do
        {
            if (SendMessages)
            {
                new MessageTileAnimationStart(this);
            }

            while (mIndex < rows * columns)
            {
                UpdateAnimationOffset();

                yield return new WaitForSeconds(1f / framesPerSecond);

                ++mIndex;
            }

            bool pingPonged = false;
            if (PingPong && mAnimationShutdown == false)
            {
                if (PingPongDelay > 0)
                {
                    yield return new WaitForSeconds(PingPongDelay);
                }

                pingPonged = true;

                // Jumps back to the last frame. The loop decrements before drawing, so the reverse
                // pass shows N-2 down to 0 and doesn't repeat the last frame.
                mIndex = rows * columns - 1;
                
                while (mIndex > 0)
                {
                    --mIndex;
                    UpdateAnimationOffset();
                    yield return new WaitForSeconds(1f / framesPerSecond);
                }
            }

            if (SendMessages)
            {
                new MessageTileAnimationComplete(this);
            }

            if (AnimationDelay > 0)
            {
                yield return new WaitForSeconds(AnimationDelay);
            }

            // After a ping-pong, frame 0 was just shown, so the next forward pass starts at 1 to
            // avoid drawing it twice.
            mIndex = pingPonged ? 1 : 0;

        } while (Loop == true && mAnimationShutdown == false);


        mAnimationShutdown = false;
        mAnimating = false;
    }

    protected void UpdateAnimationOffset()
    {
        //should always have the renderer
        Vector2 newOffset;

        if (InvertY)
        {
            // The column is the fractional part of index/columns and the row is index/columns.
            // With 2 columns, 2 rows and index 3, x is 0.5, the row is 1, and y = 1 - 2/2 = 0, so
            // rows count down from the top.
            newOffset = new Vector2((float)mIndex / columns - (mIndex / columns), 1.0f - ((float)(1 + (mIndex / columns)) / rows));
        }
        else
        {
            newOffset = new Vector2((float)mIndex / columns - (mIndex / columns), (float)(mIndex / columns) / rows);
        }

        renderer.sharedMaterial.SetTextureOffset("_MainTex", newOffset);
    }
}
