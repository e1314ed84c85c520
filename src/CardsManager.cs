/*
 * Runs the spell-card shop for a two-team battle. Awake fills fixed spell lists for the GENERAL
 * side and starts two timers. FixedUpdate waits for the first timer to run ShowCards once.
 * ShowCards picks two starting active cards per team, builds an active and a passive
 * CardsContainer for each team and applies the starting passive cards. After that, each check of
 * the second timer makes team 2's active container buy at random. Every purchase, whether from a
 * container event or from setup, goes through BuyCard, and the lists it records are read back
 * through GetSpellProperties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using CALRALIO.Core;
using CALRALIO.Players;
using CALRALIO.Bot;
using CALRALIO.Settings;
using CALRALIO.Humanoid;
using CALRALIO.Types;
using CALRALIO.Types.GameObjectTypes;
using CALRALIO.Types.SpellTypes;

public class CardsManager : MonoBehaviour
{
    /// <summary>
    /// The four containers stay null until ShowCards runs, which is why FixedUpdate, Pause, Resume
    /// and the FAQ methods null-check them before use.
    /// </summary>
    CardsContainer team1CardsContainerActive;
    CardsContainer team1CardsContainerPassive;
    CardsContainer team2CardsContainerActive;
    CardsContainer team2CardsContainerPassive;
    /// <summary>
    /// Per-team lists of spells already granted, kept so GetSpellProperties can hand them out. Team
    /// 1's player spells have no list here, because BuyCard sends them straight to the UI panel.
    /// </summary>
    List<SpellProperties> generalTeam1SpellProperties;
    List<SpellProperties> allHumanoidsTeam1SpellProperties;
    List<SpellProperties> playerTeam2SpellProperties;
    List<SpellProperties> generalTeam2SpellProperties;
    List<SpellProperties> allHumanoidsTeam2SpellProperties;

    /// <summary>
    /// Record of one granted spell: its type, its preparation delay, and the extra amounts a
    /// passive boost applied (for example 15 health, or 0.05 shield).
    /// </summary>
    public class SpellProperties
    {
        internal SpellType spellType;
        internal int prepareDelay;
        public int additionalIntValue;
        public float additionalFloatValue;
    }

    /// <summary>
    /// Set to null once ShowCards has run, so the card setup happens only one time.
    /// </summary>
    CALRALIO_Timer showCardsTimer = null;
    CALRALIO_Timer team2BuyCardTimer;
    /// <summary>
    /// Interval between team 2's automatic purchase attempts, re-applied every time the timer is
    /// re-armed.
    /// </summary>
    float team2BuyCardCheckDelay;
    /// <summary>
    /// These purchase tallies are only changed by BuyCard and TeamCardsContainerPassiveBuyEvent,
    /// and are read through GetPassiveCardsCount and GetActiveCardsCount.
    /// </summary>
    int team1PassiveCardsBoughtCount;
    int team2PassiveCardsBoughtCount;
    int team1ActiveCardsBoughtCount;
    int team2ActiveCardsBoughtCount;

    void Awake()
    {
        // Registers this instance in the shared references during Awake, so other components can
        // reach it from their own Start or later.
        ObjectReferences.cardsManager = this;

        generalTeam1SpellProperties = new List<SpellProperties>();
        allHumanoidsTeam1SpellProperties = new List<SpellProperties>();
        playerTeam2SpellProperties = new List<SpellProperties>();
        generalTeam2SpellProperties = new List<SpellProperties>();
        allHumanoidsTeam2SpellProperties = new List<SpellProperties>();

        // Both teams' GENERAL lists start with the same two bullet spells at prepareDelay 10.
        // Nothing in this class adds to these lists later.
        generalTeam1SpellProperties.Add(new SpellProperties //linear projectile
        {
            spellType = SpellType.FALL_FIRE_BULLET,
            prepareDelay = 10
        });
        generalTeam1SpellProperties.Add(new SpellProperties //linear projectile
        {
            spellType = SpellType.FALL_HEAL_BULLET,
            prepareDelay = 10
        });
        generalTeam2SpellProperties.Add(new SpellProperties //linear projectile
        {
            spellType = SpellType.FALL_FIRE_BULLET,
            prepareDelay = 10
        });
        generalTeam2SpellProperties.Add(new SpellProperties //linear projectile
        {
            spellType = SpellType.FALL_HEAL_BULLET,
            prepareDelay = 10
        });

        team2BuyCardCheckDelay = 1f; //seconds
        // The timer is armed here, but nothing is bought until ShowCards has created team 2's
        // active container, because FixedUpdate checks for it.
        team2BuyCardTimer = new CALRALIO_Timer().Wait(team2BuyCardCheckDelay);

        // Card setup is delayed by a Wait of 2 rather than done in Awake.
        showCardsTimer = new CALRALIO_Timer().Wait(2);
    }

    void FixedUpdate()
    {
        if (showCardsTimer != null && showCardsTimer.IfReady())
        {
            // Clearing the timer before calling ShowCards makes this branch false on every later
            // step, so the containers are built only once.
            showCardsTimer = null;
            ShowCards();
        }

        if (team2BuyCardTimer != null && team2BuyCardTimer.IfReady()
            && team2CardsContainerActive != null)
        {
            // The timer is re-armed before buying, so team 2 keeps trying at every interval of
            // team2BuyCardCheckDelay for as long as the container exists.
            team2BuyCardTimer.Wait(team2BuyCardCheckDelay);
            team2CardsContainerActive.BuyCardRandom(2);
        }
    }

    /// <summary>
    /// Builds the two teams' shops. Each team gets 8 active spell types, plus up to 2 more from
    /// battle settings. Two of them are taken out as starting cards, and the rest go into that
    /// team's active container. The two start cards go through BuyCard directly, so no container
    /// event fires and no signs are deducted for them.
    /// </summary>
    void ShowCards()
    {
        //I expect that there is not possible to show card type used for both CardsContainer
        var team1SpellProperties = new List<CardsContainer.SpellProperty> {
            new CardsContainer.SpellProperty
            {
                // All active cards start at cost 200. The buy listeners then raise the container
                // price by 100 above the cost of the card just bought.
                cost = 200,
                spellType = SpellType.MASS_POISON
            },
            new CardsContainer.SpellProperty
            {
                cost = 200,
                spellType = SpellType.MASS_HEAL
            },
            new CardsContainer.SpellProperty
            {
                cost = 200,
                spellType = SpellType.FORCE_MASS_PULL
            },
            new CardsContainer.SpellProperty
            {
                cost = 200,
                spellType = SpellType.MASS_SPEED_REDUCE
            },
            new CardsContainer.SpellProperty
            {
                cost = 200,
                spellType = SpellType.LIGHTNING_ELECTRIC
            },
            new CardsContainer.SpellProperty
            {
                cost = 200,
                spellType = SpellType.LIGHTNING_HEAL
            },
            new CardsContainer.SpellProperty
            {
                cost = 200,
                spellType = SpellType.FALL_FIRE_BULLET
            },
            new CardsContainer.SpellProperty
            {
                cost = 200,
                spellType = SpellType.FALL_HEAL_BULLET
            }
        };
        // A separate list is built for team 2 so that removing team 1's starting cards doesn't
        // change what team 2 can draw.
        var team2SpellProperties = new List<CardsContainer.SpellProperty> {
            new CardsContainer.SpellProperty
            {
                cost = 200,
                spellType = SpellType.MASS_POISON
            },
            new CardsContainer.SpellProperty
            {
                cost = 200,
                spellType = SpellType.MASS_HEAL
            },
            new CardsContainer.SpellProperty
            {
                cost = 200,
                spellType = SpellType.FORCE_MASS_PULL
            },
            new CardsContainer.SpellProperty
            {
                cost = 200,
                spellType = SpellType.MASS_SPEED_REDUCE
            },
            new CardsContainer.SpellProperty
            {
                cost = 200,
                spellType = SpellType.LIGHTNING_ELECTRIC
            },
            new CardsContainer.SpellProperty
            {
                cost = 200,
                spellType = SpellType.LIGHTNING_HEAL
            },
            new CardsContainer.SpellProperty
            {
                cost = 200,
                spellType = SpellType.FALL_FIRE_BULLET
            },
            new CardsContainer.SpellProperty
            {
                cost = 200,
                spellType = SpellType.FALL_HEAL_BULLET
            }
        };
        // The speed-increase card joins both lists only when the setting is opened and its value
        // is the exact string "true". Any other value leaves the lists at 8 cards.
        if (ObjectReferences.openableSettings.IfOpenedBattleSetting(OpenableSettings.BattleSettings.IncreaseSpeedSpell)
            && ObjectReferences.openableSettings.GetBattleSettingValue(OpenableSettings.BattleSettings.IncreaseSpeedSpell) == "true")
        {
            team1SpellProperties.Add(new CardsContainer.SpellProperty
            {
                cost = 200,
                spellType = SpellType.MASS_SPEED_INCREASE
            });
            team2SpellProperties.Add(new CardsContainer.SpellProperty
            {
                cost = 200,
                spellType = SpellType.MASS_SPEED_INCREASE
            });
        }
        // The same check is made for the shield card. With both settings on, each list has 10
        // cards before the starting cards are removed.
        if (ObjectReferences.openableSettings.IfOpenedBattleSetting(OpenableSettings.BattleSettings.IncreaseShieldSpell)
            && ObjectReferences.openableSettings.GetBattleSettingValue(OpenableSettings.BattleSettings.IncreaseShieldSpell) == "true")
        {
            team1SpellProperties.Add(new CardsContainer.SpellProperty
            {
                cost = 200,
                spellType = SpellType.MASS_SHILD_INCREASE
            });
            team2SpellProperties.Add(new CardsContainer.SpellProperty
            {
                cost = 200,
                spellType = SpellType.MASS_SHILD_INCREASE
            });
        }
        // The setting strings are parsed into SpellType. A result of SpellType.Undefined sends the
        // pick down the random path.
        var firstCardStrValue = ObjectReferences.openableSettings.GetBattleSettingValue(OpenableSettings.BattleSettings.FirstCardCustomizationLevel1);
        var firstCard = CALRALIO_Helper.ParseEnum<SpellType>(firstCardStrValue);
        var secondCardStrValue = ObjectReferences.openableSettings.GetBattleSettingValue(OpenableSettings.BattleSettings.SecondCardCustomizationLevel1);
        var secondCard = CALRALIO_Helper.ParseEnum<SpellType>(secondCardStrValue);
        CardsContainer.SpellProperty randomCard1;
        CardsContainer.SpellProperty randomCard2;
        // With no configured first card, each team draws on its own. Random.Range with int bounds
        // excludes the upper bound, so for 8 cards the index is 0 to 7, and the two teams may get
        // different cards.
        if (firstCard == SpellType.Undefined)
        {
            randomCard1 = team1SpellProperties[UnityEngine.Random.Range(0, team1SpellProperties.Count)];
            randomCard2 = team2SpellProperties[UnityEngine.Random.Range(0, team2SpellProperties.Count)];
        }
        else
        {
            // Both teams look up the same configured type. If either list lacks it, for example a
            // speed card while that setting is off, both teams fall back to random draws.
            randomCard1 = team1SpellProperties.FirstOrDefault(card => card.spellType == firstCard);
            randomCard2 = team2SpellProperties.FirstOrDefault(card => card.spellType == firstCard);
            if (randomCard1 == null
                || randomCard2 == null)
            {
                randomCard1 = team1SpellProperties[UnityEngine.Random.Range(0, team1SpellProperties.Count)];
                randomCard2 = team2SpellProperties[UnityEngine.Random.Range(0, team2SpellProperties.Count)];
            }
        }
        // Removing the first pick stops the second pick from returning the same card. It also
        // keeps the starting cards out of the container's stock.
        team1SpellProperties.Remove(randomCard1);
        team2SpellProperties.Remove(randomCard2);
        CardsContainer.SpellProperty randomCard3;
        CardsContainer.SpellProperty randomCard4;
        // The second card follows the same rules as the first, but draws from the list that has
        // already been reduced. If the second configured type equals the first, FirstOrDefault
        // finds nothing and both teams draw at random.
        if (secondCard == SpellType.Undefined)
        {
            randomCard3 = team1SpellProperties[UnityEngine.Random.Range(0, team1SpellProperties.Count)];
            randomCard4 = team2SpellProperties[UnityEngine.Random.Range(0, team2SpellProperties.Count)];
        }
        else
        {
            randomCard3 = team1SpellProperties.FirstOrDefault(card => card.spellType == secondCard);
            randomCard4 = team2SpellProperties.FirstOrDefault(card => card.spellType == secondCard);
            if (randomCard3 == null
                || randomCard4 == null)
            {
                randomCard3 = team1SpellProperties[UnityEngine.Random.Range(0, team1SpellProperties.Count)];
                randomCard4 = team2SpellProperties[UnityEngine.Random.Range(0, team2SpellProperties.Count)];
            }
        }
        // After both removals, a list of 8 leaves 6 cards for sale, and a list of 10 leaves 8.
        team1SpellProperties.Remove(randomCard3);
        team2SpellProperties.Remove(randomCard4);
        // The two starting cards use up hand slots, so the buyable count is the hand size minus 2.
        // For example, a setting of "5" gives 3. int.Parse throws if the setting isn't a whole
        // number.
        var team1Rooms = int.Parse(ObjectReferences.openableSettings.GetBattleSettingValue(OpenableSettings.BattleSettings.MaxNumberOfSpellsInHandLevel1)) - 2;
        // Only team 1's active container is built with isVisual set. Team 2 buys through the timer
        // instead of through on-screen cards.
        team1CardsContainerActive = new CardsContainer(team: 1
            , showProperty: new CardsContainer.ShowProperty
            {
                defaultPositionX = -75f,
                isVisual = true,
                showCount = 3,
                canBuyCount = team1Rooms
            }, spellProperties: team1SpellProperties);
        // Each container's buy event is wired to a listener that applies the card and then raises
        // that container's price.
        team1CardsContainerActive.OnBuyEvent += ListenerTeam1CardsContainerActiveBuyEvent;
        // The passive shop offers three boosts with up to 3 purchases. No cost is set here, so
        // these cards carry the field's default unless the container assigns one.
        team1CardsContainerPassive = new CardsContainer(1
            , new CardsContainer.ShowProperty
            {
                defaultPositionX = -46f,
                canBuyCount = 3
            }
            , spellProperties: new List<CardsContainer.SpellProperty> {
                new CardsContainer.SpellProperty
                {
                    spellType = SpellType.PASSIVE_HELTH_INCREASE,
                },
                new CardsContainer.SpellProperty
                {
                    spellType = SpellType.PASSIVE_STRENGTH_INCREASE,
                },
                new CardsContainer.SpellProperty
                {
                    spellType = SpellType.PASSIVE_SHILD_INCREASE,
                }
            });
        team1CardsContainerPassive.OnBuyEvent += ListenerTeam1CardsContainerPassiveBuyEvent;
        // Team 2's active container reuses the slot count worked out from the team 1 hand-size
        // setting.
        team2CardsContainerActive = new CardsContainer(team: 2
            , showProperty: new CardsContainer.ShowProperty
            {
                defaultPositionX = -75f,
                showCount = 3,
                canBuyCount = team1Rooms
            }, spellProperties: team2SpellProperties);
        team2CardsContainerActive.OnBuyEvent += ListenerTeam2CardsContainerActiveBuyEvent;
        team2CardsContainerPassive = new CardsContainer(2
            , new CardsContainer.ShowProperty
            {
                defaultPositionX = -46f,
                canBuyCount = 3
            }
            , spellProperties: new List<CardsContainer.SpellProperty> {
                new CardsContainer.SpellProperty
                {
                    spellType = SpellType.PASSIVE_HELTH_INCREASE,
                },
                new CardsContainer.SpellProperty
                {
                    spellType = SpellType.PASSIVE_STRENGTH_INCREASE,
                },
                new CardsContainer.SpellProperty
                {
                    spellType = SpellType.PASSIVE_SHILD_INCREASE,
                }
            });
        team2CardsContainerPassive.OnBuyEvent += ListenerTeam2CardsContainerPassiveBuyEvent;
        // The starting cards are granted as PLAYER spells. BuyCard counts them as active
        // purchases, but they skip the passive tally and the sign deduction done by
        // TeamCardsContainerPassiveBuyEvent.
        BuyCard(randomCard1.spellType, 1, GameObjectType.PLAYER);
        BuyCard(randomCard3.spellType, 1, GameObjectType.PLAYER);
        BuyCard(randomCard2.spellType, 2, GameObjectType.PLAYER);
        BuyCard(randomCard4.spellType, 2, GameObjectType.PLAYER);
        // Passive cards brought in from scene loading are applied at cost 0, so they are counted
        // as purchases but take no signs.
        foreach (var spellType in SceneLoaderObject.GetInstance().GetPassiveCards(team: 1))
        {
            TeamCardsContainerPassiveBuyEvent(1, GameObjectType.ALL_HUMANOIDS, spellType, 0);
        }
        foreach (var spellType in SceneLoaderObject.GetInstance().GetPassiveCards(team: 2))
        {
            TeamCardsContainerPassiveBuyEvent(2, GameObjectType.ALL_HUMANOIDS, spellType, 0);
        }
    }

    /// <summary>
    /// Applies one purchased spell. PLAYER spells go to team 1's spell panel, or to team 2's bot AI
    /// with a preparation delay. ALL_HUMANOIDS spells are stored and applied as boosts to every
    /// ally present at the time. Every purchase, of either kind, is then listed in the
    /// bought-spells panel.
    /// </summary>
    void BuyCard(SpellType spellType, int team, GameObjectType gameObjectType)
    {
        if (gameObjectType == GameObjectType.PLAYER)
        {
            if (team == 1)
            {
                team1ActiveCardsBoughtCount += 1;
            }
            else
            {
                team2ActiveCardsBoughtCount += 1;
            }
            // Team 1's player spell becomes a UI entry only. It isn't stored in a SpellProperties
            // list.
            if (team == 1)
            {
                ObjectReferences.bottomAnchor.GetPanelPlayerSpells().CreateNguiSpellInfoController(spellType);
            }
            else
            {
                var prepareDelay = 9; //prepareDelay was changed in 0.9 version, but cards for player are using old preparation delay, this recovers past logic
                // The delay starts at 9. MASS_POISON, MASS_SPEED_REDUCE and MASS_SPEED_INCREASE
                // raise it to 12, and MASS_SHILD_INCREASE raises it to 13. Every other listed
                // case, and any unlisted type, keeps 9. For example, buying MASS_POISON gives the
                // bot's AI a delay of 12.
                switch (spellType)
                {
                    case SpellType.FALL_FIRE_BULLET:
                        {
                            break;
                        }
                    case SpellType.FALL_HEAL_BULLET:
                        {
                            break;
                        }
                    case SpellType.MASS_POISON:
                        {
                            prepareDelay = 12;
                            break;
                        }
                    case SpellType.MASS_HEAL:
                        {
                            break;
                        }
                    case SpellType.MASS_SPEED_REDUCE:
                        {
                            prepareDelay = 12;
                            break;
                        }
                    case SpellType.MASS_SPEED_INCREASE:
                        {
                            prepareDelay = 12;
                            break;
                        }
                    case SpellType.MASS_SHILD_INCREASE:
                        {
                            prepareDelay = 13;
                            break;
                        }
                    case SpellType.LIGHTNING_ELECTRIC:
                        {
                            break;
                        }
                    case SpellType.LIGHTNING_HEAL:
                        {
                            break;
                        }
                    case SpellType.FORCE_MASS_PULL:
                        {
                            break;
                        }
                    case SpellType.FALL_ICE_BULLET:
                        {
                            break;
                        }
                    case SpellType.FALL_POISON_BULLET:
                        {
                            break;
                        }
                }
                // The spell is recorded with the same delay handed to the AI, so
                // GetSpellProperties(PLAYER, 2) reports matching values.
                playerTeam2SpellProperties.Add(new SpellProperties
                {
                    spellType = spellType,
                    prepareDelay = prepareDelay
                });
                var allies = ObjectReferences.humanoidManagerSettings.GetAllAlliesHumanoidControllers(team);
                foreach (HumanoidController ally in allies)
                {
                    // Only allies whose type is PLAYER receive the spell, and each of them is cast
                    // to BotController so its AI can learn it.
                    if (ally.GetGameObjectType() == GameObjectType.PLAYER)
                    {
                        ((BotController)(object)ally).GetPlayerAi().AddSpell(spellType, prepareDelay);
                    }
                }
            }
        }
        else if (gameObjectType == GameObjectType.ALL_HUMANOIDS)
        {
            // Each passive fills in only the field it uses: health uses the int, while shield and
            // strength use the float. Any other type stays at 0 on both.
            int additionalIntValue = 0;
            float additionalFloatValue = 0;
            switch (spellType)
            {
                case SpellType.PASSIVE_HELTH_INCREASE: {
                        additionalIntValue = 15;
                        break;
                    }
                case SpellType.PASSIVE_SHILD_INCREASE: {
                        additionalFloatValue = 0.05f;
                        break;
                    }
                case SpellType.PASSIVE_STRENGTH_INCREASE: {
                       additionalFloatValue = 0.2f;
                       break;
                   }
            }
            // Passives are stored with a fixed prepareDelay of 10 together with their boost
            // amounts, so readers of the ALL_HUMANOIDS list get both.
            var spellProperties = new SpellProperties
            {
                spellType = spellType,
                prepareDelay = 10,
                additionalIntValue = additionalIntValue,
                additionalFloatValue = additionalFloatValue
            };
            if (team == 1)
            {
                allHumanoidsTeam1SpellProperties.Add(spellProperties);
            }
            else
            {
                allHumanoidsTeam2SpellProperties.Add(spellProperties);
            }
            // Boosts go only to the allies returned at this moment. Allies added later get nothing
            // from this loop.
            var allies = ObjectReferences.humanoidManagerSettings.GetAllAlliesHumanoidControllers(team);
            if (spellType == SpellType.PASSIVE_HELTH_INCREASE)
            {
                foreach (HumanoidController ally in allies)
                {
                    // Total health is raised first and then current health by the same amount, so
                    // the ally's health fraction doesn't drop. No health popup is shown here.
                    ally.IncreaseTotalHealth(additionalIntValue);
                    ally.AddHealth(additionalIntValue, showNguiLable: false);
                }
            }
            else if (spellType == SpellType.PASSIVE_SHILD_INCREASE)
            {
                // Each shield purchase adds 0.05 per ally, so two purchases add 0.1 in total.
                foreach (HumanoidController ally in allies)
                {
                    ally.IncreaseShild(additionalFloatValue);
                }
            }
            else if (spellType == SpellType.PASSIVE_STRENGTH_INCREASE)
            {
                foreach (HumanoidController ally in allies)
                {
                    // Each strength purchase adds 0.2 per ally.
                    ally.IncreaseStrength(additionalFloatValue);
                }
            }
        }

        // The last argument marks whether the entry is a player spell or a team-wide passive, and
        // the team argument decides which side it is shown for.
        ObjectReferences.topRightAnchor.GetPanelBoughtPlayerSpells().CreateNguiSpellInfoController(spellType, team: team, isSpellForPlayer: gameObjectType == GameObjectType.PLAYER);
    }

    /// <summary>
    /// Returns the stored list itself, not a copy, so callers see later purchases. Combinations
    /// with no stored list, such as PLAYER for team 1 or a team number other than 1 or 2, get a new
    /// empty list each call.
    /// </summary>
    public List<SpellProperties> GetSpellProperties(GameObjectType gameObjectType, int team)
    {
        switch (gameObjectType)
        {
            case GameObjectType.PLAYER:
                {
                    if (team == 2) return playerTeam2SpellProperties;
                    break;
                }
            case GameObjectType.GENERAL:
                {
                    if (team == 1) return generalTeam1SpellProperties;
                    if (team == 2) return generalTeam2SpellProperties;
                    break;
                }
            case GameObjectType.ALL_HUMANOIDS:
                {
                    if (team == 1) return allHumanoidsTeam1SpellProperties;
                    if (team == 2) return allHumanoidsTeam2SpellProperties;
                    break;
                }
        }
        return new List<SpellProperties>();
    }

    /// <summary>
    /// Pauses both timers and the spell cards of team 1's active container. Team 2 has no visual
    /// cards to pause. The timer that has already been cleared is skipped.
    /// </summary>
    public void Pause()
    {
        if (team2BuyCardTimer != null)
        {
            team2BuyCardTimer.Pause();
        }
        if (showCardsTimer != null)
        {
            showCardsTimer.Pause();
        }
        if (team1CardsContainerActive != null)
        {
            foreach (var activeCard in team1CardsContainerActive.GetActiveCards())
            {
                activeCard.nguiSpellInfoController.Pause();
            }
        }
    }

    /// <summary>
    /// Mirrors Pause, touching the same timers and the same team 1 cards.
    /// </summary>
    public void Resume()
    {
        if (team2BuyCardTimer != null)
        {
            team2BuyCardTimer.Resume();
        }
        if (showCardsTimer != null)
        {
            showCardsTimer.Resume();
        }
        if (team1CardsContainerActive != null)
        {
            foreach (var activeCard in team1CardsContainerActive.GetActiveCards())
            {
                activeCard.nguiSpellInfoController.Resume();
            }
        }
    }

    /// <summary>
    /// Acts only on team 1's active cards, and does nothing before ShowCards has created the
    /// container.
    /// </summary>
    public void ShowSpellsFaqButton()
    {
        if (team1CardsContainerActive != null)
        {
            foreach (var activeCard in team1CardsContainerActive.GetActiveCards())
            {
                activeCard.nguiSpellInfoController.ShowFaqButton();
            }
        }
    }

    public void HideSpellsFaqButton()
    {
        if (team1CardsContainerActive != null)
        {
            foreach (var activeCard in team1CardsContainerActive.GetActiveCards())
            {
                activeCard.nguiSpellInfoController.HideFaqButton();
            }
        }
    }

    /// <summary>
    /// Reports tallies made by TeamCardsContainerPassiveBuyEvent, which counts every container
    /// purchase and every scene passive card, whatever their type.
    /// </summary>
    public void GetPassiveCardsCount(out int team1, out int team2)
    {
        team1 = team1PassiveCardsBoughtCount;
        team2 = team2PassiveCardsBoughtCount;
    }

    /// <summary>
    /// Reports tallies made in BuyCard's PLAYER branch, which include the four starting cards.
    /// </summary>
    public void GetActiveCardsCount(out int team1, out int team2)
    {
        team1 = team1ActiveCardsBoughtCount;
        team2 = team2ActiveCardsBoughtCount;
    }

    /// <summary>
    /// Runs when team 1's active container sells a card. The card is applied as a PLAYER spell and
    /// its cost is charged. The container price is then set to the card's cost plus 100, so a 200
    /// card passes 300.
    /// </summary>
    public void ListenerTeam1CardsContainerActiveBuyEvent(CardsContainer script
        , CardsContainer.Card card)
    {
        TeamCardsContainerPassiveBuyEvent(1
            , GameObjectType.PLAYER
            , card.spellType
            , card.cost);
        team1CardsContainerActive.UpdateSpellsPrice(card.cost + 100);
    }

    /// <summary>
    /// Applies the bought passive to all of team 1's allies, charges its cost, and passes the
    /// card's cost plus 100 as the new passive price.
    /// </summary>
    public void ListenerTeam1CardsContainerPassiveBuyEvent(CardsContainer script
        , CardsContainer.Card card)
    {
        TeamCardsContainerPassiveBuyEvent(1
            , GameObjectType.ALL_HUMANOIDS
            , card.spellType
            , card.cost);
        team1CardsContainerPassive.UpdateSpellsPrice(card.cost + 100);
    }

    /// <summary>
    /// Team 2 counterpart of the active listener. It also handles purchases made by the
    /// timer-driven BuyCardRandom.
    /// </summary>
    public void ListenerTeam2CardsContainerActiveBuyEvent(CardsContainer script
        , CardsContainer.Card card)
    {
        TeamCardsContainerPassiveBuyEvent(2
            , GameObjectType.PLAYER
            , card.spellType
            , card.cost);
        team2CardsContainerActive.UpdateSpellsPrice(card.cost + 100);
    }

    /// <summary>
    /// Team 2 counterpart of the passive listener, with the same cost-plus-100 price step.
    /// </summary>
    public void ListenerTeam2CardsContainerPassiveBuyEvent(CardsContainer script
        , CardsContainer.Card card)
    {
        TeamCardsContainerPassiveBuyEvent(2
            , GameObjectType.ALL_HUMANOIDS
            , card.spellType
            , card.cost);
        team2CardsContainerPassive.UpdateSpellsPrice(card.cost + 100);
    }

    /// <summary>
    /// Shared path for every container purchase and every scene passive card. It adds to the team's
    /// passive tally, applies the spell through BuyCard, and then reduces the team's sign panel by
    /// the cost. A cost of 0 leaves the signs unchanged.
    /// </summary>
    void TeamCardsContainerPassiveBuyEvent(int team
        , GameObjectType gameObjectType
        , SpellType spellType
        , int cost)
    {
        //count cards
        if (team == 1)
        {
            team1PassiveCardsBoughtCount += 1;
        }
        else
        {
            team2PassiveCardsBoughtCount += 1;
        }

        BuyCard(spellType, team, gameObjectType);

        //сделано сознательное решение не использовать манеджер
        ObjectReferences.topRightAnchor.GetSignsPanel().ReduceValue(team, cost);
    }
}
