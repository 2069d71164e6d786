using UnityEngine;

/// <summary>
/// Bank introduction settings: the coins given with the introduction of the bank, once per
/// chapter (StoreFrontAccountant counts them into the game's total money).
/// </summary>
public class BankIntroFlow : MonoBehaviour
{
    public int MoneyToAdd = 100;
}
