/*
 * Two callbacks, one for when the border is filled and one for when it is cleared.
 */
using UnityEngine;

public interface MagnetBorderListener {

    void OnBorderFilled();
    void OnBorderCleared();

}
