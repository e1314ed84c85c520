/*
 * Drives a sliding settings panel with three tabs: battle, tournament and common. On
 * initialization it subscribes to page, button and purchase events, unlocks the settings already
 * opened, loads stored values into the pages and shows the battle tab. The battle tab pages
 * between page1 and page2 with animated slides; pageChangeBlocked stops a second slide from
 * starting before the current one reports completion. Locked settings are unlocked one per click
 * for points, or all at once through an in-app purchase, and Apply copies page values back into
 * the shared openableSettings and difficultSettings. UpdateOpenAndPayButtons is rerun after every
 * tab, page, unlock or purchase change so the price label and the pay/open buttons match the
 * visible page.
 */
using UnityEngine; 
using CALRALIO.PanelBattleSettings;
using CALRALIO.LauncherScene;
using CALRALIO.MainScene;
using CALRALIO.Settings;
using UnityEngine.UI;
using CALRALIO.Achivments;
using CALRALIO.MainMenuScene;
using CALRALIO.Core;
using System.Collections.Generic;
using BattleSettings = CALRALIO.Settings.OpenableSettings.BattleSettings;
using TournamentSettings = CALRALIO.Settings.OpenableSettings.TournamentSettings;


namespace CALRALIO.MainScene
{
	public class PanelBattleSettings : PanelBase
	{
		/// <summary>
		/// Invoked after the tab switch has already been applied; null means no listener.
		/// </summary>
		public System.Action OnButtonCancelClickAction = null;
		/// <summary>
		/// Invoked only after every page value has been written back to the shared settings
		/// objects.
		/// </summary>
		public System.Action OnButtonApplyClickAction = null;
		public System.Action OnButtonChangeSettingsTypeClickAction = null;

		/// <summary>
		/// Only EnableBlockAllClicks and DisableBlockAllClicks touch this object, and only its
		/// active state.
		/// </summary>
		[SerializeField]
		private GameObject blockAllClicks = null;

		[Header("Pages:")]
		[SerializeField]
		private Page2 page2 = null;
		[SerializeField]
		private Page1 page1 = null;
		[SerializeField]
		private TurnamentPage1 turnamentPage1 = null;
		[SerializeField]
		private CommonPage1 commonPage1 = null;
		[SerializeField]
		private Text pageIdLable = null;
		[SerializeField]
		private PointsController pointsController = null;

		//Open Buttons
		[Header("Open Or Pay")]
		[SerializeField]
		private ButtonScaleController buttonPay = null;
		[SerializeField]
		private Text buttonPayPrice = null;
		[SerializeField]
		private ButtonScaleController buttonOpen = null;
		[SerializeField]
		private ButtonController prevPageButton = null;
		[SerializeField]
		private ButtonController nextPageButton = null;

		//Close Buttons
		[Header("Close Buttons")]
		[SerializeField]
		private ButtonScaleController buttonCancel = null;
		[SerializeField]
		private ButtonScaleController buttonApply = null;

		//Type Buttons
		[Header("Buttons Setings Types")]
		[SerializeField]
		private ButtonScaleController buttonBattleSetings = null;
		[SerializeField]
		private Image buttonBattleSetingsIcon = null;
		[SerializeField]
		private ButtonScaleController buttonTournamentBattleSetings = null;
		[SerializeField]
		private Image buttonTournamentBattleSetingsIcon = null;
		[SerializeField]
		private ButtonScaleController buttonCommonBattleSetings = null;
		[SerializeField]
		private Image buttonCommonBattleSetingsIcon = null;



		/// <summary>
		/// 1 or 2 on the battle tab; every tab activation resets it to 1. It decides which page's
		/// lock state the pay/open buttons reflect and which settings the Open button unlocks.
		/// </summary>
		private int currentPageIndex = 1;
		/// <summary>
		/// Copied once when the component is created, so later changes to the CommonSettings value
		/// do not reach this instance.
		/// </summary>
		private float moveSpeed = CommonSettings.moveSpeedPanelBattleSettings;
		/// <summary>
		/// Filled lazily by GetMoveTo3D; read it through that method, because the field stays null
		/// until the first call.
		/// </summary>
		private MoveTo3DUI hashMoveTo3D;
		/// <summary>
		/// Set by EnableInherit or DisableInherit and consumed by ListenerMovingStop, which resets
		/// it to NONE.
		/// </summary>
		private Task task = Task.NONE;

