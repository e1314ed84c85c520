/*
 * Registers itself in ObjectReferences on Awake and builds three pools of ground-signal animation
 * components, one per animation type, each pool creating its objects as separate GameObjects under
 * one shared container. Other code fetches a typed pool through GetAnimationPoolContainer. Pause
 * and Resume reach only the active objects of the simple-circle pool.
 */
using CALRALIO.Core;
using CALRALIO.Core.PoolManager;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


namespace CALRALIO.Ground.Signals
{
  public class GroundSignalsManager : MonoBehaviour
  {
    private List<PoolContainerBase> animationPoolContainers;
    private Transform groundSignalsContainer;

    private void Awake()
    {
      ObjectReferences.groundSignalsManager = this;
      groundSignalsContainer = new GameObject("GroundSignalsContainer").transform;

      // Each pool gets AddAnimationPoolContainer<T> as its creation function, so any object a pool
      // creates is a new GameObject named after T and parented to groundSignalsContainer. That
      // container must exist before this list is built.
      animationPoolContainers = new List<PoolContainerBase>
      {
        new PoolContainer<GroundSignalsAnimation1>().SetCreateObjectFunction(AddAnimationPoolContainer<GroundSignalsAnimation1>),
        new PoolContainer<GroundSignalsAnimationSimpleCircle>().SetCreateObjectFunction(AddAnimationPoolContainer<GroundSignalsAnimationSimpleCircle>),
        new PoolContainer<GroundSignalsDefaultRandom>().SetCreateObjectFunction(AddAnimationPoolContainer<GroundSignalsDefaultRandom>)
      };
    }

    private T AddAnimationPoolContainer<T>() where T : GroundSignalsAnimation
    {
      GameObject go = new GameObject(typeof(T).Name);
      go.transform.parent = groundSignalsContainer;

      T groundAnimation = go.AddComponent<T>();

      return groundAnimation;
    }

    public PoolContainer<T> GetAnimationPoolContainer<T>() where T : IPoolObject
    {
      // OfType keeps only entries that are PoolContainer<T>, so the later cast cannot fail.
      // FirstOrDefault returns null when no pool for T was registered in Awake.
      return animationPoolContainers.OfType<PoolContainer<T>>().Select(poolContainer => (PoolContainer<T>)System.Convert.ChangeType(poolContainer, typeof(PoolContainer<T>))).FirstOrDefault();
    }

    public void Pause()
    {
      // Only the simple-circle pool is walked, so animations from the other two pools keep
      // running.
      PoolContainer<GroundSignalsAnimationSimpleCircle> poolContainer = GetAnimationPoolContainer<GroundSignalsAnimationSimpleCircle>();
      foreach (IPoolObject poolObject in poolContainer.GetAllPoolObjects())
      {
        // Inactive pooled objects are skipped and are left in whatever state they already had.
        if (poolObject.PoolIfObjectActive())
        {
          ((GroundSignalsAnimation)poolObject).Pause();
        }
      }
    }

    public void Resume()
    {
      PoolContainer<GroundSignalsAnimationSimpleCircle> poolContainer = GetAnimationPoolContainer<GroundSignalsAnimationSimpleCircle>();
      foreach (IPoolObject poolObject in poolContainer.GetAllPoolObjects())
      {
        if (poolObject.PoolIfObjectActive())
        {
          ((GroundSignalsAnimation)poolObject).Resume();
        }
      }
    }
  }
}
