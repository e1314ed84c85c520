/*
 * Plays the end-of-battle reward sequence, driven from Update. Activate sets the state and starts
 * the title, which reveals one letter every 0.15 s with a spell burst at each letter. Two letters
 * before the end, both avatars start sliding in from x -720 to -240. When both slides report
 * finished, achievement icons for the two sides appear column by column every 0.15 s. Once both
 * lists are used up, the received points label is shown. Each burst is a spell controller taken
 * from the spells manager that deactivates itself at its final sprite.
 */
using UnityEngine;
using CALRALIO.Ngui;
using CALRALIO.Core;
using CALRALIO.Types.SpellTypes;
using System;
using System.Collections.Generic;
using CALRALIO.MainMenuScene;
using CALRALIO.Types;
using SpellAnimationTypes = CALRALIO.Types.SpellAnimationTypes;
using CALRALIO.Achivments;

public class PanelRewards : Panel
{
	#region INSPECTOR
	[SerializeField]
	private UILabel title;

	[SerializeField]
	private UISprite avatarWin;

	[SerializeField]
	private UISprite avatarLose;

	[SerializeField]
	private Collider blockAllClicksCollider;

	[Header("Recieved Points")]
	[SerializeField]
	private GameObject recievedPointsCountContainer;

	[SerializeField]
	private UILabel recievedPointsCountLable;
	/// <summary>
	/// Stored by Activate and displayed only on the last achievement tick.
	/// </summary>
	private int recievedPointsCountValue;

	private MoveTo3D avatarWinMoveTo3D, avatarLoseMoveTo3D;

	/// <summary>
	/// Counts OnMovingStop callbacks from the two avatar movers; AvatarsShow resets it.
	/// </summary>
	private int moveFinishedCount;

	private bool isActive;

	private string titleText;
	private int titleLetterIndex;
	private bool showTitle;
	/// <summary>
	/// Letter k (counting from 1) gets its burst at titleStartX + titleDistX * (k - 1). For
	/// example, the third letter is at -433 + 214 = -219.
	/// </summary>
	private float titleY, titleStartX, titleDistX;
	private Color titleColor;
	private CALRALIO_Timer showNextLetterTimer;

    private bool showAchievements;
    private CALRALIO_Timer showAchievementsTimer;
    private float showAchievementsWinY, showAchievementsLoseY, showAchievementsX, showAchievementsDistX;
    private int showAchievementIndex;
    private List<AchievementsSettings.Achievement> winAchievements, loseAchievements;
    #endregion

    protected override void InitializeInherit ()
	{
		avatarWinMoveTo3D = avatarWin.GetComponent<MoveTo3D>();
		if (avatarWinMoveTo3D == null)
			avatarWinMoveTo3D = avatarWin.gameObject.AddComponent<MoveTo3D>();
        avatarLoseMoveTo3D = avatarLose.GetComponent<MoveTo3D>();
        if (avatarLoseMoveTo3D == null)
            avatarLoseMoveTo3D = avatarLose.gameObject.AddComponent<MoveTo3D>();
        // Both avatars start off to the left at x -720 with their y unchanged, so AvatarsShow can
        // slide them in.
        avatarWinMoveTo3D.GetTransform ().localPosition = new Vector3 (-720, avatarWinMoveTo3D.GetTransform ().localPosition.y);
		avatarLoseMoveTo3D.GetTransform ().localPosition = new Vector3 (-720, avatarLoseMoveTo3D.GetTransform ().localPosition.y);
		avatarWinMoveTo3D.OnMovingStop += ListenerMoveToFinished;
		avatarLoseMoveTo3D.OnMovingStop += ListenerMoveToFinished;
	}