		/// <summary>
		/// True while a page slide is running and on tabs with a single page. It is cleared by
		/// ListenerPageActivated when page1 or page2 finishes activating, and by
		/// ActivateBattleSettings.
		/// </summary>
		private bool pageChangeBlocked;
		private Inset currentInset = Inset.BATTLE;

		/// <summary>
		/// UpdateOpenParts and UpdateSelectedValues run while currentInset is still BATTLE and the
		/// page index is 1. ActivateBattleSettings then sets up visibility, so the panel starts on
		/// battle page 1.
		/// </summary>
		protected override void InitializeInherit(GameEngineToken token)
		{
			page1.OnClosedClicked += ListenerClosedClickEvent;
			page2.OnClosedCardClickEvent += ListenerClosedClickEvent;
			page2.OnCardSettingsControllerClickEvent += ListenerCardSettingsControllerClickEvent;

			// commonPage1 is not wired to any event here.
			turnamentPage1.OnClosedClicked += ListenerClosedClickEvent;

			// Only the two battle pages report activation, and that report is what unblocks
			// paging.
			page1.OnPageActivated += ListenerPageActivated;
			page2.OnPageActivated += ListenerPageActivated;

			buttonPay.OnClickEvent += ListenerButtonPayClickEvent;
			buttonOpen.OnClickEvent += ListenerButtonOpenClickEvent;
			prevPageButton.OnClickEvent += ListenerPrevPageButtonClickEvent;
			nextPageButton.OnClickEvent += ListenerNextPageButtonClickEvent;

			//Buttons setings types
			buttonBattleSetings.OnClickEvent += ListenerButtonBattleSetingsClickEvent;
			buttonTournamentBattleSetings.OnClickEvent += ListenerButtonTournamentBattleSetingsClickEvent;
			buttonCommonBattleSetings.OnClickEvent += ListenerButtonCommonBattleSetingsClickEvent;



			//Buttons close
			buttonApply.OnClickEvent += ListenerButtonApplyClickAction;
			buttonCancel.OnClickEvent += ListenerButtonCancelClickAction;


			// The hide path depends on this subscription: the object is deactivated only when a
			// hide slide ends.
			GetMoveTo3D().OnMovingStop += ListenerMovingStop;

			// Unlock state is applied to the pages before stored values are pushed into them.
			UpdateOpenParts();
			UpdateSelectedValues();

			ActivateBattleSettings();

			// A completed purchase of any type triggers a full recheck of unlock state.
			GameEngineBase.GetInstance().OnInAppPurchaseCompletedAction += ListenerInAppPurchaseCompletedAction;
		}

		protected override void DestroyInherit(GameEngineToken token)
		{
			// Only this subscription is undone here; the handlers attached to pages and buttons
			// stay attached.
			GameEngineBase.GetInstance().OnInAppPurchaseCompletedAction -= ListenerInAppPurchaseCompletedAction;
		}


		protected override void EnableInherit ()
		{
			// A previous hide leaves the object inactive, so it is reactivated before the show
			// slide begins.
			if(GetGameObject().activeSelf == false)
			{
				GetGameObject().SetActive(true);
			}
			// Slides to y = -29; with task SHOW, ListenerMovingStop only resets the task.
			GetMoveTo3D().MoveToStart(new Vector2(0,-29), GetMoveSpeed(), true);
			task = Task.SHOW;
		}

