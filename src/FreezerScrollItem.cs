/*
 * Item contract for a FreezerScrollableList that combines the sink, gray and transition interfaces
 * with members for placement, spacing, tick sound and setup.
 */
using UnityEngine;

public interface FreezerScrollItem : SinkContainer, GrayableItem, InterfaceElement, Sinkable {
   Bounds GetBounds();
   Transform ItemTx { get; }
   void PlaceAtZ( float localZ );
   void RenormalizeToInterfacePosition();
   float ItemSpacing { get; }
   bool PlayTickSound { get; }
   void AttachToList( FreezerScrollableList list );
   void CompleteItemSetup();
   bool isSetupComplete { get; }
   }
