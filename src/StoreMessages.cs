using UnityEngine;
//Send when the store has been selected
public class MessageStoreIconSelected : Message
{
    public StoreIcon Icon;
    /// <summary>
    /// Carries the icon that was selected.
    /// </summary>
    public MessageStoreIconSelected(StoreIcon icon) : base(false)
    {
        Icon = icon;
        Send();
    }
}

public class MessageStorePurchase : Message
{
    //lets the store inventory know it time to be updated
    public EquipmentType Equipment;
    public bool NewPurchase, UpgradePurchase;
    public int PurchaseCost;

    public MessageStorePurchase(EquipmentType e, bool newPurchase, int cost) : base(false)
    {
        Equipment = e;
        NewPurchase = newPurchase;
        // Every purchase is either new or an upgrade, never both.
        UpgradePurchase = !newPurchase;
        PurchaseCost = cost;
        // The chime plays before receivers handle the message.
        AudioMixer.Play("PurchaseChime");
        Send();
    }
}

//this gets send when the script attached to the object with the storeicon
//script has finished initializing
public class MessageStoreReady : Message
{
    public MessageStoreReady() : base(true) { }
}

//send from the store input handler when the the store is opened or closed
public class MessageStoreViewChange : Message
{
    public bool Viewing; //whether the player can see the store or not
    public float ViewTime; //this is set when the store starts flicking around

    /// <summary>
    /// ViewTime stays 0 in this overload.
    /// </summary>
    public MessageStoreViewChange(bool viewing) : base(false)
    {
		Debug.Log("Store showing = " + viewing);
        Viewing = viewing;
        Send();
    }

    /// <summary>
    /// This overload also sets when the store started moving.
    /// </summary>
    public MessageStoreViewChange(bool viewing, float viewTime) : base(false)
    {
		Debug.Log("Store showing = " + viewing);
        Viewing = viewing;
        ViewTime = viewTime;
        Send();
    }
}

public class MessageStoreAvailabilityChange : Message
{
    public StoreFront Front;

    /// <summary>
    /// Carries the store front whose availability changed.
    /// </summary>
    public MessageStoreAvailabilityChange(StoreFront front) : base(false)
    {
        Front = front;
        Send();
    }
}