		protected override void DisableInherit ()
		{
			// Slides up to y = 1136; the object stays active until the slide ends and
			// ListenerMovingStop sees HIDE.
			GetMoveTo3D().MoveToStart(new Vector2(0,1136),GetMoveSpeed(), true);
			task = Task.HIDE;
		}
		/// <summary>
		/// Pushes stored values into the pages: six battle settings, the tournament player count,
		/// the current difficulty and the sound buttons. It runs at initialization and from both
		/// public reload methods.
		/// </summary>
		private void UpdateSelectedValues()
		{
			page1.SetBattleSettings(BattleSettings.MaxNumberOfSpellsInHandLevel1);
			page1.SetBattleSettings(BattleSettings.RoundTimeLevel1);
			page1.SetBattleSettings(BattleSettings.FirstCardCustomizationLevel1);
			page1.SetBattleSettings(BattleSettings.SecondCardCustomizationLevel1);

			page2.SetBattleSettings(BattleSettings.IncreaseSpeedSpell);
			page2.SetBattleSettings(BattleSettings.IncreaseShieldSpell);

			turnamentPage1.SetTournamentSettings(TournamentSettings.NumberOfPlayers);

			commonPage1.SetDifficult(ObjectReferences.difficultSettings.GetCurrentDifficultySettings());
			commonPage1.UpdateSoundButtons();
		}
		/// <summary>
		/// Asks openableSettings about each unlockable setting and opens the matching item on its
		/// page. Only open calls are made here, so running it again never relocks anything.
		/// </summary>
		private void UpdateOpenParts()
		{
			if(ObjectReferences.openableSettings.IfOpenedBattleSetting(BattleSettings.MaxNumberOfSpellsInHandLevel1))
			{
				page1.OpenBattleSettings(BattleSettings.MaxNumberOfSpellsInHandLevel1);
			}
			
			if(ObjectReferences.openableSettings.IfOpenedBattleSetting(BattleSettings.RoundTimeLevel1))
			{
				page1.OpenBattleSettings(BattleSettings.RoundTimeLevel1);
			}
			
			if(ObjectReferences.openableSettings.IfOpenedBattleSetting(BattleSettings.FirstCardCustomizationLevel1))
			{
				page1.OpenBattleSettings(BattleSettings.FirstCardCustomizationLevel1);
			}
			
			if(ObjectReferences.openableSettings.IfOpenedBattleSetting(BattleSettings.SecondCardCustomizationLevel1))
			{
				page1.OpenBattleSettings(BattleSettings.SecondCardCustomizationLevel1);
			}

			if(ObjectReferences.openableSettings.IfOpenedBattleSetting(BattleSettings.IncreaseSpeedSpell))
			{
				page2.OpenBattleSettings(BattleSettings.IncreaseSpeedSpell);
			}
			
			if(ObjectReferences.openableSettings.IfOpenedBattleSetting(BattleSettings.IncreaseShieldSpell))
			{
				page2.OpenBattleSettings(BattleSettings.IncreaseShieldSpell);
			}



			// The tournament unlocks are avatar sets 6 and 7, while the tournament value copied on
			// Apply is NumberOfPlayers.
			if(ObjectReferences.openableSettings.IfOpenedTournamentSetting(TournamentSettings.AvatarSet6))
			{
				turnamentPage1.OpenTournamentSettings(TournamentSettings.AvatarSet6);
			}
			
			if(ObjectReferences.openableSettings.IfOpenedTournamentSetting(TournamentSettings.AvatarSet7))
			{
				turnamentPage1.OpenTournamentSettings(TournamentSettings.AvatarSet7);
			}

			// Opening items can change each page's IfAllOpened result, so the buttons are
			// refreshed.
			UpdateOpenAndPayButtons();
		}


		//type buttons
		private void ListenerButtonBattleSetingsClickEvent()
		{
			ActivateBattleSettings();
			
			if(OnButtonChangeSettingsTypeClickAction != null)
			{
				OnButtonChangeSettingsTypeClickAction();
			}
		}
		private void ListenerButtonTournamentBattleSetingsClickEvent()
		{
			ActivateTurnamentSettings();

			if(OnButtonChangeSettingsTypeClickAction != null)
			{
				OnButtonChangeSettingsTypeClickAction();
			}
		}

		private void ListenerButtonCommonBattleSetingsClickEvent()
		{
			ActivateCommonSettings();
			
			if(OnButtonChangeSettingsTypeClickAction != null)
			{
				OnButtonChangeSettingsTypeClickAction();
			}
		}



