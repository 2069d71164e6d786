/*
 * Purchase request, not-ready, completion, cancellation and failure messages; the request carries
 * a product id, the outcomes carry the item, and failure also carries the error text.
 */
using UnityEngine;

public class MessageRmtPurchaseRequest : Message
{
    public string ProductId;
    public MessageRmtPurchaseRequest(string id) : base(false)
    {
        ProductId = id;
        Send();
    }
}

public class MessageRmtNotReady : Message
{
    /// <summary>
    /// It has no payload, so it is dispatched from the base constructor rather than by calling
    /// Send().
    /// </summary>
    public MessageRmtNotReady() : base(true) { }
}

public class MessageRmtPurchaseComplete : Message
{
    public PurchasableItem Item;

    public MessageRmtPurchaseComplete(PurchasableItem i) : base (false)
    {
        Item = i;
        Send();
    }
}

public class MessageRmtPurchaseCancelled : Message
{
    public PurchasableItem Item;

    public MessageRmtPurchaseCancelled(PurchasableItem i) : base(false)
    {
        Item = i;
        Send();
    }
}

public class MessageRmtPurchaseFailed : Message
{
    public PurchasableItem Item;
    public string Error;

    public MessageRmtPurchaseFailed(PurchasableItem i, string errorString) : base (false)
    {
        Item = i;
        Error = errorString;
        Send();
    }
} 
