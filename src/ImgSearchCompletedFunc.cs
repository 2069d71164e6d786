/// <summary>
/// Same signature as ImageLoadedFunc: the search object, an untyped parameter and an error string.
/// </summary>
public delegate void ImgSearchCompletedFunc( JsonBingImageSearch search, object p, string error );
