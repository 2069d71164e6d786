/*
 * Two collider sizes along Z, with BIG_Z as 0 and LITTLE_Z as 1.
 */
using UnityEngine;

public enum  ButtonColliderSizeZ {
   BIG_Z,
   LITTLE_Z
  }
