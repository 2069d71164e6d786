/// <summary>
/// Kinds of bank purchase, numbered from 0 in declared order, with NONE last at 9.
/// </summary>
public enum BankPurchaseType{
  EXPAND_CLUE_STORE,
  EXPAND_POWER_STORE,
  EXPAND_BANK_STORE,
  MONEY_ON_SOLVED,
  MONEY_ON_HEART,
  EARNED_INTEREST,
  ELIMINATE_CHECKING_FEE,
  ELIMINATE_CONVENIENCE_FEE,
  EXPEDITED_SERVICE,
  NONE
}
