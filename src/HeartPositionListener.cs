/*
 * Listener whose callback returns an IEnumerator, so it can be run as a coroutine.
 */
using UnityEngine;
using System.Collections;

public interface HeartPositionListener {
     IEnumerator OnHeartPositionsCalculated();
}
