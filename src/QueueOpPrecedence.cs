/*
 * Wraps an int as a precedence level that compares by its value through relational operators and
 * is built implicitly from any int, so LOW, MEDIUM and HIGH (0, 1, 2) convert on assignment.
 */
using UnityEngine;
public struct QueueOpPrecedence
{
  /// <summary>
  /// Has no initializer, so it holds the default 0.
  /// </summary>
  public static readonly int LOW;
  public static readonly int MEDIUM = 1;
  public static readonly int HIGH = 2;

  private int InternalValue { get; set; }

  public override bool Equals(object obj)
  {
    // A boxed int or null fails this test, so it is never equal, even with the same number.
    if (!(obj is QueueOpPrecedence)) return false;
    return ((QueueOpPrecedence)obj).InternalValue.Equals(InternalValue);
  }
  
  public override int GetHashCode()
  {
    return base.GetHashCode ();
  }

  public static bool operator > (QueueOpPrecedence left, QueueOpPrecedence right)
  {
    return left.InternalValue > right.InternalValue;
  }

  public static bool operator >= (QueueOpPrecedence left, QueueOpPrecedence right)
  {
    return left.InternalValue >= right.InternalValue;
  }
  
  public static bool operator < (QueueOpPrecedence left, QueueOpPrecedence right)
  {
    return left.InternalValue < right.InternalValue;
  }

  public static bool operator <= (QueueOpPrecedence left, QueueOpPrecedence right)
  {
    return left.InternalValue <= right.InternalValue;
  }

  public static implicit operator QueueOpPrecedence (int otherType)
  {
    // There is no range check, so a value such as 7 or -1 is accepted and ordered by its raw
    // value.
    return new QueueOpPrecedence{InternalValue=otherType};
  }
}
