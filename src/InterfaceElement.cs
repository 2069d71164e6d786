/*
 * Contract for position and transition, plus the TransitionCapacity and TransitionState enums its
 * members use; IDLE is the default state.
 */
using UnityEngine;

public interface InterfaceElement {
    Vector3 interfacePos { get; }
    TransitionCapacity transitCaps { get; }
    bool inTransition { get; }
    TransitionState transitState { get; set; }
}

public enum TransitionCapacity { DYNAMIC, FIXED }
public enum TransitionState { IDLE, TRANSIT_IN, TRANSIT_OUT }
