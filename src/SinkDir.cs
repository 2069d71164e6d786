/// <summary>
/// Direction a sink animation moves items: left, right, random or chosen, or across the surface
/// (planar) or in and out of it (vertical).
/// </summary>
public enum SinkDir {
  SINK_LEFT,
  SINK_RIGHT,
  SINK_RANDOM,
  SINK_CHOOSE,
  SINK_PLANAR,
  SINK_VERT
  }
