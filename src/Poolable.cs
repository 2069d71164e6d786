/// <summary>
/// Contract for pooled objects, which get their pool index on allocation and are notified when
/// returned.
/// </summary>
public interface Poolable {

    void OnPoolAllocate( int poolNdx );
    void OnPoolReturn();
    int PoolIndex { get; }
    string PoolString { get; }

}
