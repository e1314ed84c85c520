/*
 * Runs the game's spell effects: it pools simple spell controllers under one scene container,
 * drives lightning spells each frame, and applies area spells to humanoids near the camera. Awake
 * builds the lists, container and pool and registers this instance in ObjectReferences, so it must
 * run before any other member is used. Lightning spells sit in one of two lists: tutorial ones
 * keep updating while paused, the rest stop. Pause and Resume flip the shared isPaused flag and
 * forward it to active pooled controllers and non-tutorial lightnings. Each lightning leaves its
 * list through its destroy event.
 */
using System.Collections.Generic;
using CALRALIO.Core;
using CALRALIO.Core.PoolManager;
using CALRALIO.Humanoid;
using CALRALIO.Spells;
using CALRALIO.Types.ModifierTypes;
using CALRALIO.Types.SpellTypes;
using UnityEngine;

public class SpellsManager : MonoBehaviour
{
    /// <summary>
    /// Pool of reusable spell controllers; new ones come from the create function set in Awake.
    /// </summary>
    private PoolContainer<SimpleSpellController> poolContainer;

    private Transform spellsContainer;
    private List<SpellLightning> spellLightningList;
    /// <summary>
    /// Lightnings created in tutorial mode; Update runs them even while paused, and Pause and
    /// Resume leave them alone.
    /// </summary>
    private List<SpellLightning> spellLightningTutorialList;

    private bool isPaused;

    private void Awake()
    {
        spellLightningList = new List<SpellLightning>();
        spellLightningTutorialList = new List<SpellLightning>();
        // A new root GameObject that serves as the parent for every pooled spell.
        spellsContainer = new GameObject { name = "SpellsContainer" }.transform;

        ObjectReferences.spellsManager = this;

        poolContainer = new PoolContainer<SimpleSpellController>()
            .SetCreateObjectFunction(
                () =>
                {
                    // Instantiates the prefab from commonSettings under the container and passes
                    // the container as the controller's default parent.
                    var simpleSpellControllerTransform = CALRALIO_Helper.Instantiate(ObjectReferences.commonSettings.GetSimpleSpellPrefab(), spellsContainer);
                    return simpleSpellControllerTransform.GetComponent<SimpleSpellController>().SetDefaultParent(spellsContainer);
                }
            );
    }

    private void Update()
    {
        // Runs before the pause check so tutorial lightnings keep moving while paused. Going
        // backward keeps the remaining indices valid if an Update removes its own entry through
        // the destroy event.
        for (var i = spellLightningTutorialList.Count - 1; i >= 0; i--)
        {
            spellLightningTutorialList[i].Update();
        }

        if (isPaused)
        {
            return;
        }

        for (var i = spellLightningList.Count - 1; i >= 0; i--)
        {
            spellLightningList[i].Update();
        }
    }

    public SimpleSpellController GetSimpleSpellController()
    {
        return poolContainer.GetObject();
    }

    public void Pause()
    {
        isPaused = true;

        // Only active pool objects are paused. The cast is needed because the pool hands back its
        // objects under a base type.
        foreach (var poolObject in poolContainer.GetAllPoolObjects())
        {
            if (poolObject.PoolIfObjectActive()) ((SimpleSpellController)poolObject).Pause();
        }

        // Only non-tutorial lightnings are paused, matching what Update skips.
        foreach (var spellLightning in spellLightningList)
        {
            spellLightning.Pause();
        }
    }

    public void Resume()
    {
        isPaused = false;

        foreach (var poolObject in poolContainer.GetAllPoolObjects())
        {
            if (poolObject.PoolIfObjectActive()) ((SimpleSpellController)poolObject).Resume();
        }

        foreach (var spellLightning in spellLightningList)
        {
            spellLightning.Resume();
        }
    }

    public void CreateSpellLightning(Vector3 position, HumanoidController humanoidController, bool isHeal, int team, bool tutorialMode = false)
    {
        var spellLightning = new SpellLightning(position, humanoidController, isHeal, team, tutorialMode);
        // Subscribing lets the lightning remove itself from whichever list holds it when it is
        // destroyed.
        spellLightning.OnDestroyEvent += ListenerSpellLightningDesroyEvent;

        if (tutorialMode)
        {
            spellLightningTutorialList.Add(spellLightning);
        }
        else
        {
            spellLightningList.Add(spellLightning);
        }
    }

