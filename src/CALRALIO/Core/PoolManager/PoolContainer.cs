using System;
using System.Collections.Generic;
using System.Linq;

namespace CALRALIO.Core.PoolManager
{
    /// <summary>
    /// Pool of reusable objects. GetObject hands back an object that is no longer active
    /// (PoolIfObjectActive false) and creates a new one with the create function only when all
    /// are in use. The caller activates what it gets.
    /// </summary>
    public class PoolContainer<T> : PoolContainerBase where T : IPoolObject
    {
        private readonly List<T> poolObjects = new List<T>();
        private Func<T> createObjectFunction;

        public PoolContainer<T> SetCreateObjectFunction(Func<T> createObjectFunction)
        {
            this.createObjectFunction = createObjectFunction;
            return this;
        }

        public T GetObject()
        {
            foreach (T poolObject in poolObjects)
            {
                if (!poolObject.PoolIfObjectActive())
                {
                    return poolObject;
                }
            }
            T newObject = createObjectFunction();
            poolObjects.Add(newObject);
            return newObject;
        }

        /// <summary>
        /// Every object of the pool, active or not, as IPoolObject.
        /// </summary>
        public List<IPoolObject> GetAllPoolObjects()
        {
            return poolObjects.Cast<IPoolObject>().ToList();
        }
    }
}
