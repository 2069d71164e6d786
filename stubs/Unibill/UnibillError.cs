// Stand-in for Unibill's UnibillError (asset-store billing package), written from its caller in
// src/ (BillingManager), with the errors this stand-in reports.

/// <summary>
/// Why billing failed: the inventory resource is missing, or there is no store to pay in.
/// </summary>
public enum UnibillError
{
    INVENTORY_MISSING,
    BILLING_UNAVAILABLE
}
