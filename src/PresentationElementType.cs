/// <summary>
/// Four presentation element kinds, the type reported by HintPresentationElement.ElementType.
/// </summary>
public enum PresentationElementType {
   TEXT_ELEMENT,
   MAGNET_ELEMENT,
   CONTAINER_ELEMENT,
   URL_ELEMENTS
}