    public void CreateeMassHeal(int team, bool tutorialMode)
    {
        var humanoidControllerList = ObjectReferences.humanoidManagerSettings.GetAllActiveHumanoidControllers();
        // Heals every humanoid of the caster's team within 50 units of the camera position. The
        // other area spells below use 60.
        for (var i = humanoidControllerList.Count - 1; i > -1; i--)
        {
            var humanoidController = humanoidControllerList[i];
            if (humanoidController.GetTeam() == team && ObjectReferences.cameraController.GetPosition().IfCloserToTargetThan(humanoidController.GetPosition(), 50))
            {
                // A fixed 30 points. For example, a unit on the caster's team 40 units from the
                // camera gets 30 health, a heal-wind effect, and has poison removed if it had it.
                var heal = 30;
                humanoidController.AddHealth(heal, true);
                humanoidController.CreateSpell(SpellType.HEAL_WIND);

                if (!tutorialMode)
                {
                    // Statistics are recorded only outside tutorial mode, both for the heal and
                    // for the poison removal below.
                    BattleStatisticObject.GetInstance().AddHeal(SpellType.MASS_HEAL, team, humanoidController.GetTeam(), heal,
                        humanoidController.GetHealthInPercent());
                }

                if (humanoidController.IfHasModifier(ModifierType.POISON))
                {
                    if (!tutorialMode)
                    {
                        BattleStatisticObject.GetInstance().RemoveModifier(team, humanoidController.GetTeam(), ModifierType.POISON);
                    }
                    humanoidController.RemoveModifier(ModifierType.POISON);
                }
            }
        }
    }

    public void CreateeMassPoison(int team, float lifeTime = -1)
    {
        var humanoidControllerList = ObjectReferences.humanoidManagerSettings.GetAllActiveHumanoidControllers();
        for (var i = humanoidControllerList.Count - 1; i > -1; i--)
        {
            var humanoidController = humanoidControllerList[i];
            // Targets only humanoids on other teams; a lifeTime of -1 is passed on to AddModifier
            // unchanged.
            if (humanoidController.GetTeam() != team && ObjectReferences.cameraController.GetPosition().IfCloserToTargetThan(humanoidController.GetPosition(), 60))
            {
                humanoidController.AddModifier(ModifierType.POISON, lifeTime);
            }
        }
    }

    public void CreateeMassSpeedReduce(int team, float lifeTime = -1)
    {
        var humanoidControllerList = ObjectReferences.humanoidManagerSettings.GetAllActiveHumanoidControllers();
        for (var i = humanoidControllerList.Count - 1; i > -1; i--)
        {
            var humanoidController = humanoidControllerList[i];
            if (humanoidController.GetTeam() != team && ObjectReferences.cameraController.GetPosition().IfCloserToTargetThan(humanoidController.GetPosition(), 60))
            {
                humanoidController.AddModifier(ModifierType.SPEED_REDUCE, lifeTime);
            }
        }
    }

    public void CreateeMassSpeedIncrease(int team, float lifeTime = -1)
    {
        var humanoidControllerList = ObjectReferences.humanoidManagerSettings.GetAllActiveHumanoidControllers();
        for (var i = humanoidControllerList.Count - 1; i > -1; i--)
        {
            var humanoidController = humanoidControllerList[i];
            // Targets allies. Besides the speed boost it also clears confusion.
            if (humanoidController.GetTeam() == team && ObjectReferences.cameraController.GetPosition().IfCloserToTargetThan(humanoidController.GetPosition(), 60))
            {
                humanoidController.AddModifier(ModifierType.SPEED_INCREASE, lifeTime);
                humanoidController.RemoveModifier(ModifierType.CONFUSION);
            }
        }
    }

    public void CreateeMassShieldIncrease(int team, float lifeTime = -1)
    {
        var humanoidControllerList = ObjectReferences.humanoidManagerSettings.GetAllActiveHumanoidControllers();
        for (var i = humanoidControllerList.Count - 1; i > -1; i--)
        {
            var humanoidController = humanoidControllerList[i];
            if (humanoidController.GetTeam() == team && ObjectReferences.cameraController.GetPosition().IfCloserToTargetThan(humanoidController.GetPosition(), 60))
            {
                humanoidController.AddModifier(ModifierType.SHIELD_INCREASE, lifeTime);
            }
        }
    }

    public void CreateeMassPush(Vector3 position)
    {
        // The spell is created and no reference to it is kept here.
        var spellForceMassPush = new SpellForceMassPush(position);
    }

    public void CreateeMassPull(Vector3 position, int team, bool tutorialMode)
    {
        // As with mass push, only the constructor is called and no reference is stored.
        var spellForceMassPull = new SpellForceMassPull(position, team, tutorialMode);
    }

    private void ListenerSpellLightningDesroyEvent(SpellLightning script)
    {
        // Unsubscribes first so the manager keeps no handler on a finished spell.
        script.OnDestroyEvent -= ListenerSpellLightningDesroyEvent;

        // Remove returns false when the spell is not in the main list, so the tutorial list is
        // tried only in that case.
        if (!spellLightningList.Remove(script))
        {
            spellLightningTutorialList.Remove(script);
        }
    }
}
