// Stand-in for Unibill's UnibillState (asset-store billing package), written from its caller in
// src/ (BillingManager).

/// <summary>
/// How the biller came up: ready, or unusable.
/// </summary>
public enum UnibillState
{
    SUCCESS,
    CRITICAL_ERROR
}
