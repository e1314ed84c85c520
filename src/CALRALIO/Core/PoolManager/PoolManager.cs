using System.Collections.Generic;
using UnityEngine;

namespace CALRALIO.Core.PoolManager
{
    /// <summary>
    /// Scene registry of pools, reached through ObjectReferences.poolManager.
    /// </summary>
    public class PoolManager : MonoBehaviour
    {
        private readonly List<PoolContainerBase> poolContainers = new List<PoolContainerBase>();

        private void Awake()
        {
            ObjectReferences.poolManager = this;
        }

        /// <summary>
        /// Registers the pool and returns it.
        /// </summary>
        public PoolContainer<T> AddPoolConTainer<T>(PoolContainer<T> poolContainer) where T : IPoolObject
        {
            poolContainers.Add(poolContainer);
            return poolContainer;
        }
    }
}
