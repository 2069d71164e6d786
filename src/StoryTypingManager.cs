/*
 * Reacts to story panel messages by matching the panel's texture name against configured entries.
 * An arriving panel turns on its typing text, may schedule a request for the next resource and may
 * fire confetti; a departing panel turns the text off and cancels pending coroutines. The "Menu"
 * entry follows the paper-roll messages instead.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class TypingResource {
    public string PanelName;
    public StoryTyping Typing;
    /// <summary>
    /// Seconds before the next resource is requested automatically; a negative value disables it.
    /// </summary>
    public float PanelShowTime;
}

[System.Serializable]
public class ConfettiResource {
    public string PanelName;
    public string SoundName;
    public int UpgradeLevel;
}

public class StoryTypingManager : MonoBehaviour {
    public TypingResource[] Typings;
    public ConfettiResource[] Confetti;

    void Start() {
        Messenger.Register(typeof(MessageStoryPanelArrived), this.gameObject);
        Messenger.Register(typeof(MessageStoryPanelDepart), this.gameObject);
        Messenger.Register(typeof(MessagePaperRoll), this.gameObject);
    }

    void _StoryPanelArrived(MessageStoryPanelArrived msg) {
        foreach(TypingResource tr in Typings) {
            if (msg.Panel.ResourceName == tr.PanelName) {
                GameObjectUtils.SetActiveRecursively(tr.Typing.gameObject, true);
                // Only the first matching typing entry is used, while every matching confetti
                // entry runs.
                StartCoroutine(GoToNext(tr.PanelShowTime));
                break;
            }
        }

        foreach(ConfettiResource conf in Confetti) {
            if (msg.Panel.ResourceName == conf.PanelName) {
                StartCoroutine(RunConfetti(conf));
            }
        }
    }

    void _StoryPanelDepart(MessageStoryPanelDepart msg) {
        foreach (TypingResource tr in Typings) {
            if (msg.Panel.ResourceName == tr.PanelName) {
                // Stops every coroutine on this manager, including confetti still in its delay,
                // but only when a typing entry matches the panel.
                StopAllCoroutines();
                tr.Typing.gameObject.SetActive(false);
                break;
            }
        }
    }

    void _PaperRoll(MessagePaperRoll msg) {
        TypingResource tr = null;
        foreach(TypingResource tr2 in Typings) {
            if (tr2.PanelName == "Menu") {
                tr = tr2;
                break;
            }
        }
        if (tr != null) {
            // super simple, control the spacegirl text according to the menu visibility
            if (msg.State == MessagePaperRoll.BeginEnd.END_IN) {
                GameObjectUtils.SetActiveRecursively(tr.Typing.gameObject, true);
            } else if (msg.State == MessagePaperRoll.BeginEnd.BEGIN_OUT) {
                tr.Typing.gameObject.SetActive(false);
            }
        }
    }

    IEnumerator GoToNext(float t) {
        if (t < 0f) yield break;
        yield return new WaitForSeconds(t);
        ChapterManager.instance.RequestNextResource();
    }

    IEnumerator RunConfetti(ConfettiResource conf) {
        PowerManager.Confetti.Equip.UpgradeLevel = conf.UpgradeLevel;
        if (conf.SoundName != null) // we have an actual confetti sound element now
            AudioMixer.Play(conf.SoundName);

        yield return new WaitForSeconds(0.25f);
        // After a short delay the shared confetti object moves to the camera's x, keeping its y
        // and z, before it fires.
        Vector3 camPos = PlayAreaConstants.instance.Cam.transform.position;
        Vector3 p = GameStateManager.GameFlow.PuzzleSolvedConfetti.transform.position;
        p.x = camPos.x;

        GameStateManager.GameFlow.PuzzleSolvedConfetti.transform.position = p;

        GameStateManager.GameFlow.PuzzleSolvedConfetti.ActivateConfetti();
    }
}
