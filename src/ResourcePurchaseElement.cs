using UnityEngine;

/// <summary>
/// Tap area over a resource counter on the fridge (clue power, coins, hearts). A tap opens the
/// matching purchase offer when the game allows it; the area follows the counter through
/// ResizeCollider.
/// </summary>
public abstract class ResourcePurchaseElement : GestureReceiver
{
    /// <summary>
    /// The tap area; taken from this object when not set.
    /// </summary>
    public BoxCollider Collide;

    protected virtual void Awake()
    {
        if (Collide == null) {
            Collide = GetComponent<BoxCollider>();
        }
    }

    /// <summary>
    /// Whether the offer may open now.
    /// </summary>
    public abstract bool canShow { get; }

    /// <summary>
    /// Whether the offer is already on screen.
    /// </summary>
    public abstract bool isShowing { get; }

    /// <summary>
    /// Fits the tap area to the counter it covers.
    /// </summary>
    public abstract void ResizeCollider();

    /// <summary>
    /// Opens the offer.
    /// </summary>
    public abstract void Show();
}