	private void Update()
	{
		if(isActive)
		{
			if (showTitle && showNextLetterTimer.IfReady ()) {
				showNextLetterTimer.Wait (0.15f);
				titleLetterIndex++;
				// Rebuilds the label from scratch on every tick: the first letter, then each
				// further revealed letter preceded by six spaces.
				title.text = titleText [0].ToString ();
				for (int i = 1; i < titleLetterIndex; i++)
					title.text += "      " + titleText [i].ToString ();

				CreateShowAnimation (new Vector3 (titleStartX + titleDistX * (titleLetterIndex - 1), titleY), titleColor);

				// For "DEFEAT" (6 letters), the avatars start on the 4th letter and the title
				// stops after the 6th.
				if (titleLetterIndex + 2 == titleText.Length) {
					AvatarsShow ();
				} else if (titleLetterIndex == titleText.Length) {
					showTitle = false;
				}
			}

            // Each tick places the win and lose icons of the same index in one column at x = -100
            // + 150 * index; a shorter list simply stops adding icons. With 3 win and 1 lose
            // achievements, ticks 0 to 2 place icons and tick 3 ends the sequence. If both lists
            // are empty, the points appear on the first tick.
            if(showAchievements && showAchievementsTimer.IfReady())
            {
                showAchievementsTimer.Wait(0.15f);

                bool isEnd = true;
                if(showAchievementIndex < winAchievements.Count)
                {
                    Vector3 position = new Vector3(showAchievementsX + (showAchievementsDistX * showAchievementIndex), showAchievementsWinY);
                    CreateShowAnimation(position, new Color(1f, 1f, 0.6f));
                    var achievement = CALRALIO_Helper.Instantiate(ObjectReferences.achievementsSettings.GetNguiAchievementPrefab(), GetTransform(), position);
                    achievement.GetComponent<NguiAchievementController>().SetSprite(winAchievements[showAchievementIndex].spriteName);

                    isEnd = false;
                }
                if (showAchievementIndex < loseAchievements.Count)
                {
                    Vector3 position = new Vector3(showAchievementsX + (showAchievementsDistX * showAchievementIndex), showAchievementsLoseY);
                    CreateShowAnimation(position, new Color(1f, 1f, 0.6f));
                    var achievement = CALRALIO_Helper.Instantiate(ObjectReferences.achievementsSettings.GetNguiAchievementPrefab(), GetTransform(), position);
                    achievement.GetComponent<NguiAchievementController>().SetSprite(loseAchievements[showAchievementIndex].spriteName);

                    isEnd = false;
                }

                showAchievementIndex++;

                if (isEnd)
                {
                    showAchievements = false;

                    recievedPointsCountContainer.SetActive(true);
                    // Shows a plus sign before the value, for example "+25".
                    recievedPointsCountLable.text = "+" + recievedPointsCountValue;
                }
            }
		}
	}

