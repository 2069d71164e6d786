using UnityEngine;
using System.Collections;

/// <summary>
/// Singleton that reports runtime errors to the player and the log. Setting ErrorString logs the
/// error and shows it on the Display text for ShowTime seconds; a newer error replaces it.
/// </summary>
public class ErrorDialog : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake; later copies destroy themselves.
    /// </summary>
    public static ErrorDialog instance;

    /// <summary>
    /// Where the error is shown; optional.
    /// </summary>
    public GUIText Display;
    public float ShowTime = 5f;

    /// <summary>
    /// Turns on the timing logs of the web queries.
    /// </summary>
    public bool LogWebTiming = false;

    private string mErrorString = "";

    public static bool Www
    {
        get { return instance != null && instance.LogWebTiming; }
    }

    public string ErrorString
    {
        get { return mErrorString; }
        set
        {
            mErrorString = value;
            Debug.LogError("Error: " + value);
            if (Display != null)
            {
                Display.text = value;
                StopAllCoroutines();
                StartCoroutine(HideAfterShowTime());
            }
        }
    }

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
            return;
        }
        DontDestroyOnLoad(this);
    }

    IEnumerator HideAfterShowTime()
    {
        yield return new WaitForSeconds(ShowTime);
        Display.text = "";
    }
}