		/// <summary>
		/// Values are read from the pages and stored without any check of lock state in this
		/// method.
		/// </summary>
		private void ListenerButtonApplyClickAction()
		{
			//common
			ObjectReferences.openableSettings.SetBattleSettingValue(BattleSettings.MaxNumberOfSpellsInHandLevel1, page1.GetBattleSettings(BattleSettings.MaxNumberOfSpellsInHandLevel1));
			ObjectReferences.openableSettings.SetBattleSettingValue(BattleSettings.RoundTimeLevel1, page1.GetBattleSettings(BattleSettings.RoundTimeLevel1));
			ObjectReferences.openableSettings.SetBattleSettingValue(BattleSettings.FirstCardCustomizationLevel1, page1.GetBattleSettings(BattleSettings.FirstCardCustomizationLevel1));
			ObjectReferences.openableSettings.SetBattleSettingValue(BattleSettings.SecondCardCustomizationLevel1, page1.GetBattleSettings(BattleSettings.SecondCardCustomizationLevel1));

			ObjectReferences.openableSettings.SetBattleSettingValue(BattleSettings.IncreaseSpeedSpell, page2.GetBattleSettings(BattleSettings.IncreaseSpeedSpell));
			ObjectReferences.openableSettings.SetBattleSettingValue(BattleSettings.IncreaseShieldSpell, page2.GetBattleSettings(BattleSettings.IncreaseShieldSpell));

			//tournament
			ObjectReferences.openableSettings.SetTournamentSettingValue(TournamentSettings.NumberOfPlayers, turnamentPage1.GetTournamentSettings (TournamentSettings.NumberOfPlayers));

			ObjectReferences.difficultSettings.SetDifficultySettings(commonPage1.GetDifficult());

			if(OnButtonApplyClickAction != null)
			{
				OnButtonApplyClickAction();
			}
		}
		
		/// <summary>
		/// Cancel writes nothing back. The pages keep the user's edits until SetSettingsFromPrefs
		/// or SetDefaultSettingsFromPrefs reloads them.
		/// </summary>
		private void ListenerButtonCancelClickAction()
		{
			if(OnButtonCancelClickAction != null)
			{
				OnButtonCancelClickAction();
			}
		}



		//common
		private void ActivateCommonSettings()
		{
			currentInset = Inset.COMMON;


			// Inactive tab icons are dimmed to 0.32 grey; the active one is white.
			buttonTournamentBattleSetingsIcon.color = new Color(0.32f, 0.32f, 0.32f);
			buttonBattleSetingsIcon.color = new Color(0.32f, 0.32f, 0.32f);
			
			buttonCommonBattleSetingsIcon.color = new Color(1f, 1f, 1f);
			
			// Moves the active tab button to sibling index 2 so it draws above siblings with lower
			// indices.
			buttonCommonBattleSetings.GetComponent<RectTransform>().SetSiblingIndex(2);
			
			currentPageIndex = 1;
			pageChangeBlocked = true;
			
			pageIdLable.gameObject.SetActive(false);
			nextPageButton.gameObject.SetActive(false);
			prevPageButton.gameObject.SetActive(false);
			
			page1.gameObject.SetActive(false);
			page2.gameObject.SetActive(false);
			turnamentPage1.gameObject.SetActive(false);
			commonPage1.gameObject.SetActive(true);
			
			// Reset to the origin because an earlier slide may have left the page offset.
			commonPage1.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

			UpdateOpenAndPayButtons();
		}
		/// <summary>
		/// Always opens on page 1 with paging unblocked; page2 is hidden until an arrow slides it
		/// in.
		/// </summary>
		private void ActivateBattleSettings()
		{
			currentInset = Inset.BATTLE;


			buttonTournamentBattleSetingsIcon.color = new Color(0.32f, 0.32f, 0.32f);
			buttonCommonBattleSetingsIcon.color = new Color(0.32f, 0.32f, 0.32f);
			
			buttonBattleSetingsIcon.color = new Color(1, 1, 1);
			
			buttonBattleSetings.GetComponent<RectTransform>().SetSiblingIndex(2);
			
			currentPageIndex = 1;
			pageChangeBlocked = false;
			
			// Shows "1/2" here; the arrow handlers rewrite it after each page change.
			pageIdLable.text = currentPageIndex + "/2";
			pageIdLable.gameObject.SetActive(true);

			nextPageButton.gameObject.SetActive(true);
			prevPageButton.gameObject.SetActive(true);

			page2.gameObject.SetActive(false);
			turnamentPage1.gameObject.SetActive(false);
			commonPage1.gameObject.SetActive(false);

			page1.gameObject.SetActive(true);
			page1.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
			
			UpdateOpenAndPayButtons();
		}
		/// <summary>
		/// Like the common tab, this tab has one page and blocks paging; its in-app type makes the
		/// pay button show a price.
		/// </summary>
		private void ActivateTurnamentSettings()
		{
			currentInset = Inset.TOURNAMENT;

			buttonBattleSetingsIcon.color = new Color(0.32f, 0.32f, 0.32f);
			buttonCommonBattleSetingsIcon.color = new Color(0.32f, 0.32f, 0.32f);

			buttonTournamentBattleSetingsIcon.color = new Color(1, 1, 1);

			buttonTournamentBattleSetings.GetComponent<RectTransform>().SetSiblingIndex(2);

			currentPageIndex = 1;
			pageChangeBlocked = true;

			pageIdLable.gameObject.SetActive(false);
			nextPageButton.gameObject.SetActive(false);
			prevPageButton.gameObject.SetActive(false);

			page1.gameObject.SetActive(false);
			page2.gameObject.SetActive(false);
			commonPage1.gameObject.SetActive(false);

			turnamentPage1.gameObject.SetActive(true);
			turnamentPage1.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

			UpdateOpenAndPayButtons();
		}


		
		/// <summary>
		/// The purchased type is ignored; every unlockable setting is rechecked.
		/// </summary>
		private void ListenerInAppPurchaseCompletedAction (CALRALIO.MainMenuScene.InAppViewController.InAppTypes inAppTypes)
		{
			UpdateOpenParts();
		}
		
