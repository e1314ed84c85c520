/*
 * Moves one avatar between board points and keeps its card collection and progress, which it hands
 * on to an AvatarStatisticsController. MoveToPoint either starts an animated move through a
 * MoveTo3D component or schedules an instant jump. Update then watches the task field: it raises
 * OnPointReachedEvent early, near the target, and the move ends when MoveTo3D reports OnMovingStop
 * or the jump runs. A second state machine, taskCards, walks the card list under a short timer,
 * first clearing glow and then lighting the cards picked for battle. Start dereferences
 * avatarStatisticsController, so SetAvatarStatisticsController has to be called before Start runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using CALRALIO.Core;
using CALRALIO.Settings;

namespace CALRALIO 
{
    namespace MainScene 
    {
        public class AvatarController : MonoBehaviour, IGameObject
        {
            /// <summary>
            /// isWrap is true when the avatar jumped to the point and false when it arrived by
            /// animated movement.
            /// </summary>
            public delegate void AvatarControllerDelegate(AvatarController script, bool isWrap);
            /// <summary>
            /// Raised from MovingToPointFinished after prevPoint and currentPoint have already been
            /// shifted, so handlers see the new position.
            /// </summary>
            public event AvatarControllerDelegate OnChangePointFinishedEvent;
            /// <summary>
            /// Raised once per animated move, when the remaining distance first drops under 180,
            /// which is before the movement itself stops.
            /// </summary>
            public event                Action<AvatarController> OnPointReachedEvent;
            /// <summary>
            /// Raised by AddCard whenever progress is at or above fullPercentValue after the add,
            /// so each further card raises it again.
            /// </summary>
            public event       Action<AvatarController>     OnFullCardComplectEvent;
            public event Action<AvatarController> OnMedalsButtonClickEvent;

            /// <summary>
            /// Selects which movement step Update runs each frame; NONE means the avatar is idle.
            /// </summary>
            enum Task
            {
                NONE, 
                CHANGE_POSITION, 
                CHANGE_POSITION_WRAP, 
            }

            /// <summary>
            /// Two-phase glow refresh: first turn glow off card by card, then turn it on for cards
            /// selected for battle.
            /// </summary>
            enum TaskCards
            {
                NONE, 
                CARDS_GLOW_CHANGE_DISABLE, 
                CARDS_GLOW_CHANGE_ENABLE, 
            }

            [SerializeField]
            Image                                 mainModelImage;
            [SerializeField]
            Image                                 backgroundImage;





            /// <summary>
            /// Cached component lookups filled lazily by the Get methods below.
            /// </summary>
            Transform                             hashTransform;
            GameObject                            hashGameObject;
            MoveTo3D                              hashMoveTo3D;

            /// <summary>
            /// Target of the current or last requested move; it becomes currentPoint only when the
            /// move finishes.
            /// </summary>
            MoveToPointController                 movingToPoint;
            /// <summary>
            /// Holds the value of currentPoint from before the last finished move.
            /// </summary>
            MoveToPointController                 prevPoint;
            MoveToPointController                 currentPoint;

            AvatarStatisticsController            avatarStatisticsController;

            /// <summary>
            /// One-shot flag armed by MoveToPoint so OnPointReachedEvent fires only once per move.
            /// </summary>
            bool                                  pointReachedNotify                            = false;
            Task                                  task                                          = Task.NONE;
            /// <summary>
            /// Gates the glow phases: after a card changes glow, the next card waits
            /// taskCardTimerDelay seconds.
            /// </summary>
            CALRALIO_Timer                           taskCardTimer                                 = new CALRALIO_Timer();
            float                                 taskCardTimerDelay                            = 0.2f;

            TaskCards                             taskCards                                     = TaskCards.NONE;
            /// <summary>
            /// Cursor shared by both glow phases; reset to 0 when a phase ends.
            /// </summary>
            int                                   cardIndex                                     = 0;
            /// <summary>
            /// While true, a scheduled jump (CHANGE_POSITION_WRAP) is held back in Update.
            /// </summary>
            bool                                  isMoveingPaused                               = false;

            /// <summary>
            /// Progress percent each card adds; GetLeftCardsForWin divides by it, so
            /// SetPercentPerCard must give it a non-zero value first.
            /// </summary>
            int                                   percentPerCard;
            int                                   fullPercentValue                              = 100;

            public bool                           isMainPlayer;
            int                                   setId;
            /// <summary>
            /// Records that Pause stopped a running MoveTo3D, so Resume only restarts movement that
            /// Pause itself paused.
            /// </summary>
            bool                                  pausedMovement;




            /// <summary>
            /// Hides the medals button when the settings report no achievements for setId, so
            /// SetSetId has to come before Start.
            /// </summary>
            void Start()
            {
                GetMoveTo3D().OnMovingStop       += ListenerMovingStop;
                avatarStatisticsController.GetMedalsButton().OnClickEvent                       += ListenerMedalsButtonClickEvent;
                if(ObjectReferences.achievementsSettings.IfHasAchivments(setId) == false)
                {
                    avatarStatisticsController.GetMedalsButton().gameObject.SetActive(false);
                }
            }



            void Update()
            {
                if(task == Task.CHANGE_POSITION)
                {
                    if(pointReachedNotify)
                    {
                        // The 180 threshold makes the event fire while the avatar is still
                        // approaching the point.
                        if(GetMoveTo3D().GetCurrentDistance() < 180f)
                        {
                            pointReachedNotify    = false;
                            if(OnPointReachedEvent != null)
                                OnPointReachedEvent(this);
                        }
                    }
                }

                if(task == Task.CHANGE_POSITION_WRAP)
                {
                    if(isMoveingPaused == false)
                    {
                        // WrapToPoint resets the task field to NONE, so the jump happens on the
                        // first unpaused frame only.
                        WrapToPoint();
                    }
                }



                if(taskCards == TaskCards.CARDS_GLOW_CHANGE_DISABLE)
                {
                    // The end of the list switches to the enable phase and restarts the cursor at
                    // the first card.
                    if(cardIndex == GetCardsCount())
                    {
                        taskCards                 = TaskCards.CARDS_GLOW_CHANGE_ENABLE;
                        cardIndex                 = 0;
                    }
                    else
                    {
                        // Cards that need no change advance the cursor one per frame without
                        // waiting; only a real glow change starts the 0.2 s delay.
                        if(taskCardTimer.IfReady())
                        {
                            // GetCard returns null for an index past the end, which is skipped by
                            // just moving the cursor on.
                            if(GetCard(cardIndex) != null)
                                if(GetCard(cardIndex).IfGlowEnable() == true)
                                {
                                    taskCardTimer.Wait(taskCardTimerDelay);
                                    GetCard(cardIndex).DisableGlow();
                                }
                            cardIndex++;
                        }
                    }
                }
                else if(taskCards == TaskCards.CARDS_GLOW_CHANGE_ENABLE)
                {
                    // Once every card has been checked, both glow phases are done and the cards
                    // state machine goes idle.
                    if(cardIndex == GetCardsCount())
                    {
                        taskCards                 = TaskCards.NONE;
                        cardIndex                 = 0;
                    }
                    else
                    {
                        if(taskCardTimer.IfReady())
                        {
                            if(GetCard(cardIndex) != null)
                                if(GetCard(cardIndex).GetSelectedForBattle() == true)
                                {
                                    taskCardTimer.Wait(taskCardTimerDelay);
                                    GetCard(cardIndex).EnableGlow();
                                }
                            cardIndex++;
                        }
                    }
                }
            }



            /// <summary>
            /// Does nothing if MoveTo3D is already paused, so a pause made elsewhere is not claimed
            /// by pausedMovement.
            /// </summary>
            public void Pause()
            {
                if(GetMoveTo3D().IfPaused() == false)
                {
                    pausedMovement            = true;
                    GetMoveTo3D().Pause();
                }
            }



            public void Resume()
            {
                if(pausedMovement == true)
                {
                    pausedMovement            = false;
                    GetMoveTo3D().Resume();
                }
            }




            /// <summary>
            /// Sets the local position directly, then finishes the move with isWrap true.
            /// </summary>
            void WrapToPoint()
            {
                GetTransform().localPosition     = movingToPoint.GetTransform().localPosition;
                MovingToPointFinished(true);
            }



            /// <summary>
            /// Shifts the point history and clears the task field before raising the event, so a
            /// handler may start the next move at once.
            /// </summary>
            void MovingToPointFinished(bool isWrap)
            {
                prevPoint                         = currentPoint;
                currentPoint                      = movingToPoint;
                task                              = Task.NONE;

                if(OnChangePointFinishedEvent != null)
                {
                    OnChangePointFinishedEvent(this, isWrap);
                }       
            }



            /// <summary>
            /// Unlike Pause, this also blocks a pending jump and does not touch pausedMovement;
            /// MoveTo3D is paused only if its move is unfinished.
            /// </summary>
            public void PauseMovingToPoint()
            {
                isMoveingPaused                   = true;
                if(GetMoveTo3D().IfFinished() == false)
                {
                    GetMoveTo3D().Pause();
                }
            }



            /// <summary>
            /// Clears the jump block and resumes MoveTo3D whenever its move is unfinished, whether
            /// or not this class paused it.
            /// </summary>
            public void ResumeMovingToPoint()
            {
                isMoveingPaused                   = false;
                if(GetMoveTo3D().IfFinished() == false)
                {
                    GetMoveTo3D().Resume();
                }
            }



            /// <summary>
            /// Clears all selections, then picks selectCardsCount cards at random. It also starts a
            /// glow refresh after a 1 s wait, which runs even when nothing is selected.
            /// </summary>
            public void SelectCardsForBattle(int selectCardsCount)
            {
                taskCards                         = TaskCards.CARDS_GLOW_CHANGE_DISABLE;
                taskCardTimer.Wait(1);
                // update glow
                cardIndex                         = 0;
                foreach(CardController card in GetCards())
                {
                    card.SetSelectedForBattle(false);
                }

                if(selectCardsCount == 0)
                {
                    return;
                }
                if(GetCardsCount() == 0)
                {
                    return;
                }
                // When there are no more cards than requested, every card is selected and no
                // random pick is needed.
                if(GetCardsCount() <= selectCardsCount)
                {
                    foreach(CardController card in GetCards())
                    {
                        card.SetSelectedForBattle(true);
                    }
                    return;
                }

                // select
                for(int i=0; i< selectCardsCount; i++)
                {
                    // Random.Range with int arguments excludes the upper bound, so index lies in 0
                    // to count minus one.
                    int index                     = UnityEngine.Random.Range(0, GetCardsCount());
                    while(true)
                    {
                        CardController card       = GetCards()[index];
                        if(card.GetSelectedForBattle())
                        {
                            // Linear probing: a taken card moves the index forward, wrapping to 0.
                            // Example with 5 cards and index 4 taken, it tries 0 next. Because
                            // fewer cards are requested than exist, an unselected card is always
                            // found.
                            index                 = index + 1;
                            if(index == GetCardsCount())
                            {
                                index             = 0;
                            }
                        }
                        else
                        {
                            card.SetSelectedForBattle(true);
                            break;
                        }
                    }
                }
            }





            /// <summary>
            /// Only an animated move finishes here; jumps finish through WrapToPoint.
            /// </summary>
            void ListenerMovingStop(MoveTo3D script)
            {
                if(task == Task.CHANGE_POSITION)
                {
                    MovingToPointFinished(false);
                }
            }



            void ListenerMedalsButtonClickEvent()
            {
                if(OnMedalsButtonClickEvent != null)
                {
                    OnMedalsButtonClickEvent(this);
                }
            }





            /// <summary>
            /// Three modes: animate at speed 400 (wrapToPoint false), jump on the next Update, or
            /// jump inside this call when wrapImidiatly is true, which raises
            /// OnChangePointFinishedEvent before returning.
            /// </summary>
            public void MoveToPoint(MoveToPointController point, bool wrapToPoint, bool wrapImidiatly = false)
            {
                movingToPoint                     = point;
                isMoveingPaused                   = false;
                if(wrapToPoint)
                {
                    // Stops any running animated move so it cannot keep moving the avatar after
                    // the jump.
                    GetMoveTo3D().MoveToStop();
                    if(wrapImidiatly)
                    {
                        WrapToPoint();
                    }
                    else
                    {
                        task                      = Task.CHANGE_POSITION_WRAP;
                    }
                }
                else
                {
                    task                          = Task.CHANGE_POSITION;
                    pointReachedNotify            = true;
                    GetMoveTo3D().MoveToStart(movingToPoint.GetTransform().localPosition, 400f, true, false);
                }
            }






            /// <summary>
            /// Example with percentPerCard 25: the fourth card gives progress 100, which reaches
            /// fullPercentValue and raises OnFullCardComplectEvent.
            /// </summary>
            public void AddCard(CardController card)
            {
                avatarStatisticsController.AddCard(card);
                avatarStatisticsController.SetProgressValue(percentPerCard * avatarStatisticsController.GetCardsCount());

                if(percentPerCard * avatarStatisticsController.GetCardsCount() >= fullPercentValue)
                {
                    if(OnFullCardComplectEvent != null)
                        OnFullCardComplectEvent(this);
                }
            }



            /// <summary>
            /// Updates the progress bar only; dropping below full raises no event.
            /// </summary>
            public void RemoveCard(CardController card)
            {
                avatarStatisticsController.RemoveCard(card);
                avatarStatisticsController.SetProgressValue(percentPerCard * avatarStatisticsController.GetCardsCount());
            }



            public int GetCardsCount()
            {
                return avatarStatisticsController.GetCardsCount();
            }



            public bool IfFullCardComplect()
            {
                return percentPerCard * avatarStatisticsController.GetCardsCount() >= fullPercentValue;
            }



            public List<CardController> GetCards()
            {
                return avatarStatisticsController.GetCards();
            }



            /// <summary>
            /// Builds a new list on each call, so changing it does not change the avatar's cards.
            /// </summary>
            public List<CardController> GetSelectedForBattleCards()
            {
                return avatarStatisticsController.GetCards().Where(card => card.GetSelectedForBattle()).ToList();
            }



            public MoveTo3DUI GetMedalsButtonMoveTo3D()
            {
                return avatarStatisticsController.GetMedalsButtonMoveTo3D();
            }



            public ButtonScaleController GetMedalsButton()
            {
                return avatarStatisticsController.GetMedalsButton();
            }



            /// <summary>
            /// Returns null for an index at or past the end instead of throwing; a negative index
            /// still throws from the List indexer.
            /// </summary>
            public CardController GetCard(int index)
            {
                if(index >= avatarStatisticsController.GetCardsCount())
                {
                    return null;
                }
                return avatarStatisticsController.GetCards()[index];
            }



            /// <summary>
            /// Rounds up 100 / percentPerCard and subtracts the cards held. Example with 30: 100 /
            /// 30 is 3, the remainder 10 adds 1, so 4 cards are needed, and with 2 held it returns
            /// 2. The result goes negative once more cards are held than needed.
            /// </summary>
            public int GetLeftCardsForWin()
            {
                int plus                          = fullPercentValue % percentPerCard == 0 ? 0 : 1;
                return (fullPercentValue / percentPerCard) - avatarStatisticsController.GetCardsCount() + plus;
            }





            public CardController GetRandomCard()
            {
                return avatarStatisticsController.GetRandomCard();
            }



            /// <summary>
            /// Sets the same avatar sprite on this board image and on the statistics panel, which
            /// also takes the avatar colour.
            /// </summary>
            public void SetMainModelSprite(AvatarsSettings.Avatar avatar)
            {
                avatarStatisticsController.SetMainModelSprite(avatar);
                mainModelImage.sprite             = avatar.forTurnamet;
            }



            public void SetPercentPerCard(int value)
            {
                percentPerCard                    = value;
            }



            public void SetMainPlayer(bool value)
            {
                isMainPlayer                      = value;
            }



            public void SetSetId(int value)
            {
                setId                             = value;
            }



            public int GetSetId()
            {
                return setId;
            }



            public bool IfMainPlayer()
            {
                return isMainPlayer;
            }





            public void SetAvatarStatisticsController(AvatarStatisticsController value)
            {
                avatarStatisticsController        = value;
            }



            public AvatarStatisticsController GetAvatarStatisticsController()
            {
                return avatarStatisticsController;
            }





            public MoveToPointController GetPrevtPoint()
            {
                return prevPoint;
            }



            public MoveToPointController GetCurrentPoint()
            {
                return currentPoint;
            }



            public MoveToPointController GetMovingToPoint()
            {
                return movingToPoint;
            }





            /// <summary>
            /// Caches the transform on first use; the conditional both assigns and returns it.
            /// </summary>
            public Transform GetTransform()
            {
                return hashTransform            == null ? hashTransform           = transform :  hashTransform;
            }



            public GameObject GetGameObject()
            {
                return hashGameObject           == null ? hashGameObject          = gameObject : hashGameObject;
            }


            /// <summary>
            /// Finds the MoveTo3D on this object or adds one, so the subscription in Start and
            /// every movement call have a component to use.
            /// </summary>
            public MoveTo3D GetMoveTo3D()
            {
                if(hashMoveTo3D == null)
                {
                    hashMoveTo3D                  = GetComponent<MoveTo3D>();
                    if(hashMoveTo3D == null)
                    {
                        hashMoveTo3D              = GetGameObject().AddComponent<MoveTo3D>();
                    }
                }
                return hashMoveTo3D;
            }



            public GameObjectType GetGameObjectType()
            {
                return GameObjectType.AVATAR;
            }
        }
    }
}
