/*
 * Loops forever, starting a two-second iTween value tween on this object and stopping it after a
 * random 0.01 to 0.25 seconds, then doing the same with a second tween. A message is printed when
 * a tween was stopped before its onupdate callback ever ran. The hit flags are cleared at the
 * start of each round and set by the callbacks.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// This is a test script used to verify that we could indeed cancel ITween instances / stop
/// them for verifying no errors with respect to overlaps.
/// </summary>
public class TestITween : MonoBehaviour
{
    bool hit0 = false;
    bool hit1 = false;

    IEnumerator Start()
    {
        hit0 = false;
        hit1 = false;

        while (true)
        {
            hit0 = false;
            hit1 = false;
            
            // iTween calls the onupdate method by name on this object, which is how UpdateValueTo0
            // sets hit0.
            iTween.ValueTo(gameObject, iTween.Hash(
                "from", 0,
                "to", 1,
                "time", 2.0f,
                "easetype", iTween.EaseType.easeInOutQuad,
                "onupdate", "UpdateValueTo0"
            ));

            yield return new WaitForSeconds(Random.Range(0.01f, 0.25f));
            iTween.Stop(gameObject);

            iTween.ValueTo(gameObject, iTween.Hash(
                "from", 100,
                "to", 200,
                "time", 2.0f,
                "easetype", iTween.EaseType.easeInOutQuad,
                "onupdate", "UpdateValueTo1"
            ));

            yield return new WaitForSeconds(Random.Range(0.01f, 0.25f));
            iTween.Stop(gameObject);

            // A missing flag means no update callback ran during the random wait before Stop.
            if (!hit0) { print("0 stopped prematurely"); }
            if (!hit1) { print("1 stopped prematurely"); }
        }
    }

    void UpdateValueTo(float f)
    {
        print("" + f);
    }

    void UpdateValueTo0(float f)
    {
        hit0 = true;
    }

    void UpdateValueTo1(float f)
    {
        hit1 = true;
    }

    void UpdateMove0(int i)
    {
        hit0 = true;
    }

    void UpdateMove1(int i)
    {
        hit1 = true;
    }
}
