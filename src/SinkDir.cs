/// <summary>
/// Direction a sink animation moves items: left, right, random or chosen.
/// </summary>
public enum SinkDir {
  SINK_LEFT,
  SINK_RIGHT,
  SINK_RANDOM,
  SINK_CHOOSE
  }
