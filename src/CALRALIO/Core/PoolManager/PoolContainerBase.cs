namespace CALRALIO.Core.PoolManager
{
    /// <summary>
    /// Untyped base of PoolContainer&lt;T&gt;, so pools of different types fit in one list.
    /// </summary>
    public abstract class PoolContainerBase
    {
    }
}