		/// <summary>
		/// payButtonEnable is true only when UpdateOpenAndPayButtons found SKU details for this
		/// tab. On the common tab nothing is activated.
		/// </summary>
		private void ListenerButtonPayClickEvent()
		{
			if(payButtonEnable == false)
			{
				return;
			}
			if(currentInset == Inset.BATTLE)
			{
				GameEngineBase.GetInstance().GetModule<ModuleInApp>().Activate(CALRALIO.MainMenuScene.InAppViewController.InAppTypes.battle_settings);
			}
			else if(currentInset == Inset.TOURNAMENT)
			{
				GameEngineBase.GetInstance().GetModule<ModuleInApp>().Activate(CALRALIO.MainMenuScene.InAppViewController.InAppTypes.tournament_settings);
			}
		}

		/// <summary>
		/// Costs 20 points and unlocks exactly one setting per click: the first still-locked one in
		/// a fixed order. Page 1 order: round time, max spells in hand, first card, second card.
		/// Page 2: speed spell, then shield spell. Tournament: avatar set 6, then 7. Example: round
		/// time is open, max spells is locked and the player has 25 points; one click opens max
		/// spells and leaves 5 points.
		/// </summary>
		private void ListenerButtonOpenClickEvent()
		{
			// With fewer than 20 points the points display alarms and nothing is opened or
			// deducted.
			if(PointsObject.GetInstance().GetPoints() < 20)
			{
				pointsController.Alarm();
				return;
			}

			bool ifOpen = false;


			if(currentInset == Inset.BATTLE)
			{
				if(currentPageIndex == 1)
				{
					if(ObjectReferences.openableSettings.IfOpenedBattleSetting(BattleSettings.RoundTimeLevel1) == false)
					{
						// The page item is opened and the unlock is stored, so both views agree.
						page1.OpenBattleSettings(BattleSettings.RoundTimeLevel1);
						ObjectReferences.openableSettings.OpenBattleSetting(BattleSettings.RoundTimeLevel1);
						ifOpen = true;
					}
					else if(ObjectReferences.openableSettings.IfOpenedBattleSetting(BattleSettings.MaxNumberOfSpellsInHandLevel1) == false)
					{
						page1.OpenBattleSettings(BattleSettings.MaxNumberOfSpellsInHandLevel1);
						ObjectReferences.openableSettings.OpenBattleSetting(BattleSettings.MaxNumberOfSpellsInHandLevel1);
						ifOpen = true;
					}
					else if(ObjectReferences.openableSettings.IfOpenedBattleSetting(BattleSettings.FirstCardCustomizationLevel1) == false)
					{
						page1.OpenBattleSettings(BattleSettings.FirstCardCustomizationLevel1);
						ObjectReferences.openableSettings.OpenBattleSetting(BattleSettings.FirstCardCustomizationLevel1);
						ifOpen = true;
					}
					else if(ObjectReferences.openableSettings.IfOpenedBattleSetting(BattleSettings.SecondCardCustomizationLevel1) == false)
					{
						page1.OpenBattleSettings(BattleSettings.SecondCardCustomizationLevel1);
						ObjectReferences.openableSettings.OpenBattleSetting(BattleSettings.SecondCardCustomizationLevel1);
						ifOpen = true;
					}
				}
				else if(currentPageIndex == 2)
				{
					if(ObjectReferences.openableSettings.IfOpenedBattleSetting(BattleSettings.IncreaseSpeedSpell) == false)
					{
						page2.OpenBattleSettings(BattleSettings.IncreaseSpeedSpell);
						ObjectReferences.openableSettings.OpenBattleSetting(BattleSettings.IncreaseSpeedSpell);
						ifOpen = true;
					}
					else if(ObjectReferences.openableSettings.IfOpenedBattleSetting(BattleSettings.IncreaseShieldSpell) == false)
					{
						page2.OpenBattleSettings(BattleSettings.IncreaseShieldSpell);
						ObjectReferences.openableSettings.OpenBattleSetting(BattleSettings.IncreaseShieldSpell);
						ifOpen = true;
					}
				}
			}
			else if(currentInset == Inset.TOURNAMENT)
			{
				if(ObjectReferences.openableSettings.IfOpenedTournamentSetting(TournamentSettings.AvatarSet6) == false)
				{
					turnamentPage1.OpenTournamentSettings(TournamentSettings.AvatarSet6);
					ObjectReferences.openableSettings.OpenTournamentSetting(TournamentSettings.AvatarSet6);
					ifOpen = true;
				}
				else if(ObjectReferences.openableSettings.IfOpenedTournamentSetting(TournamentSettings.AvatarSet7) == false)
				{
					turnamentPage1.OpenTournamentSettings(TournamentSettings.AvatarSet7);
					ObjectReferences.openableSettings.OpenTournamentSetting(TournamentSettings.AvatarSet7);
					ifOpen = true;
				}
			}


			// Points are deducted only when something was opened; a click with nothing left to
			// open costs nothing.
			if(ifOpen == true)
			{
				PointsObject.GetInstance().ReducePoints(20);
				
				List<AchievementsSettings.Achievement> achievments = new List<AchievementsSettings.Achievement>();
				
				ModuleAchievements modeleAchievement = GameEngineBase.GetInstance().GetModule<ModuleAchievements>();
				

				// The tab's achievement is shown and saved on every successful unlock, not only
				// the first.
				if(currentInset == Inset.BATTLE)
				{
					achievments.Add(ObjectReferences.achievementsSettings.GetAchivment(AchievementsSettings.AchievementType.S_ButtleSettings));
					modeleAchievement.CreateAchievementsView().Activate(achievments,true);
					
					ObjectReferences.achievementsSettings.SaveAchivmentsForMainPlayer(achievments);
				}
				else if(currentInset == Inset.TOURNAMENT)
				{
					achievments.Add(ObjectReferences.achievementsSettings.GetAchivment(AchievementsSettings.AchievementType.S_TurnamentSettings));
					modeleAchievement.CreateAchievementsView().Activate(achievments,true);
					
					ObjectReferences.achievementsSettings.SaveAchivmentsForMainPlayer(achievments);
				}
				
				UpdateOpenAndPayButtons();
			}
		}

