/*
 * Declares the single member a pool object exposes, a bool-returning PoolIfObjectActive query.
 */
using UnityEngine;

namespace CALRALIO.Core.PoolManager
{
    public interface IPoolObject
    {
        bool PoolIfObjectActive();
    }
}
