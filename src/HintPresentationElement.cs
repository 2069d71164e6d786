/*
 * Presentation element contract extending InterfaceElement and GrayableItem; it reports its type
 * and subelement count, turns itself on and off, and reacts to activation, transition end and
 * destruction.
 */
using UnityEngine;

public interface HintPresentationElement : InterfaceElement, GrayableItem {
   PresentationElementType ElementType { get; }
   int SubelementCount { get; }
   SinkAnimation.MovementMode MoveMode { get; set; }
   bool isBusy { get; }
   void DisableElement();
   void EnableElement();
   void OnPresentationActivated();
   void OnPresentationDeactivated();
   void OnTransitionEnded( TransitionState prevState );
   void DestroyElement();
}
