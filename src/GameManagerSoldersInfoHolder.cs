/*
 * Chooses which humanoid type a team should spawn next. SoldersInfoHolder counts the types already
 * present, then builds weighted candidates with per-type caps. In death-match mode it picks one
 * candidate uniformly and accepts it only with that candidate's percent chance. Otherwise it adds
 * a weight-100 filler entry and picks by cumulative weight. The static factories create holders
 * for team 1 and team 2.
 */
using CALRALIO.Types.GameObjectTypes;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GameManagerSoldersInfoHolder
{
  private class CreateChances
  {
    internal GameObjectType gameObjectType;
    internal int chance;
  }

  public class SoldersInfoHolder
  {
    internal int team;
    internal bool isDeathMatch;

    public GameObjectType GetNewGameObjectType(List<GameObjectType> existsGameObjectTypesList, MoveToPointActionTypes moveToPointActionTypes, bool canCreatePlayer)
    {
      // Team 1 starts with one player already counted, so PLAYER can never become a candidate for
      // team 1.
      int playerCount = (team == 1 ? 1 : 0);
      int generalCount = 0;
      int soldersCount = 0;
      int robotCount = 0;
      int robotSupportCount = 0;
      foreach (GameObjectType gameObjectType in existsGameObjectTypesList)
      {
        switch (gameObjectType)
        {
          case GameObjectType.PLAYER:
            playerCount += 1;
            break;
          case GameObjectType.GENERAL:
            generalCount += 1;
            break;
          case GameObjectType.SOLDER:
            soldersCount += 1;
            break;
          case GameObjectType.ROBOT:
            robotCount += 1;
            break;
          case GameObjectType.ROBOT_SUPPORT:
            robotSupportCount += 1;
            break;
        }
      }

      // In death match a team with no player gets one right away when allowed. If not allowed, the
      // player is treated as present so that PLAYER is not offered as a weighted candidate.
      if (playerCount == 0 && isDeathMatch)
      {
        if (canCreatePlayer)
        {
          return GameObjectType.PLAYER;
        }

        playerCount = 1;
      }

      List<CreateChances> createChancesList = new List<CreateChances>();

      if (playerCount == 0 && generalCount < 2)
      {
        createChancesList.Add(new CreateChances
        {
          gameObjectType = GameObjectType.PLAYER,
          chance = 100
        });
      }

      // Generals are offered only while there are fewer than 2 soldiers. The weight is 20 when
      // there is neither a player nor a general, 10 when there is exactly one of them, and nothing
      // otherwise.
      if (soldersCount < 2)
      {
        if (playerCount == 0 && generalCount == 0)
        {
          if (generalCount == 0)
          {
            createChancesList.Add(new CreateChances
            {
              gameObjectType = GameObjectType.GENERAL,
              chance = 20
            });
          }
          else if (generalCount == 1)
          {
            createChancesList.Add(new CreateChances
            {
              gameObjectType = GameObjectType.GENERAL,
              chance = 10
            });
          }
        }
        else if ((playerCount == 1 && generalCount == 0) ||
                 (playerCount == 0 && generalCount == 1))
        {
          createChancesList.Add(new CreateChances
          {
            gameObjectType = GameObjectType.GENERAL,
            chance = 10
          });
        }
      }

      // A soldier gets weight 60 when there are none. With one soldier it gets 30, but only when
      // there is no general, or one general and no player.
      if (soldersCount < 2)
      {
        if (soldersCount == 0)
        {
          createChancesList.Add(new CreateChances
          {
            gameObjectType = GameObjectType.SOLDER,
            chance = 60
          });
        }
        else if (generalCount == 0 ||  
                (generalCount == 1 && playerCount == 0))
        { 
          createChancesList.Add(new CreateChances
          {
            gameObjectType = GameObjectType.SOLDER,
            chance = 30
          });
        }
      }

      // Robots and support robots share a cap of 3. Support robots are offered only while there
      // are fewer than 2 of them.
      if ((robotCount + robotSupportCount) < 3)
      {
        if (robotSupportCount < 2)
        {
          createChancesList.Add(new CreateChances
          {
            gameObjectType = GameObjectType.ROBOT_SUPPORT,
            chance = 40
          });
        }

        createChancesList.Add(new CreateChances
        {
          gameObjectType = GameObjectType.ROBOT,
          chance = 40
        });
      }

      if (isDeathMatch)
      {
        if (createChancesList.Count == 0)
        {
          return GameObjectType.NONE;
        }

        // Each candidate owns a slot of 100 values. With 3 candidates randomValue is 0..299, and a
        // value of 250 gives index 2 and yy 50. If that candidate has a chance of 40, the result
        // is NONE.
        int randomValue = Random.Range(0, createChancesList.Count * 100);
        int index = randomValue / 100;
        int yy = randomValue % 100;
        CreateChances createChance = createChancesList[index];
        if (yy < createChance.chance)
        {
          return createChance.gameObjectType;
        }

        return GameObjectType.NONE;
      }
        
      // This filler entry has the default enum type and weight 100, so the non-death-match pick
      // can return it.
      createChancesList.Add(new CreateChances
      {
        chance = 100
      });

      // Example: PLAYER 100, SOLDER 60 and the filler 100 give a sum of 260 and rnd 0..259. rnd
      // 0..100 picks PLAYER, 101..160 picks SOLDER, and the rest picks the filler.
      int sum = createChancesList.Sum(createChance => createChance.chance);
      int rnd = Random.Range(0, sum);
      int tmpChance = 0;

      foreach (CreateChances createChance in createChancesList)
      {
        tmpChance += createChance.chance;
        if (createChance.chance > 0 && rnd <= tmpChance)
        {
          return createChance.gameObjectType;
        }
      }

      return GameObjectType.NONE;
    }
  }

  public static SoldersInfoHolder GetAllySoldersInfoHolder(bool isDeathMatch)
  {
    return new SoldersInfoHolder
    {
      team = 1,
      isDeathMatch = isDeathMatch
    };
  }

  public static SoldersInfoHolder GetOppositeSoldersInfoHolder(bool isDeathMatch)
  {
    return new SoldersInfoHolder
    {
      team = 2,
      isDeathMatch = isDeathMatch
    };
  }
}
