using UnityEngine;

/**
 * Message class for when the game thinks it wants coins, soliciting a response from coin
 * providers 
 * */
public class MessageBuyCoins : Message
{
    public string Cost;
    public int Coins;

    /// <summary>
    /// Cost is text and Coins is the amount; the message is sent once both are set.
    /// </summary>
    public MessageBuyCoins(string cost, int coins) : base(false)
    {
        Cost = cost;
        Coins = coins;

        Send();
    }
}

/**
 * Message class for when coins are actually bought by the user
 * */
public class MessageCoinsBought : Message
{
    public int Coins;

    /// <summary>
    /// Coins is the number of coins bought.
    /// </summary>
    public MessageCoinsBought(int coins) : base(false)
    {
        Coins = coins;
        Send();
    }
}

public class MessageCoinPurchaseError : Message
{
    public int Coins;

    public MessageCoinPurchaseError(int coins) : base(false)
    {
        Coins = coins;
        Send();
    }
}
