/*
 * Shows a panel of achievement icons that slides in and out through a MoveTo3DUI, and describes
 * whichever icon is selected. Every Activate overload ends in the list overload. The id overload
 * asks achievementsSettings for a set, and the purchase overload builds the list from the in-app
 * type and may save it for the main player. The list overload merges duplicates into one icon with
 * a count, lays the icons out in a row and selects the first one. Deactivate sets isDeactivateTask
 * and slides the panel away; when that move stops, the flag makes ListenerMovingStop destroy the
 * whole game object.
 */
using UnityEngine;
using CALRALIO.Core;
using System.Linq;
using CALRALIO.Achivments;
using System.Collections.Generic;
using UnityEngine.UI;
using CALRALIO.MainMenuScene;
using CALRALIO.Settings;

namespace CALRALIO.MainScene
{
    public class AchievementsView : MonoBehaviour
    {
        [SerializeField]
        private MoveTo3DUI moveTo3D;
        [SerializeField]
        private RectTransform containerForAchievements;
        [SerializeField]
        private ButtonScaleController backButton;

        [SerializeField]
        private Image descriptionIcon;
        [SerializeField]
        private Text descriptionText;
        [SerializeField]
        private Text title;
        [SerializeField]
        private GameObject addPointsGameObject;
        [SerializeField]
        private Text addPointsLable;

        [SerializeField]
        [Header("Stats Description")]
        private Image healhIcon;
        [SerializeField]
        private Text healhText;
        [SerializeField]
        private Image shieldIcon;
        [SerializeField]
        private Text shieldText;
        [SerializeField]
        private Image strengthIcon;
        [SerializeField]
        private Text strengthText;

        /// <summary>
        /// Set only by Deactivate. It tells ListenerMovingStop that the finished move was the exit
        /// slide, so the view destroys itself instead of staying.
        /// </summary>
        private bool isDeactivateTask;
        /// <summary>
        /// Icons created by the latest list Activate, used for duplicate lookup. Each call replaces
        /// it with a new list.
        /// </summary>
        private List<AchievmentController> createdAchievements;

        /// <summary>
        /// Read from CommonSettings when the component is created; GetMoveSpeed returns it for both
        /// the entry and exit slides.
        /// </summary>
        private float moveSpeed = CommonSettings.moveSpeedAchievementsView;

        private void Start()
        {
            // Start hooks the back button to Deactivate and the move-stop event to the
            // self-destroy check.
            backButton.OnClickEvent += ListenerBackButtonClickEvent;
            moveTo3D.OnMovingStop += ListenerMovingStop;
        }

        public void Deactivate()
        {
            isDeactivateTask = true;
            // Moves to (0, 1300), away from the origin that Activate slides to. Destruction waits
            // for ListenerMovingStop once this move ends.
            moveTo3D.MoveToStart(new Vector3(0, 1300f), GetMoveSpeed(), true, false);
        }

        public void Activate()
        {
            // Passes -1 as the set id; ExecuteAchivments decides what that id selects.
            Activate(-1);
        }

        public void Activate(int setId)
        {
            var achivments = ObjectReferences.achievementsSettings.ExecuteAchivments(setId);
            Activate(achivments);
        }

        public void Activate(InAppViewController.InAppTypes inAppTypes, bool save)
        {
            var achivments = new List<AchievementsSettings.Achievement>();

            // The sound is played here, and the list overload is later called with playOpenSound
            // left false, so this is the only play.
            GameEngineBase.GetInstance().GetManager<ManagerMusic>().PlayAudioClip(ManagerMusicSettings.MusicType.Event_common, false, 0.6f);
            // Only the purchase overload sets and shows the title.
            title.text = HelperLocalization.GetInstance().GetLocalizationTextValue("Thanks you for purchase");
            title.gameObject.SetActive(true);

            // Each in-app type maps to the achievements it grants. A type not listed here leaves
            // the list empty, so the panel opens with no icons.
            switch (inAppTypes)
            {
                case InAppViewController.InAppTypes.no_ads_and_no_internet:
                    achivments.Add(ObjectReferences.achievementsSettings.GetAchivment(AchievementsSettings.AchievementType.S_NoAds));
                    achivments.Add(ObjectReferences.achievementsSettings.GetAchivment(AchievementsSettings.AchievementType.S_NoWiFi));
                    break;

                case InAppViewController.InAppTypes.battle_settings:
                    achivments.Add(ObjectReferences.achievementsSettings.GetAchivment(AchievementsSettings.AchievementType.S_ButtleSettings));
                    break;

                case InAppViewController.InAppTypes.tournament_settings:
                    achivments.Add(ObjectReferences.achievementsSettings.GetAchivment(AchievementsSettings.AchievementType.S_TurnamentSettings));
                    break;

                case InAppViewController.InAppTypes.infinity:
                    achivments.Add(ObjectReferences.achievementsSettings.GetAchivment(AchievementsSettings.AchievementType.S_Infinity));
                    // Infinity adds NoAds and NoWiFi only when the main player lacks them, but
                    // adds battle and tournament settings even if they are already owned.
                    if (!ObjectReferences.achievementsSettings.IfMainPlayerHasAchivment(AchievementsSettings.AchievementType.S_NoAds))
                        achivments.Add(ObjectReferences.achievementsSettings.GetAchivment(AchievementsSettings.AchievementType.S_NoAds));
                    if (!ObjectReferences.achievementsSettings.IfMainPlayerHasAchivment(AchievementsSettings.AchievementType.S_NoWiFi))
                        achivments.Add(ObjectReferences.achievementsSettings.GetAchivment(AchievementsSettings.AchievementType.S_NoWiFi));
                    achivments.Add(ObjectReferences.achievementsSettings.GetAchivment(AchievementsSettings.AchievementType.S_ButtleSettings));
                    achivments.Add(ObjectReferences.achievementsSettings.GetAchivment(AchievementsSettings.AchievementType.S_TurnamentSettings));
                    break;
            }
            
            // Saving happens before display and only when the caller asks. The saved list is the
            // same one that gets shown.
            if (save)
            {
                ObjectReferences.achievementsSettings.SaveAchivmentsForMainPlayer(achivments);
            }

            Activate(achivments);
        }

