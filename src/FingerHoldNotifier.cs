/// <summary>
/// Callback handed to FingerHoldable calls, receiving an untyped parameter when a hold completes.
/// </summary>
public interface FingerHoldNotifier {
    void OnHoldComplete(object Param);
}
