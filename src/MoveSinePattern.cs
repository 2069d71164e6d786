using UnityEngine;

/// <summary>
/// Utility for debugging -- will move a transform according to a sine wave curve in the x, y, or z coordinate.
/// </summary>
public class MoveSinePattern : MonoBehaviour
{
    public float SineAmplitude = 0.1f;
    public int CoordinateIndex = 2;

    private Transform tx;

    void Start()
    {
        tx = transform;
    }

    void Update()
    {
        // Time.time drives the phase, so the period is 2*pi seconds whatever the frame rate.
        float sinVal = Mathf.Sin(Time.time);
        Vector3 newPos = tx.position;
        // Only the chosen axis (0 = x, 1 = y, 2 = z) is overwritten with an absolute value, so
        // that coordinate oscillates about zero.
        newPos[CoordinateIndex] = sinVal * SineAmplitude;
        tx.position = newPos;
    }
}
