/*
 * Starts two one-second iTween tweens together: a move ten units along world x easing out, and a
 * turn about its own y by a random -30 to 29 degrees.
 */
using UnityEngine;

public class TestiTweenMoveRot : MonoBehaviour {
	void Start () {
        Vector3 moveAdd = new Vector3(10, 0, 0);
        float time = 1;
        float rot = Random.Range(-30, 30);
	
        iTween.MoveAdd(this.gameObject, iTween.Hash("amount", moveAdd, "time", time, "easetype", iTween.EaseType.easeOutCubic, "space", Space.World));
        iTween.RotateAdd(this.gameObject, iTween.Hash("y", rot, "space", Space.Self,  "time", time, "easeType", iTween.EaseType.easeInOutQuad));
    }
	
	void Update () {
	
	}
}
