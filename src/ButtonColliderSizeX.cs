/*
 * Two collider sizes along X, with BIG_X as 0 and LITTLE_X as 1.
 */
using UnityEngine;

public enum  ButtonColliderSizeX {
   BIG_X,
   LITTLE_X
  }