		private enum Inset
		{
			BATTLE,
			TOURNAMENT,
			COMMON,
			OTHERS
		}

		/// <summary>
		/// Written only by UpdateOpenAndPayButtons and read by ListenerButtonPayClickEvent.
		/// </summary>
		private bool payButtonEnable = false;


		//Пытаемся выбрать окошко в которое необходима попытка покупки. И если покупка 
		//необходима то выставляем в соответствии с ценой 
		//если нет тогда ---- $
		public void UpdateOpenAndPayButtons()
		{

			// The label starts as "buy". It becomes "---- $" when no SKU details exist, or the
			// JSON "price" field when present; if details exist without a price field it stays
			// "buy" but buying is enabled. The infinity type marks a tab with no purchase, so the
			// common tab skips the SKU lookup. Example: details with price "0.99 $" give the label
			// "Open all for 0.99 $" (localized prefix).
			string price = "buy";

			payButtonEnable = false;

			CALRALIO.MainMenuScene.InAppViewController.InAppTypes type = CALRALIO.MainMenuScene.InAppViewController.InAppTypes.infinity;
			if(currentInset == Inset.BATTLE)
			{
				type = CALRALIO.MainMenuScene.InAppViewController.InAppTypes.battle_settings;
			}
			else if(currentInset == Inset.TOURNAMENT)
			{
				type = CALRALIO.MainMenuScene.InAppViewController.InAppTypes.tournament_settings;
			}

			if(type != CALRALIO.MainMenuScene.InAppViewController.InAppTypes.infinity)
			{
				// The billing component is searched for in the scene on every refresh.
				GooglePlayInAppBilling googlePlayInAppBilling = FindObjectOfType<GooglePlayInAppBilling>();
				string skuDetails = googlePlayInAppBilling.GetSkuDetails(type);
				if(skuDetails == "none" || string.IsNullOrEmpty(skuDetails) == true)
				{
					price = "---- $";	
				}
				else
				{

					payButtonEnable = true;

					JSONObject objectSkuDetails = new JSONObject(skuDetails);
					if(objectSkuDetails.HasField("price") == true)
					{
						price = objectSkuDetails.GetField ("price").str;

					}


				}


			}

			buttonPayPrice.text = HelperLocalization.GetInstance().GetLocalizationTextValue("Open all for")  + " " + price.ToString();
			
			// Russian localization uses font size 43; no branch here sets any other size.
			if(HelperLocalization.GetInstance().IfLocalizationRu() == true)
			{
				buttonPayPrice.fontSize = 43;
			}
			

			// The pay and open buttons show only while the current page or tab still has locked
			// settings; every other tab hides them.
			if(currentInset == Inset.BATTLE)
			{
				if(currentPageIndex == 1)
				{
					if(page1.IfAllOpened() == true)
					{
						buttonPay.GetGameObject().SetActive(false);
						buttonOpen.GetGameObject().SetActive(false);
					}
					else
					{

						
						buttonPay.GetGameObject().SetActive(true);
						buttonOpen.GetGameObject().SetActive(true);
					}
				}
				else if(currentPageIndex == 2)
				{
					if(page2.IfAllOpened() == true)
					{
						buttonPay.GetGameObject().SetActive(false);
						buttonOpen.GetGameObject().SetActive(false);
					}
					else
					{
						buttonPay.GetGameObject().SetActive(true);
						buttonOpen.GetGameObject().SetActive(true);
					}
				}
			}
			else if(currentInset == Inset.TOURNAMENT)
			{
				if(turnamentPage1.IfAllOpened() == true)
				{
					
					buttonPay.GetGameObject().SetActive(false);
					buttonOpen.GetGameObject().SetActive(false);
				}
				else
				{

					buttonPay.GetGameObject().SetActive(true);
					buttonOpen.GetGameObject().SetActive(true);
				}
			}
			else
			{
				buttonPay.GetGameObject().SetActive(false);
				buttonOpen.GetGameObject().SetActive(false);
			}
		}
		
