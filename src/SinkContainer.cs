/// <summary>
/// Exposes a SinkAnimation and a read-write mode of type SinkAnimation.MovementMode.
/// </summary>
public interface SinkContainer {
   SinkAnimation SinkAnim { get; }
   SinkAnimation.MovementMode MoveMode { get; set; }
   }
