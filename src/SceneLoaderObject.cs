using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using CALRALIO.MainScene;
using CALRALIO.Types.SpellTypes;

/// <summary>
/// Scene names and what one scene hands to the next: where the load came from, the two sets of a
/// battle and the passive cards each team takes into it. Kept for the whole run.
/// </summary>
public class SceneLoaderObject
{
    private static SceneLoaderObject instance;

    public string mainMenuSceneName = "MainMenu";
    public string tournamentSceneName = "Main";
    public string battleSceneName = "Battle";

    /// <summary>
    /// The scene that was loaded when the last load started.
    /// </summary>
    public string prevSceneName;
    public bool loadTurnamentSceneFromQuickMatch;
    public bool loadBattleSceneFromTurnament;
    public int allySet;
    public int oppositeSet;

    private readonly Dictionary<int, List<SpellType>> passiveCards = new Dictionary<int, List<SpellType>>();

    public static SceneLoaderObject GetInstance()
    {
        return instance ?? (instance = new SceneLoaderObject());
    }

    public void LoadMainMenuScene()
    {
        prevSceneName = Application.loadedLevelName;
    }

    public void LoadTurnamentScene(bool fromQuickMatch)
    {
        prevSceneName = Application.loadedLevelName;
        loadTurnamentSceneFromQuickMatch = fromQuickMatch;
    }

    /// <summary>
    /// A battle that does not come from the tournament takes no passive cards.
    /// </summary>
    public void LoadBattleScene(bool fromTurnament, int allySet, int oppositeSet)
    {
        prevSceneName = Application.loadedLevelName;
        loadBattleSceneFromTurnament = fromTurnament;
        this.allySet = allySet;
        this.oppositeSet = oppositeSet;
        if (!fromTurnament)
        {
            passiveCards.Clear();
        }
    }

    public bool IfBattleScene()
    {
        return Application.loadedLevelName == battleSceneName;
    }

    public bool IfTurnamentScene()
    {
        return Application.loadedLevelName == tournamentSceneName;
    }

    public void RememberPassiveCards(int team, List<CardController> cards)
    {
        passiveCards[team] = cards.Select(card => card.GetSpellType()).ToList();
    }

    /// <summary>
    /// The spell types remembered for the team; empty when none were.
    /// </summary>
    public List<SpellType> GetPassiveCards(int team)
    {
        List<SpellType> spellTypes;
        return passiveCards.TryGetValue(team, out spellTypes) ? new List<SpellType>(spellTypes) : new List<SpellType>();
    }
}
