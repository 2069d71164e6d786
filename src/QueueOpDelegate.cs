/// <summary>
/// Queue operation delegate that takes one untyped object and returns nothing.
/// </summary>
public delegate void QueueOpDelegate( object obj );
