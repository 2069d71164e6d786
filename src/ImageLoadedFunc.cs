/// <summary>
/// Callback that receives the search object, an untyped parameter and an error string.
/// </summary>
public delegate void ImageLoadedFunc( JsonBingImageSearch search, object p, string error );
