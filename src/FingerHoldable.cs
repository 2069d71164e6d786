/*
 * Hold and tap contract whose calls each take the FingerHoldNotifier, and which also exposes a
 * Collider.
 */
using UnityEngine;

public interface FingerHoldable {
    bool BeginHold( FingerHoldNotifier notifier );
    void EndHold( FingerHoldNotifier notifier, bool fingerDown );
    bool Tap( FingerHoldNotifier notifier );
    bool IsTapped();
    Collider _Collider { get; }
}
