/*
 * Base for tutorial instruction buttons that pulse their scale in a loop from Start until Closing
 * is set; subclasses handle taps.
 */
using UnityEngine;
using System.Collections;

public class InstructionButton : GestureReceiver {

    public delegate bool NextReady(InstructionButton b);

    public bool Closing = false;

    // Use this for initialization
    protected virtual void Start () {
        StartCoroutine(BounceLoop());
    }

    protected void ActivateButton() {
        if (!gameObject.activeInHierarchy) {
            gameObject.SetActive(true);
        }
    }

    protected IEnumerator BounceLoop() {
        float delay = MagnetMaker.FridgeHint.InstructionBounceDelay;
        // The first wait is twice the bounce delay but at least half a second: a delay of 0.2
        // waits 0.5 s, and a delay of 1 waits 2 s.
        yield return new WaitForSeconds(Mathf.Max(.5f, delay * 2));

        while (!Closing) {
            yield return StartCoroutine(BounceMagnet(MagnetMaker.FridgeHint.FridgeInstructionBounceTime, MagnetMaker.FridgeHint.FridgeInstructionBounceAmount));
            yield return new WaitForSeconds(delay);
        }
    }

    protected virtual IEnumerator BounceMagnet(float time, float amount) {
        float t = 0f;
        Transform tx = transform;
        Vector3 scale = Vector3.one;
        while (t <= time) {
            t += Time.deltaTime;
            float s = t/time;
            if (s >= 1) {
                break;
            }
            // s rises from 0 to 1 over the first half and falls back over the second; a quarter
            // and three quarters of the time both give 0.5.
            if (s < .5f) {
                s = s*2;
            } else {
                s = 1-((s-.5f)*2);
            }
            float sFactor = MathUtils.EaseInOutQuad(s, 1, amount);
            tx.localScale = scale*sFactor;
            yield return new WaitForEndOfFrame();
        }
        // Ends at unit scale, not at whatever scale the button had before.
        tx.localScale = scale;
    }

}
