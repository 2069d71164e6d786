/*
 * Types Message into a TextMesh one character at a time after an optional delay, playing a tick
 * sound whenever the visible count grows. The length of the typing comes from EligibleChars, and
 * MessageChars turns an eligible count back into a message prefix.
 */
using UnityEngine;
using System.Collections;

public class StoryTyping : MonoBehaviour {
    protected float mTypingElapsed = 0f;
    public float CharactersPerSecond;
    public string Message;
    public TextMesh Text;
    public float InitialDelay;
    public float Left;
    public float Top;
    public float OverrideHeight = float.MaxValue;
    public bool PlaySounds;

    private void Awake() {
        Text.text = string.Empty;
    }

    // Use this for initialization
    void Start() {
        PositionText();
        StartCoroutine(UpdateTyping());
    }

    private void PositionText() {
        float x = Left * Screen.width;
        float y = Top * Screen.height;

        Vector2 posHint = new Vector2(x, y);
        // OverrideHeight keeps float.MaxValue as its unset marker; any other value replaces the
        // default of 1.5 magnet depths.
        float depthHint = (PlayAreaConstants.instance.MagnetDepth * 1.5f);
        if (OverrideHeight != float.MaxValue)
            depthHint = OverrideHeight;
        Vector3 position = PlayAreaConstants.ScreenToSurface(posHint, depthHint);
        this.transform.position = position;
    }

    public float TimeToType {
        get {
            if (string.IsNullOrEmpty(Message))
                return 0f;

            // Eligible characters divided by the rate: 20 at 10 per second take 2 seconds.
            return CharPrintCount / CharactersPerSecond;
        }
    }

    public IEnumerator UpdateTyping() {
        if (InitialDelay > 0)
            yield return new WaitForSeconds(InitialDelay);

        float ttt = this.TimeToType;
        int lastChars = 0;
        while (mTypingElapsed < ttt) {
            mTypingElapsed += Time.deltaTime;
            int fullChars = CharPrintCount;
            // Truncated, so at 10 per second and 0.25 seconds elapsed two characters show.
            int curChar = (int)(mTypingElapsed * CharactersPerSecond);

            if (curChar > lastChars)
                AudioMixer.Play("QuickType");

            if (curChar >= fullChars) Text.text = this.Message;
            else Text.text = MessageChars(curChar);
            lastChars = curChar;

            yield return new WaitForEndOfFrame();
        }
        // Sets the full text even if the count on the last frame fell short.
        Text.text = this.Message;
    }
    public int CharPrintCount {
        get { return EligibleChars(this.Message); }
    }

    public string MessageChars(int eligibleCharCount) {
        if (eligibleCharCount == 0)
            return string.Empty;

        // Returns the shortest prefix whose eligible count reaches the request, or the whole
        // message if it never does; for "a b c", a request of 3 gives "a b".
        int nelig = 0;
        int len = 0;
        bool ws = false;
        foreach (char c in this.Message) {
            nelig++;
            len++;
            if (char.IsWhiteSpace(c)) {
                if (ws) nelig--;
                ws = true;
            }
            if (nelig == eligibleCharCount)
                return this.Message.Substring(0, len);
        }
        return this.Message;
    }

    public int EligibleChars(string s) {
        int nelig = 0;
        bool ws = false;
        // Every character counts except whitespace that comes after a whitespace already seen
        // anywhere earlier, so "a b c" counts a, space, b, c = 4.
        foreach (char c in s) {
            nelig++;
            if (char.IsWhiteSpace(c)) {
                if (ws) nelig--;
                ws = true;
            }
        }
        return nelig;
    }
}
