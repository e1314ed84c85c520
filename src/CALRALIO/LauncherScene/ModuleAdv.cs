/*
 * Initializes the ads library once and offers entry points for showing ads. A rewarded ad is shown
 * through the rewardedVideoZone placement. When the video finishes, its result callback grants one
 * random medal achievement, saves it for the main player and opens an achievements view. For a
 * rewarded ad the callback also adds points and restarts the main menu's earn-achievement timer
 * when that panel exists. The default ad entry returns early while a cooldown is running or an
 * ad-removing purchase is recorded.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using CALRALIO.Achivments;
using CALRALIO.MainScene;
using CALRALIO.MainMenuScene;
using CALRALIO.Core;
using System.Collections.Generic;
using System;

namespace CALRALIO.LauncherScene{
    public class ModuleAdv: ModuleBase{

        private static int adsShowTimes=0;
        /// <summary>
        /// Set when a rewarded ad is started; the result callback grants points only while it is
        /// true.
        /// </summary>
        private bool rewardsAdv=false;

        /// <summary>
        /// Static, so initialization happens once across all instances even if the module is
        /// enabled again.
        /// </summary>
        static bool initialized= false;
        protected override void EnableInherit(GameEngineToken token)
        {
            if(!initialized){
                initialized= true;
                string gameId = "YOUR_UNITY_ADS_GAME_ID";
                // Initialization is skipped on platforms the ads library does not support or when
                // the id is empty; the second argument of Initialize turns test mode off.
                if (Advertisement.isSupported && !String.IsNullOrEmpty(gameId))
                {
                    Advertisement.Initialize(gameId, false);
                }
            }
        }

        protected override void DisableInherit(GameEngineToken token)
        {
        }

        protected override void UpdateInherit(GameEngineToken token)
        {
        }

        protected override void FixedUpdateInherit(GameEngineToken token)
        {
        }
        protected override void SaveInherit (Core.GameEngineToken token)
        {
        }
        /** API **/

        public void ShowDefaultAd()
        {
            // Returns while the common settings report seconds left before the next ad may be
            // shown.
            if(ObjectReferences.commonSettings.GetSecondLeftForAdvShow()>0){
                return;
            }
            // Buying either the infinity or the no-ads purchase suppresses default ads.
            if(GameEngineBase.GetInstance().GetSettings<ModuleInAppSettings>().IfBoughtInApp(InAppViewController.InAppTypes.infinity)||
                GameEngineBase.GetInstance().GetSettings<ModuleInAppSettings>().IfBoughtInApp(InAppViewController.InAppTypes.no_ads_and_no_internet))
            {
                return;
            }
        }

        public void ShowRewardedAd(){
            if (Advertisement.IsReady("rewardedVideoZone")) //video, where user can get reward, but can close it
            {
                rewardsAdv=true;
                ShowOptions s= new ShowOptions();
                // The result arrives later in ShowdAdResult, after the player finishes, skips or
                // fails the video.
                s.resultCallback= ShowdAdResult;
                Advertisement.Show("rewardedVideoZone", s);
            }
        }

        private void ShowdAdResult(ShowResult showResult){
            // Only a finished view is rewarded; a skipped or failed one changes nothing.
            if (showResult == ShowResult.Finished) 
            {
                AchievementsSettings.AchievementType[] achievements= new AchievementsSettings.AchievementType[]{AchievementsSettings.AchievementType.O_Medal1,AchievementsSettings.AchievementType.O_Medal2,
                    AchievementsSettings.AchievementType.O_Medal3,AchievementsSettings.AchievementType.O_Medal4};
                List<CALRALIO.Achivments.AchievementsSettings.Achievement> achi= new List<CALRALIO.Achivments.AchievementsSettings.Achievement>();
                // Random.Range with integer bounds excludes the upper bound, so with four medals
                // the index is 0 to 3.
                achi.Add(ObjectReferences.achievementsSettings.GetAchivment(achievements[UnityEngine.Random.Range(0,achievements.Length)]));
                ObjectReferences.achievementsSettings.SaveAchivmentsForMainPlayer(achi);

                AchievementsView achievementsView= GameEngineBase.GetInstance().GetModule<ModuleAchievements>().CreateAchievementsView();
                achievementsView.Activate(achi, true);
                if(rewardsAdv){
                    int addPoint= 8;
                    PointsObject.GetInstance().AddPoints(addPoint);
                    achievementsView.ShowAddPointsLable(addPoint);

                    PanelMainMenu panelMainMenu= GameEngineBase.GetInstance().GetPanel<PanelMainMenu>();//mb null, if main menu don't run now
                    if(panelMainMenu!=null){
                        // Restarts the main menu's countdown until the next earn-achievement
                        // offer.
                        panelMainMenu.GetButtonEarnAchievementController().SetNextTime();
                    }
                }
            } 
        }
    }

}
