/*
 * Callbacks for the start and end of transitions into and out of a SinkAnimation, plus visibility,
 * a target Transform, sound names and sound lead times.
 */
using UnityEngine;

public interface Sinkable {
    void OnTransitionInBegin( SinkAnimation sink );
    void OnTransitionInComplete( SinkAnimation sink );
    void OnTransitionOutBegin( SinkAnimation sink );
    void OnTransitionOutComplete( SinkAnimation sink );
    bool isVisible { get; }
    Transform sinkTarget { get; }
    string InSoundName { get; }
    string OutSoundName { get; }
    float InSoundLeadTime { get; }
    float OutSoundLeadTime { get; }
    }
