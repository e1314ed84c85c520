/*
 * Simulates two teams fighting by keeping abstract health records instead of scene objects. Every
 * 4 seconds it trims or tops up each team's records so that, per type, the records and the active
 * humanoids of that type on that team together match a fixed quota. It also sums each team's
 * damage range from its records at that time. Every 0.5 seconds each record loses a random amount
 * taken from the opposing team's range. A record at or below zero health is reported to the game
 * manager as a kill and removed. The owner must call Update regularly, and Pause and Resume stop
 * and restart both timers.
 */
using CALRALIO.Core;
using CALRALIO.Humanoid;
using CALRALIO.Types.GameObjectTypes;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GameManagerAddPoints
{
  private CALRALIO_Timer makeDamageTimer;
  private float makeDamageDelay;

  private CALRALIO_Timer recalculateDamageTimer;
  private float recalculateDamageDelay;

  private int minDamageTeam1, maxDamageTeam1;
  private int minDamageTeam2, maxDamageTeam2;

  public class HumanoidInfoHolder
  {
    internal GameObjectType gameObjectType;
    internal int health;
  }

  private readonly List<HumanoidInfoHolder> humanoidInfoHolderTeam1List = new List<HumanoidInfoHolder>();
  private readonly List<HumanoidInfoHolder> humanoidInfoHolderTeam2List = new List<HumanoidInfoHolder>();

  public GameManagerAddPoints()
  {
    makeDamageDelay = 0.5f;
    recalculateDamageDelay = 4;

    makeDamageTimer = new CALRALIO_Timer().Wait(makeDamageDelay);
    // The damage timer starts with a 0.5 second wait, while the recalculation timer is created
    // without one.
    recalculateDamageTimer = new CALRALIO_Timer();
  }

  public void Update()
  {
    // Recalculation runs first in the same Update, so any damage dealt afterwards uses the ranges
    // just computed.
    RecalculateAllTeams();
    MakeDamageToAllTeams();
  }

  private void RecalculateAllTeams()
  {
    if (!recalculateDamageTimer.IfReady())
    {
      return;
    }

    recalculateDamageTimer.Wait(recalculateDamageDelay);

    // Records must be brought up to date before damage ranges are computed, because
    // RecalculateTeamDamage sums over these same lists.
    RecalculateTeam(1);
    RecalculateTeam(2);

    RecalculateTeamDamage(1);
    RecalculateTeamDamage(2);
  }

  private void RecalculateTeam(int team)
  {
    // These counters are per-team quotas, and team 2 alone gets one player slot. Each active
    // humanoid of a type lowers its quota. For example, team 1 with 2 active generals leaves
    // clonesCount at 1, so one GENERAL record is kept. More active humanoids than the quota make
    // the count negative.
    int playerCount = (team == 2 ? 1 : 0);
    int clonesCount = 3;
    int soldersCount = 8;
    int robotCount = 8;

    List<HumanoidController> list = ObjectReferences.humanoidManagerSettings.GetAllActiveHumanoidControllers();
    foreach (HumanoidController humanoidController in list)
    {
      if (humanoidController.GetTeam() != team)
      {
        continue;
      }

      switch (humanoidController.GetGameObjectType())
      {
        case GameObjectType.PLAYER:
          playerCount--;
          break;
        case GameObjectType.GENERAL:
          clonesCount--;
          break;
        case GameObjectType.SOLDER:
          soldersCount--;
          break;
        case GameObjectType.ROBOT:
        // Support robots use up the shared robot quota, but the records created for that quota are
        // always of type ROBOT.
        case GameObjectType.ROBOT_SUPPORT:
          robotCount--;
          break;
      }
    }

    ProcessHumanoidInfoHolder(GameObjectType.PLAYER, playerCount, team);
    ProcessHumanoidInfoHolder(GameObjectType.GENERAL, clonesCount, team);
    ProcessHumanoidInfoHolder(GameObjectType.SOLDER, soldersCount, team);
    ProcessHumanoidInfoHolder(GameObjectType.ROBOT, robotCount, team);
  }

  /// <summary>
  /// Makes the number of records of this type equal maxCount, or zero when maxCount is negative.
  /// With 3 records and maxCount -1, deleteCount is 4, but the loop runs out after removing all 3.
  /// Removal scans from the end, so the most recently added records go first. New records start at
  /// full health for their type.
  /// </summary>
  private void ProcessHumanoidInfoHolder(GameObjectType gameObjectType, int maxCount, int team)
  {
    List<HumanoidInfoHolder> infoHolderList = (team == 1 ? humanoidInfoHolderTeam1List : humanoidInfoHolderTeam2List);
    // Counts every existing record of the type, not only the ones that will be deleted.
    int countOfGameObjectForDeletion = infoHolderList.Count(humanoidInfoHolder => humanoidInfoHolder.gameObjectType == gameObjectType);
    if (countOfGameObjectForDeletion > maxCount)
    {
      int deleteCount = countOfGameObjectForDeletion - maxCount;
      for (int i = infoHolderList.Count - 1; i >= 0; i--)
      {
        if (deleteCount <= 0)
        {
          break;
        }

        if (infoHolderList[i].gameObjectType == gameObjectType)
        {
          infoHolderList.RemoveAt(i);
          deleteCount--;
        }
      }
    }
    else if (countOfGameObjectForDeletion < maxCount)
    {
      int counter = maxCount - countOfGameObjectForDeletion;
      for (int i = 0; i < counter; i++)
      {
        infoHolderList.Add(new HumanoidInfoHolder
        {
          gameObjectType = gameObjectType,
          health = GetHealthCount(gameObjectType)
        });
      }
    }
  }

  private int GetHealthCount(GameObjectType gameObjectType)
  {
    switch (gameObjectType)
    {
      case GameObjectType.PLAYER:
        return 30000;
      case GameObjectType.GENERAL:
        return 20000;
      case GameObjectType.SOLDER:
        return 16000;
      case GameObjectType.ROBOT:
      case GameObjectType.ROBOT_SUPPORT:
        return 15000;
    }

    // Types not listed above fall back to this health value.
    return 5000;
  }

  /// <summary>
  /// Each record adds a fixed amount to its team's damage range. For example, 1 general and 8
  /// soldiers give min 30 + 80 = 110 and max 60 + 160 = 220. An empty list gives a range of 0 to 0.
  /// </summary>
  private void RecalculateTeamDamage(int team)
  {
    List<HumanoidInfoHolder> infoHolderList = (team == 1 ? humanoidInfoHolderTeam1List : humanoidInfoHolderTeam2List);
    int min = 0;
    int max = 0;

    foreach (HumanoidInfoHolder humanoidInfoHolder in infoHolderList)
    {
      switch (humanoidInfoHolder.gameObjectType)
      {
        case GameObjectType.PLAYER:
          min += 100;
          max += 150;
          break;
        case GameObjectType.GENERAL:
          min += 30;
          max += 60;
          break;
        case GameObjectType.SOLDER:
        case GameObjectType.ROBOT:
        case GameObjectType.ROBOT_SUPPORT:
          min += 10;
          max += 20;
          break;
      }
    }

    if (team == 1)
    {
      minDamageTeam1 = min;
      maxDamageTeam1 = max;
    }
    else
    {
      minDamageTeam2 = min;
      maxDamageTeam2 = max;
    }
  }

  private void MakeDamageToAllTeams()
  {
    if (!makeDamageTimer.IfReady())
    {
      return;
    }

    makeDamageTimer.Wait(makeDamageDelay);

    MakeDamageToTeam(1);
    MakeDamageToTeam(2);
  }

  private void MakeDamageToTeam(int team)
  {
    List<HumanoidInfoHolder> infoHolderList = (team == 1 ? humanoidInfoHolderTeam1List : humanoidInfoHolderTeam2List);

    // A team takes damage from the opposing team's range, so team 1's records are hit with team
    // 2's strength and the other way round.
    int min = (team == 1 ? minDamageTeam2 : minDamageTeam1);
    int max = (team == 1 ? maxDamageTeam2 : maxDamageTeam1);

    // The loop runs backward so that RemoveAt does not shift records that have not been visited
    // yet.
    for (int i = infoHolderList.Count - 1; i >= 0; i--)
    {
      HumanoidInfoHolder htd = infoHolderList[i];
      // UnityEngine.Random.Range with ints excludes max, so the damage is from min to max-1. When
      // min and max are both 0 it returns 0 and health does not change.
      htd.health -= UnityEngine.Random.Range(min, max);
      if (htd.health <= 0)
      {
        // The team passed here is the team that lost the record.
        ObjectReferences.gameManager.KillHumanoidAddPoints(htd.gameObjectType, team, null);
        infoHolderList.RemoveAt(i);
      }
    }
  }

  public void Pause()
  {
    makeDamageTimer.Pause();
    recalculateDamageTimer.Pause();
  }

  public void Resume()
  {
    makeDamageTimer.Resume();
    recalculateDamageTimer.Resume();
  }
}
