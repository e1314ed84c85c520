/*
 * Shows one avatar's cards and progress in the UI. It owns the list of CardController objects,
 * places each card in a row under cardsPanel at 36 units per slot, and slides the panel left once
 * the row grows long. AvatarController calls AddCard or RemoveCard and then SetProgressValue with
 * the new percent. The list is created in Awake, so card methods need Awake to have run. CompareTo
 * lets a list of these panels be sorted by card count.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CALRALIO.Settings;

namespace CALRALIO 
{
    namespace MainScene 
    {
        public class AvatarStatisticsController : MonoBehaviour, IComparable<AvatarStatisticsController>
        {
            [SerializeField]
            Text                                  progressLable;
            [SerializeField]
            Image                                 mainModelImage;
            [SerializeField]
            Image                                 progressbarFrontend;
            [SerializeField]
            RectTransform                         cardsPanel;
            [SerializeField]
            ButtonScaleController                 medalsButton;


            RectTransform hashRectTransform;
            GameObject hashGameObject;
            MoveTo3DUI hashMoveTo3D;

            /// <summary>
            /// GetCards returns this list itself, so callers share it and see later adds and
            /// removes.
            /// </summary>
            List<CardController> cardControllerList;





            void Awake()
            {
                cardControllerList                = new List<CardController>();
            }



            public void SetMainModelSprite(AvatarsSettings.Avatar avatar)
            {
                mainModelImage.sprite             = avatar.forTurnamet;
                progressbarFrontend.color         = avatar.color;
            }



            /// <summary>
            /// The value is a percent of 100. Example: 75 sets the fill to 0.75 and the label to
            /// "75 / 100"; the label shows the raw value even above 100.
            /// </summary>
            public void SetProgressValue(int value)
            {
                progressbarFrontend.fillAmount    = value / 100f;
                progressLable.text                = value + " / " + 100;
            }



            public int GetCardsCount()
            {
                return cardControllerList.Count;
            }



            public List<CardController> GetCards()
            {
                return cardControllerList;
            }



            /// <summary>
            /// The shift uses the count before the add. Example with 10 cards already held: x = 170
            /// - (10 - 8) * 26.8 = 116.4. With 9 or fewer the panel stays at 170.
            /// </summary>
            public void AddCard(CardController card)
            {
                if(GetCardsCount() > 9)
                {
                    cardsPanel.anchoredPosition   = new Vector2(170f - ((GetCardsCount()-8)  * 26.8f), cardsPanel.anchoredPosition.y);
                }
                else
                {
                    cardsPanel.anchoredPosition   = new Vector2(170f, cardsPanel.anchoredPosition.y);
                }

                card.GetRectTransform().SetParent(cardsPanel);
                // The new card animates to slot 36 * its index, which is the count before it is
                // added.
                card.GetMoveTo3D().MoveToStart(new Vector2(0 + (36 * (cardControllerList.Count)), 0), 1000f, true, false);
                card.GetRectTransformModifier().Deactivate(72f, 75f, 2f, 1f);
                cardControllerList.Add(card);
            }



            /// <summary>
            /// The shift uses the count before removal, with thresholds of 11 and 10. Example with
            /// 12 cards: x = 170 - 2 * 26.8 = 116.4.
            /// </summary>
            public void RemoveCard(CardController card)
            {
                if(GetCardsCount() > 11)
                {
                    cardsPanel.anchoredPosition   = new Vector2(170f - ((GetCardsCount()-10) * 26.8f), cardsPanel.anchoredPosition.y);
                }
                else
                {
                    cardsPanel.anchoredPosition   = new Vector2(170f, cardsPanel.anchoredPosition.y);
                }
                cardControllerList.Remove(card);
            
                int index                         = 0;
                // Moves the remaining cards straight to 36 * index with no animation, closing the
                // gap the removed card left.
                foreach(CardController cardController in cardControllerList)
                {
                    cardController.GetRectTransform().anchoredPosition = new Vector2(0 + (36 * index), 0);
                    index++;
                }
            }



            /// <summary>
            /// Needs at least one card: on an empty list Range returns 0 and the indexer throws.
            /// </summary>
            public CardController GetRandomCard()
            {
                return cardControllerList[UnityEngine.Random.Range(0, cardControllerList.Count)];
            }





            /// <summary>
            /// Looks up the component on every call, adding one when it is missing; the result is
            /// not cached.
            /// </summary>
            public MoveTo3DUI GetMedalsButtonMoveTo3D()
            {
                return medalsButton.GetComponent<MoveTo3DUI>() == null ? medalsButton.gameObject.AddComponent<MoveTo3DUI>() : medalsButton.GetComponent<MoveTo3DUI>();
            }



            public ButtonScaleController GetMedalsButton()
            {
                return medalsButton;
            }



            public RectTransform GetRectTransform()
            {
                return hashRectTransform == null ? hashRectTransform = GetComponent<RectTransform>() : hashRectTransform;
            }



            public GameObject GetGameObject()
            {
                return hashGameObject == null ? hashGameObject = gameObject : hashGameObject;
            }



            public Transform GetCardsPanel()
            {
                return cardsPanel;
            }


            public MoveTo3DUI GetMoveTo3D()
            {
                if(hashMoveTo3D == null)
                {
                    hashMoveTo3D = GetComponent<MoveTo3DUI>();
                    if(hashMoveTo3D == null)
                    {
                        hashMoveTo3D = GetGameObject().AddComponent<MoveTo3DUI>();
                    }
                }
                return hashMoveTo3D;
            }





            /// <summary>
            /// Sorts avatars by card count, highest first. It returns 0 for equal counts or the
            /// same object.
            /// </summary>
            public int CompareTo(AvatarStatisticsController other)
            {
                // Comparing the other count to this one gives descending order: with this at 5 and
                // other at 3, 3.CompareTo(5) is -1, so this sorts first.
                return other.GetCardsCount().CompareTo(GetCardsCount());
            }
        

        }
    }
}
