/// <summary>
/// Constructing one never dispatches it; the caller must call Send() explicitly.
/// </summary>
public class DeferredMessage : Message
{
    public DeferredMessage() : base(false) { }
}