		#region MoveTo3DUI
		
		/// <summary>
		/// Ends the show or hide sequence started by EnableInherit or DisableInherit.
		/// </summary>
		private void ListenerMovingStop(MoveTo3DUI script)
		{
			if(task == Task.HIDE)
			{
				GetGameObject().SetActive(false);
			}
			task = Task.NONE;
		}
		
		public float GetMoveSpeed()
		{
			return moveSpeed;
		}
		/// <summary>
		/// Looks up the component on this object and adds one if absent, then caches it.
		/// </summary>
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
		#endregion
		
		private enum Task
		{
			NONE,
			HIDE,
			SHOW
		}
		#region Events

		/// <summary>
		/// Clicking a locked item pulses the pay and open buttons.
		/// </summary>
		private void ListenerClosedClickEvent()
		{
			buttonPay.AttractAttention();
			buttonOpen.AttractAttention();
		}

		/// <summary>
		/// Toggles selection on the clicked card.
		/// </summary>
		private void ListenerCardSettingsControllerClickEvent(CardSettingsController card)
		{
			if(card.IfSelected() == true)
			{
				card.UnSelect();
			}else
			{
				card.Select();
			}
		}


		/// <summary>
		/// With two pages, both arrows toggle between page 1 and page 2; only the slide directions
		/// differ. Here the outgoing page gets 1 and the incoming page gets -1, the reverse of the
		/// next arrow. Paging stays blocked until the incoming page reports activation.
		/// </summary>
		private void ListenerPrevPageButtonClickEvent()
		{
			if(pageChangeBlocked == true)
			{
				return;
			}


			pageChangeBlocked = true;

			if(currentPageIndex == 1)
			{
				currentPageIndex = 2;
				
				page1.Deactivate(1);
				page2.Activate(-1);
			}
			else
			{
				currentPageIndex = 1;

				page2.Deactivate(1);
				page1.Activate(-1);
			}

			// The buttons are refreshed for the new page right away, before the slide finishes.
			UpdateOpenAndPayButtons();

			pageIdLable.text = currentPageIndex + "/2";
		}
		
