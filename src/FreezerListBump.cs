/*
 * Nudges a scrollable list by a fixed distance after a delay, once or repeatedly. The static Bump
 * method adds this component to the list's own GameObject and sets its fields. Start then
 * registers for swipe and guess messages and launches the coroutine. Destroying the component,
 * whether when the loop ends, on a swipe or on a correct guess, stops the coroutine with it.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// This type encapsulates the automatic bump-in-and-back of lists that indicates scrolling is possible.
/// The bump is canceled when the player swipes or makes a correct guess.
/// </summary>
public class FreezerListBump : MonoBehaviour {
	public FreezerScrollableList Target;
	public float BumpDistance;
	public float BumpWaitTime;
	public bool Repeat = false;
	/// <summary>
	/// Values at or below zero keep repeats on BumpWaitTime; e.g. wait 2 with this at 0.5 bumps at
	/// 2, 2.5 and 3 seconds.
	/// </summary>
	public float SubsequentBumpWaitTime = -1f;

    void Start() {
        Messenger.Register(typeof(MessageFreezerSwiped), this.gameObject);
        Messenger.Register(typeof(MessagePlayerGuess), this.gameObject);

        if (Target) {
			StartCoroutine(DoBump ());
		}
	}

	System.Collections.IEnumerator DoBump() {
		float waitTime = this.BumpWaitTime;
		// With Repeat false the body runs once, one bump and then self-destruction; with Repeat
		// true it loops until the component is destroyed.
		do {
			yield return new WaitForSeconds(waitTime);
			Target.ScrollAdd(BumpDistance);
			if (SubsequentBumpWaitTime > 0f) {
				waitTime = SubsequentBumpWaitTime;
			}
		} while (Repeat == true);
		MonoBehaviour.Destroy(this);
		yield break;
	}

    private void _FreezerSwiped(MessageFreezerSwiped msg) {
        GameObject.Destroy(this);
    }
    private void _PlayerGuess(MessagePlayerGuess msg) {
        if (msg.Correct) {
            GameObject.Destroy(this);
        }
    }

    /// <summary>
    /// Leaves SubsequentBumpWaitTime at its default, so repeats reuse the first wait; Start runs
    /// after this returns, so the fields set here are in place when the coroutine begins.
    /// </summary>
    public static FreezerListBump Bump(FreezerScrollableList list, float worldDist, float wait, bool repeat = false)
    {
        if (!list.isActive)
        {
            Debug.LogWarning("Bumping list when the list is not active");
        }
		FreezerListBump component = list.gameObject.AddComponent<FreezerListBump>();
		component.Target = list;
		component.BumpDistance = worldDist;
		component.BumpWaitTime = wait;
		component.Repeat = repeat;
		return component;
	}
}
