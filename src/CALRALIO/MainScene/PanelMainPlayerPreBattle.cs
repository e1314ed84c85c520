/*
 * Presents two avatars side by side before a battle, with their portraits, selected cards and
 * computed stat texts, and starts the battle when the next button is pressed. ActivateAvatars has
 * to run before the panel is enabled or the button is clicked, because FixedUpdate and the click
 * listener dereference the stored avatar controllers. EnableInherit slides the panel to the
 * origin, hides all six stat texts and starts a 1.5 s timer. When that timer fires, FixedUpdate
 * nudges any visible medal buttons and then reveals health, shield and strength for both avatars,
 * one pair per 0.2 s step. The click listener stores each avatar's selected cards in
 * SceneLoaderObject and loads the battle scene.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CALRALIO;
using CALRALIO.Core;
using CALRALIO.Achivments;

namespace CALRALIO.MainScene
{
    public class PanelMainPlayerPreBattle : PanelBase
    {
		[SerializeField] private Image avatar1 = null;
		[SerializeField] private Image avatar2 = null;
		[SerializeField] private ButtonScaleController nextButton = null;

		[SerializeField] private Text avatar1HealhText = null;
		[SerializeField] private Text avatar1ShieldText = null;
		[SerializeField] private Text avatar1StrengthText = null;
		[SerializeField] private Text avatar2HealhText = null;
		[SerializeField] private Text avatar2ShieldText = null;
		[SerializeField] private Text avatar2StrengthText = null;
		[SerializeField] private Image avatar1ImageStats = null;
		[SerializeField] private Image avatar2ImageStats = null;

		/// <summary>
		/// Cache for the panel's own MoveTo3DUI, filled lazily by GetMoveTo3D.
		/// </summary>
		private MoveTo3DUI hashMoveTo3D = null;
		/// <summary>
		/// Gates FixedUpdate: set by EnableInherit and cleared by DisableInherit, so timers stop
		/// being polled while the panel slides away.
		/// </summary>
		private bool isActive = false;
		/// <summary>
		/// One-shot delay started in each EnableInherit; FixedUpdate sets it back to null once it
		/// fires.
		/// </summary>
		private CALRALIO_Timer colculateAvatarStatsTimer = null;
		private float moveSpeed = CommonSettings.moveSpeedPanelMainPlayerPreBattle;

		private AvatarController avatarController1 = null;
		private AvatarController avatarController2 = null;

		private CALRALIO_Timer showAvatarStatsTimer = null;
		/// <summary>
		/// Reveal step counter: 1 shows health, 2 shield, 3 strength, and the fourth tick drops the
		/// timer.
		/// </summary>
		private int showAvatarStatsCounter = 0;



		private void FixedUpdate()
		{
			if (isActive == false)
			{
				return;
			}

			if (colculateAvatarStatsTimer != null && colculateAvatarStatsTimer.IfReady() == true)
			{
				// A medal button that is inactive was never moved onto this panel by
				// ActivateCards, so only active ones are animated.
				if (avatarController1.GetMedalsButtonMoveTo3D().gameObject.activeSelf == true)
				{
					avatarController1.GetMedalsButtonMoveTo3D().GetComponent<ButtonScaleController>().AttractAttention();
				}

				if (avatarController2.GetMedalsButtonMoveTo3D().gameObject.activeSelf == true)
				{
					avatarController2.GetMedalsButtonMoveTo3D().GetComponent<ButtonScaleController>().AttractAttention();
				}

				// Nulling the timer keeps this block from running again until the next enable; the
				// reveal timer takes over from here.
				colculateAvatarStatsTimer = null;

				showAvatarStatsTimer = new CALRALIO_Timer().Wait(0.2f);
				showAvatarStatsCounter = 0;
			}

			if (showAvatarStatsTimer != null && showAvatarStatsTimer.IfReady() == true)
			{
				showAvatarStatsCounter++;
				// The timer is re-armed before the branch, so every reveal is separated by the
				// same 0.2 s wait.
				showAvatarStatsTimer.Wait(0.2f);

				if (showAvatarStatsCounter == 1)
				{
					avatar1HealhText.gameObject.SetActive(true);
					avatar2HealhText.gameObject.SetActive(true);
				}
				else if (showAvatarStatsCounter == 2)
				{
					avatar1ShieldText.gameObject.SetActive(true);
					avatar2ShieldText.gameObject.SetActive(true);
				}
				else if (showAvatarStatsCounter == 3)
				{
					avatar1StrengthText.gameObject.SetActive(true);
					avatar2StrengthText.gameObject.SetActive(true);
				}
				else
				{
					showAvatarStatsTimer = null;
				}
			}
		}

		protected override void InitializeInherit(GameEngineToken token)
		{
			// The panel starts off-screen above; EnableInherit later slides it to (0, 0).
			GetRectTransform().anchoredPosition = new Vector2(0.0f, 1360.0f);

			nextButton.OnClickEvent += ListenerNextButtonClickEvent;
		}

		protected override void DestroyInherit(GameEngineToken token)
		{
		}

		protected override void EnableInherit()
		{
			isActive = true;

			if (GetGameObject().activeSelf == false)
			{
				GetGameObject().SetActive(true);
			}

			GetMoveTo3D().MoveToStart(new Vector2(0.0f, 0.0f), GetMoveSpeed());
			nextButton.AttractAttentionAnimationStart(3.0f);

			// Restarting the timer and hiding every stat text lets each enable replay the full
			// reveal sequence from nothing.
			colculateAvatarStatsTimer = new CALRALIO_Timer().Wait(1.5f);

			avatar1HealhText.gameObject.SetActive(false);
			avatar1ShieldText.gameObject.SetActive(false);
			avatar1StrengthText.gameObject.SetActive(false);
			avatar2HealhText.gameObject.SetActive(false);
			avatar2ShieldText.gameObject.SetActive(false);
			avatar2StrengthText.gameObject.SetActive(false);
		}

		protected override void DisableInherit()
		{
			isActive = false;
			GetMoveTo3D().MoveToStart(new Vector2(0.0f, 1267.0f), GetMoveSpeed());
		}



		#region Listeners

		/// <summary>
		/// Player slots 1 and 2 correspond to avatarController1 and avatarController2, so
		/// ActivateAvatars must have set both.
		/// </summary>
		private void ListenerNextButtonClickEvent()
		{
			SceneLoaderObject.GetInstance().RememberPassiveCards(1, avatarController1.GetSelectedForBattleCards());
			SceneLoaderObject.GetInstance().RememberPassiveCards(2, avatarController2.GetSelectedForBattleCards());

			((GameEngine)GameEngineBase.GetInstance()).LoadBattleScene(avatarController1.GetSetId(), avatarController2.GetSetId());
		}

		#endregion



		/// <summary>
		/// The same tournament sprite is used for both the portrait and the stats image. Cards are
		/// laid out as mirror images: avatar 1 starts at x -490 and steps +130, avatar 2 starts at
		/// x +490 and steps -130.
		/// </summary>
		public void ActivateAvatars(AvatarController avatar1, AvatarController avatar2)
		{
			avatarController1 = avatar1;
			avatarController2 = avatar2;

			this.avatar1.sprite = ObjectReferences.avatarsSettings.GetAvatarById(avatar1.GetSetId()).forTurnamet;
			this.avatar2.sprite = ObjectReferences.avatarsSettings.GetAvatarById(avatar2.GetSetId()).forTurnamet;
			avatar1ImageStats.sprite = ObjectReferences.avatarsSettings.GetAvatarById(avatar1.GetSetId()).forTurnamet;
			avatar2ImageStats.sprite = ObjectReferences.avatarsSettings.GetAvatarById(avatar2.GetSetId()).forTurnamet;

			ActivateCards(avatar1, new Vector3(-490.0f, 90.0f, 0.0f), new Vector3(130.0f, 0.0f), new Vector3(-230.0f, -284.0f));
			ActivateCards(avatar2, new Vector3(+490.0f, 90.0f, 0.0f), new Vector3(-130.0f, 0.0f), new Vector3(375.0f, -284.0f));

			// When neither avatar has a visible medal button, the next button is centred
			// horizontally while its y is kept.
			if (avatarController1.GetMedalsButtonMoveTo3D().gameObject.activeSelf == false && avatarController2.GetMedalsButtonMoveTo3D().gameObject.activeSelf == false)
			{
				RectTransform nextButtonRectTransform = nextButton.GetComponent<RectTransform>();
				nextButtonRectTransform.anchoredPosition = new Vector2(0.0f, nextButtonRectTransform.anchoredPosition.y);
			}

			// Base stats. The difficulty bonus goes into avatar 1's health only; Normal matches no
			// case and leaves 160. Example: Easy with an achievement health of 20 gives 160 + 120
			// + 20 = 300.
			int health = 160;
			int shield = 50;
			int strength = 60;

			PrefsKeys.Difficult difficult = ObjectReferences.difficultSettings.GetCurrentDifficultySettings();
			switch(difficult)
			{
				case PrefsKeys.Difficult.VeryEasy:
					health += 240;
					break;
				case PrefsKeys.Difficult.Easy:
					health += 120;
					break;
			}

			AchievementsSettings.AchievementStats achievementStats = ObjectReferences.achievementsSettings.GetAchievementStatsForSet(avatar1.GetSetId());
			avatar1HealhText.text = (health + achievementStats.health).ToString();
			// Each achievement shield point adds 10 percentage points, so 2 points give "70%".
			// Each strength point adds 40, so 1 point gives 100.
			avatar1ShieldText.text = (shield + achievementStats.shield * 10.0f).ToString() + "%";
			avatar1StrengthText.text = (strength + achievementStats.strength * 40.0f).ToString();

			achievementStats = ObjectReferences.achievementsSettings.GetAchievementStatsForSet(avatar2.GetSetId());
			// The base values are reset before avatar 2's stats, so avatar 2 gets no difficulty
			// bonus.
			health = 160;
			shield = 50;
			strength = 60;
			avatar2HealhText.text = (health + achievementStats.health).ToString();
			avatar2ShieldText.text = (shield + achievementStats.shield * 10.0f).ToString() + "%";
			avatar2StrengthText.text = (strength + achievementStats.strength * 40.0f).ToString();
		}

		/// <summary>
		/// Reparents each selected card to this panel and sends card i to startPosition + i *
		/// distBetweenCards. Example: avatar 1's third card goes to x -490 + 2 * 130 = -230.
		/// </summary>
		private void ActivateCards(AvatarController avatar, Vector3 startPosition, Vector3 distBetweenCards, Vector3 medalMoveTo)
		{
			List<CardController> cardControllers = avatar.GetSelectedForBattleCards();
			int counter = 0;
			foreach(CardController cardController in cardControllers)
			{
				cardController.GetRectTransform().SetParent(GetTransform());
				cardController.GetRectTransformModifier().Activate(120.0f, 125.0f, 2.0f, 1.0f);
				cardController.GetGlowRectTransformModifier().Activate(120.0f, 125.0f, 2.0f, 1.0f);
				cardController.GetMoveTo3D().MoveToStart(startPosition + counter * distBetweenCards, GetMoveSpeed());
				counter++;
			}

			MoveTo3DUI medalUIObject = avatar.GetMedalsButtonMoveTo3D();
			// An inactive medal button stays with its avatar and is not moved, but its
			// RectTransformModifier below is activated in either case.
			if (medalUIObject.gameObject.activeSelf == true)
			{
				medalUIObject.GetTransform().SetParent(GetTransform());
				medalUIObject.MoveToStart(medalMoveTo, 1600.0f);
			}
			medalUIObject.GetComponent<RectTransformModifier>().Activate(160.0f, 200.0f, 2.0f, 1.0f);
		}

		public float GetMoveSpeed()
		{
			return moveSpeed;
		}

		public MoveTo3DUI GetMoveTo3D()
		{
			// The component is looked up once and added if missing, so later calls return the same
			// instance.
			if (hashMoveTo3D == null) hashMoveTo3D = GetComponent<MoveTo3DUI>();
			if (hashMoveTo3D == null) hashMoveTo3D = GetGameObject().AddComponent<MoveTo3DUI>();
			return hashMoveTo3D;
		}
	}
}