		private void ListenerNextPageButtonClickEvent()
		{
			if(pageChangeBlocked == true)
			{
				return;
			}

			pageChangeBlocked = true;

			if(currentPageIndex == 1)
			{
				currentPageIndex = 2;
				
				page1.Deactivate(-1);
				page2.Activate(1);
			}
			else
			{
				currentPageIndex = 1;
				
				page2.Deactivate(-1);
				page1.Activate(1);
			}

			UpdateOpenAndPayButtons();
			
			pageIdLable.text = currentPageIndex + "/2";
		}

		/// <summary>
		/// Fired by page1 or page2 when a slide-in completes, allowing the next page change.
		/// </summary>
		private void ListenerPageActivated()
		{
			pageChangeBlocked = false;
		}
		#endregion

		/// <summary>
		/// Reloads the stored values into the pages, discarding unapplied edits.
		/// </summary>
		public void SetSettingsFromPrefs()
		{
			UpdateSelectedValues();
		}

		/// <summary>
		/// Resets the six battle settings to their defaults in storage, then reloads every page.
		/// Tournament and difficulty values are reloaded unchanged.
		/// </summary>
		public void SetDefaultSettingsFromPrefs()
		{
			ObjectReferences.openableSettings.SetBattleSettingsDefaultValue(BattleSettings.MaxNumberOfSpellsInHandLevel1);
			ObjectReferences.openableSettings.SetBattleSettingsDefaultValue(BattleSettings.RoundTimeLevel1);
			ObjectReferences.openableSettings.SetBattleSettingsDefaultValue(BattleSettings.FirstCardCustomizationLevel1);
			ObjectReferences.openableSettings.SetBattleSettingsDefaultValue(BattleSettings.SecondCardCustomizationLevel1);

			ObjectReferences.openableSettings.SetBattleSettingsDefaultValue(BattleSettings.IncreaseSpeedSpell);
			ObjectReferences.openableSettings.SetBattleSettingsDefaultValue(BattleSettings.IncreaseShieldSpell);

			UpdateSelectedValues();
		}

		/// <summary>
		/// Activates the blocking object; DisableBlockAllClicks deactivates it.
		/// </summary>
		public void EnableBlockAllClicks()
		{
			blockAllClicks.SetActive(true);
		}
		public void DisableBlockAllClicks()
		{
			blockAllClicks.SetActive(false);
		}
	}
}
