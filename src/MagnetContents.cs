/*
 * Contract for a magnet's contents: text, bounds, gray flag, parent magnet link, and alignment
 * against a MagnetBehavior with an override flag.
 */
using UnityEngine;


public interface MagnetContents {
   Bounds GetBounds();
   void InitializePosition( Vector3 parentPos );
   void SetParent( MagnetController mag );
   string text { get; set; }
   void AlignContents( MagnetBehavior mag, TextAnchor align, 
                       bool overrideAlignment );
   MagnetController magnet { get; }
   bool GrayedOut { get; set; }
   }
