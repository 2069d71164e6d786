/*
 * Plays Clips through Source one after another without end, starting from the first. Each
 * coroutine waits for its clip's length and for playback to stop, then starts the next index,
 * wrapping so that with three clips index 2 is followed by 0.
 */
using UnityEngine;
using System.Collections;

public class LoopingAudioTest : MonoBehaviour {

    public AudioClip[] Clips;
    public AudioSource Source;

	// Use this for initialization
	void Start () {
        if (Clips == null || Clips.Length == 0)
            return;

        StartCoroutine(LoopTheClips(0));
	}

    IEnumerator LoopTheClips(int ndx) {
        AudioClip c = Clips[ndx];
        Debug.Log("Playing " + c.name);
        Source.clip = c;
        Source.Play();
        yield return new WaitForSeconds(c.length);
        while(Source.isPlaying) {
            yield return new WaitForEndOfFrame();
        }

        int next = (ndx + 1) % Clips.Length;
        StartCoroutine(LoopTheClips(next));
    }
}
