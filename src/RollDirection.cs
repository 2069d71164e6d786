/// <summary>
/// Four roll states, from ROLL_OUT at 0 to INACTIVE at 3.
/// </summary>
public enum RollDirection {
   ROLL_OUT,
   UNROLL_IN,
   ACTIVE,
   INACTIVE
   }