        public void Activate(List<AchievementsSettings.Achievement> achievements, bool playOpenSound = false)
        {
            // Always slides to the origin, whatever the panel's starting position.
            moveTo3D.MoveToStart(new Vector3(), GetMoveSpeed(), true, false);

            // A fresh list, so duplicate merging only considers this call's achievements.
            createdAchievements = new List<AchievmentController>();

            if (playOpenSound)
            {
                GameEngineBase.GetInstance().GetManager<ManagerMusic>().PlayAudioClip(ManagerMusicSettings.MusicType.Event_common, false, 0.6f);
            }

            // index counts distinct icons, not input entries, so duplicates leave no gap in the
            // row.
            var index = 0;
            foreach (var achievement in achievements)
            {
                // Linear search by achievementType. An achievement seen before bumps its existing
                // icon's counter instead of adding a new icon.
                var controllerTemp = createdAchievements.FirstOrDefault((c) => (c.GetAchievement().achievementType == achievement.achievementType));

                if (controllerTemp != null)
                {
                    // The counter starts at 1, so the first duplicate makes the icon show "x2".
                    controllerTemp.IncreaseCount(1);
                }
                else
                {
                    // Icon x positions step by 200 from 85: indexes 0, 1 and 2 sit at 85, 285 and
                    // 485.
                    var go = CALRALIO_Helper.Instantiate(ObjectReferences.achievementsSettings.uiAchievement, containerForAchievements, new Vector3(85, 0) + new Vector3(200, 0) * index);
                    var controller = go.GetComponent<AchievmentController>();
                    controller.SetIcon(achievement.sprite);
                    controller.SetAchievement(achievement);
                    // Clicks on every icon go to the same description handler.
                    controller.OnClickEvent += ListenerAchievmentControllerClickEvent;
                    createdAchievements.Add(controller);
                    index++;
                }
            }

            // The container width follows the icon count: three distinct icons give index 3 and a
            // width of 185 + 200 * 2 = 585.
            containerForAchievements.sizeDelta = new Vector2(185 + 200 * (index - 1), 100);

            // With at least one icon, the first is selected so the description area is filled
            // immediately; with none, the description keeps its previous content.
            if (createdAchievements.Count > 0)
            {
                ListenerAchievmentControllerClickEvent(createdAchievements[0]);
            }
        }

        /// <summary>
        /// Fills the description icon and localized text from the clicked achievement. It then
        /// shows each stat's icon and text only when that stat is nonzero.
        /// </summary>
        private void ListenerAchievmentControllerClickEvent(AchievmentController controller)
        {
            descriptionIcon.sprite = controller.GetAchievement().sprite;
            descriptionText.text = HelperLocalization.GetInstance().GetLocalizationTextValue(controller.GetAchievement().description);

            var stats = ObjectReferences.achievementsSettings.GetAchievementStats(controller.GetAchievement().achievementType);

            if (stats.health == 0)
            {
                healhIcon.gameObject.SetActive(false);
                healhText.gameObject.SetActive(false);
            }
            else
            {
                healhIcon.gameObject.SetActive(true);
                healhText.gameObject.SetActive(true);
                healhText.text = stats.health.ToString();
            }

            if (stats.shield == 0)
            {
                shieldIcon.gameObject.SetActive(false);
                shieldText.gameObject.SetActive(false);
            }
            else
            {
                shieldIcon.gameObject.SetActive(true);
                shieldText.gameObject.SetActive(true);
                // Shield is shown as a percentage at ten per unit, so a shield of 3 reads "30%".
                shieldText.text = (stats.shield * 10).ToString() + "%";
            }

            if (stats.strength == 0)
            {
                strengthIcon.gameObject.SetActive(false);
                strengthText.gameObject.SetActive(false);
            }
            else
            {
                strengthIcon.gameObject.SetActive(true);
                strengthText.gameObject.SetActive(true);
                // Strength is shown scaled by 40, so a strength of 2 reads "80".
                strengthText.text = (stats.strength * 40).ToString();
            }
        }

        public void ShowAddPointsLable(int points)
        {
            addPointsGameObject.SetActive(true);
            // For 15 points the label reads "+15".
            addPointsLable.text = "+" + points.ToString();
        }

        public float GetMoveSpeed()
        {
            return moveSpeed;
        }

        private void ListenerBackButtonClickEvent()
        {
            Deactivate();
        }

        /// <summary>
        /// Any move that stops before Deactivate, such as the entry slide, is ignored here.
        /// </summary>
        private void ListenerMovingStop(MoveTo3DUI script)
        {
            if( isDeactivateTask)
            {
                Destroy(gameObject);
            }
        }
    }
}
