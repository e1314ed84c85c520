/*
 * Base for pooled ground-signal animations. It owns two pools of signal controllers, one for line
 * prefabs and one for circle prefabs, plus a list of the signals that are currently active. Each
 * pooled controller is wired at creation so its activate and deactivate events keep that list in
 * sync and forward to the subclass hooks. Update drives every active signal unless paused.
 * Activete stores the zone size and then lets the subclass start its signals; Deactivete shuts
 * down all active signals before hiding the object.
 */
using UnityEngine;
using System.Collections.Generic;
using CALRALIO.Core.PoolManager;
using CALRALIO.Core;

namespace CALRALIO.Ground.Signals {
  /*
   * this class provides the algorithms of ground signals animation, each inherited class must override the abstract *Inherit methods
   * */
  public abstract class GroundSignalsAnimation : MonoBehaviour, IPoolObject {
    private bool isActive;
    private float zoneWidth;
    private float zoneLength;

    private Transform hashTransform;
    private GameObject hashGameObject;

    /// <summary>
    /// Holds only active signals: each one is added by its activate event and removed by its
    /// deactivate event.
    /// </summary>
    private List<GroundSignalController> groundSignalControllers;

    private PoolContainer<GroundSignalController> poolContainerGroundLineSignalControllers;
    private PoolContainer<GroundSignalController> poolContainerGroundCircleSignalControllers;

    private int signalsIncrementer = 0;

    private bool isPaused = false;

    void Awake() {
      this.groundSignalControllers = new List<GroundSignalController>();

      
      // The pools exist only after Awake, so the Get*SignalController methods must not be called
      // before it.
      this.poolContainerGroundLineSignalControllers = new PoolContainer<GroundSignalController>()
        .SetCreateObjectFunction(() => this.CreateGroundSignalController(ObjectReferences.groundSignalsManagerSettings.GetLineSignalPrefab()));

      this.poolContainerGroundCircleSignalControllers = new PoolContainer<GroundSignalController>()
        .SetCreateObjectFunction(() => this.CreateGroundSignalController(ObjectReferences.groundSignalsManagerSettings.GetCircleSignalPrefab()));
    }

    /// <summary>
    /// Instantiates the prefab under this object and subscribes the listeners exactly once per
    /// created controller, so reuse from the pool adds no extra handlers.
    /// </summary>
    private GroundSignalController CreateGroundSignalController(Transform prefabSignal) {
      GroundSignalController groundSignalController = new GroundSignalController()
        .SetSignalGameObject( CALRALIO_Helper.Instantiate(prefabSignal, this.GetTransform()) );

      // The counter gives each instance a distinct name suffix, for example "_1" and then "_2".
      groundSignalController.GetGameObject().name += "_"+ (++this.signalsIncrementer); // for debug

      groundSignalController.OnActivateAction += this.ListenerActivateAction;
      groundSignalController.OnDeactivateAction += this.ListenerDeactivateAction;
      groundSignalController.OnReduceStartedAction += this.ListenerReduceStartedAction;

      return groundSignalController;
    }

    void Update() {
      if(this.isPaused) return;
      this.UpdateInherit();

      // The loop runs backward because a signal's Update can deactivate it, and the event then
      // removes it from this list while the loop is running.
      for(int i = this.groundSignalControllers.Count - 1; i >= 0; i--) {
        this.groundSignalControllers[i].Update();
      }
    }

    /// <summary>
    /// While paused, Update returns early, so neither the subclass nor any signal advances.
    /// </summary>
    public void Pause() {
      this.isPaused = true;
      this.PauseInherit();
    }
    public void Resume() {
      this.isPaused = false;
      this.ResumeInherit();
    }

    protected float GetZoneWidth() { return this.zoneWidth; }
    protected float GetZoneLength() { return this.zoneLength; }

    /// <summary>
    /// The zone size is stored before ActiveteInherit, so subclasses that read GetZoneWidth or
    /// GetZoneLength see the new values.
    /// </summary>
    public void Activete(Vector3 position, float zoneWidth, float zoneLength) {
      this.isActive = true;
      this.zoneWidth = zoneWidth;
      this.zoneLength = zoneLength;
      this.GetGameObject().SetActive(true);
      this.GetTransform().localPosition = position;

      this.ActiveteInherit(position, zoneWidth, zoneLength);
    }

    public void Deactivete() {
      this.isActive = false;
      
      // The loop runs backward because each Deactivate removes its controller from the list
      // through ListenerDeactivateAction.
      for(int i=this.groundSignalControllers.Count-1; i>=0; i--) {
        this.groundSignalControllers[i].Deactivate();
      }

      this.GetGameObject().SetActive(false);
      this.DeactiveteInherit();
    }

    private void ListenerActivateAction(GroundSignalController groundSignalController) {
      this.groundSignalControllers.Add(groundSignalController);
      this.ListenerActivateActionInherit(groundSignalController);
    }
    private void ListenerDeactivateAction(GroundSignalController groundSignalController) {
      this.groundSignalControllers.Remove(groundSignalController);
      this.ListenerDeactivateActionInherit(groundSignalController);
    }

    private void ListenerReduceStartedAction(GroundSignalController groundSignalController) {
      this.ListenerReduceStartedActionInherit(groundSignalController);
    }

    protected GroundSignalController GetGroundLineSignalController() {
      return this.poolContainerGroundLineSignalControllers.GetObject();
    }

    protected GroundSignalController GetGroundCircleSignalController() {
      return this.poolContainerGroundCircleSignalControllers.GetObject();
    }


    public Transform GetTransform() {
      return this.hashTransform ?? (this.hashTransform = base.transform);
    }

    public GameObject GetGameObject() {
      return this.hashGameObject ?? (this.hashGameObject = base.gameObject);
    }

    /// <summary>
    /// The pool treats this object as in use until Deactivete clears isActive.
    /// </summary>
    public bool PoolIfObjectActive() {
      return this.isActive;
    }

    protected abstract void UpdateInherit();
    protected abstract void ActiveteInherit(Vector3 position, float zoneWidth, float zoneLength);
    protected abstract void DeactiveteInherit();
    protected abstract void PauseInherit();
    protected abstract void ResumeInherit();

    protected abstract void ListenerActivateActionInherit(GroundSignalController groundSignalController);
    protected abstract void ListenerDeactivateActionInherit(GroundSignalController groundSignalController);
    protected abstract void ListenerReduceStartedActionInherit(GroundSignalController groundSignalController);
  }
}