	/// <summary>
	/// Must run before Update does anything. Both lists must be non-null, because Update reads
	/// their Count.
	/// </summary>
	public void Activate(bool allyWin, int recievedPoints, List<AchievementsSettings.Achievement> winAchievements, List<AchievementsSettings.Achievement> loseAchievements)
	{
		GetGameObject ().SetActive (true);
		blockAllClicksCollider.enabled = true;

		ManagerMusicSettings.MusicType musicType = allyWin ? ManagerMusicSettings.MusicType.Event_battle_win : ManagerMusicSettings.MusicType.Event_battle_lose;
		GameEngineBase.GetInstance().GetManager<ManagerMusic> ().PlayAudioClip(musicType);

        // Places the points container at y -230 after a win and at y -422 after a loss.
        if(allyWin)
        {
            recievedPointsCountContainer.transform.localPosition = new Vector3(-393.6f, -230f);
        }
        else
        {
            recievedPointsCountContainer.transform.localPosition = new Vector3(-393.6f, -422f);
        }
		recievedPointsCountValue = recievedPoints;

        this.winAchievements = winAchievements;
        this.loseAchievements = loseAchievements;

		isActive = true;

		showTitle = true;
		titleY = -62.3f;
		titleStartX = -433f;
		titleDistX = 107;
		showNextLetterTimer = new CALRALIO_Timer();
		// The title is blue for a win and red for a loss; its text depends on whether Russian
		// localization is on.
		if(allyWin)
		{
			titleColor = new Color(0, 0, 1f);
			if(HelperLocalization.GetInstance().IfLocalizationRu())
			{
				titleText = "ПОБЕДА";
			}
			else
			{
				titleText = "VICTORY";
			}
		}
		else
		{
			titleColor = new Color(1,0,0);
			if(HelperLocalization.GetInstance().IfLocalizationRu())
			{
				titleText = "ПОРАЖЕНИЕ";
			}
			else
			{
				titleText = "DEFEAT";
			}
		}
		title.gradientTop = titleColor;
		titleLetterIndex = 0;

		// avatarWin always shows the winner: the ally's avatar if allyWin, otherwise the opposite
		// side's.
		if(allyWin)
		{
			avatarWin.spriteName = ObjectReferences.avatarsSettings.GetAllyAvatar().spriteName;
			avatarLose.spriteName = ObjectReferences.avatarsSettings.GetOppositeAvatar().spriteName;
		}
		else
		{
			avatarWin.spriteName = ObjectReferences.avatarsSettings.GetOppositeAvatar().spriteName;
			avatarLose.spriteName = ObjectReferences.avatarsSettings.GetAllyAvatar().spriteName;
		}

        // achievements
        showAchievementsTimer = new CALRALIO_Timer();
        // The icon rows use the avatars' y values. AvatarsShow keeps y unchanged, so the icons
        // line up with the avatars' rows.
        showAchievementsWinY = avatarWinMoveTo3D.GetTransform().localPosition.y;
        showAchievementsLoseY = avatarLoseMoveTo3D.GetTransform().localPosition.y;
        showAchievementsX = -100;
        showAchievementsDistX = 150;
    }
    /// <summary>
    /// Starts both moves at speed 1000 and resets the counter, so that only these two moves are
    /// counted.
    /// </summary>
    private void AvatarsShow()
	{
		avatarWinMoveTo3D.MoveToStart (new Vector3 (-240, avatarWinMoveTo3D.GetTransform ().localPosition.y), 1000);
		avatarLoseMoveTo3D.MoveToStart (new Vector3 (-240, avatarLoseMoveTo3D.GetTransform ().localPosition.y), 1000);

		moveFinishedCount = 0;
	}
	/// <summary>
	/// Sets up a one-shot burst: SPELL_2 with parameters 0 and 14, parented to this panel at scale
	/// 200, on the UI layer. ListenerSpellFinalSpriteReachedAction deactivates it when it reaches
	/// its final sprite.
	/// </summary>
	private void CreateShowAnimation(Vector3 position, Color color)
	{
		SimpleSpellController spell = ObjectReferences.spellsManager.GetSimpleSpellController();
		spell.Activate ();
		spell.SetParent (GetTransform ());
		spell.SetSpellAnimationParameters (SpellAnimationTypes.SpellAnimationType.SPELL_2, 0, 14);
		spell.SetLocalPosition (position);
		spell.SetColor (color);
		spell.SetLocalScale (new Vector3 (200f, 200f, 1f));
		spell.SetChangeDelay (0.03f);
		spell.SetLayer ("UI");
		spell.SetSpriteLayer ("SpellsAndBullets");
		spell.OnFinalSpriteReachedAction += ListenerSpellFinalSpriteReachedAction;
	}

	private void ListenerMoveToFinished(MoveTo3D script)
	{
		moveFinishedCount++;
		// Only the second stop starts the achievements; any later stop leaves the flag unchanged.
		if (moveFinishedCount != 2)
			return;

        showAchievements = true;
    }

    private void ListenerSpellFinalSpriteReachedAction(SimpleSpellController script)
    {
        script.Deactivate ();
    }
}
