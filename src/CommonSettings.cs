/*
 * Gathers inspector references to UI prefabs, sprites and spell effect prefabs behind getters,
 * plus static panel move speeds, and registers itself in ObjectReferences on Awake. It also keeps
 * three countdowns in prefs (reward ad, ad and present), each stored as an absolute deadline in
 * seconds from CALRALIO_Helper.GetCurrentTimeInS. The setters add a delay to the current time, and
 * the getters subtract the current time from the stored deadline.
 */
using System;

using UnityEngine;

using CALRALIO.Core;

public class CommonSettings : MonoBehaviour {
	public Transform pointsIcon;

	public Transform damageNguiInfoPrefab;
	public Transform pointsNguiInfoPrefab;
	public Transform botNguiWorldInfoPrefab;
	public Transform spellNguiInfoPrefab;
	public Transform nguiKillInfoPrefab;
	public Transform teamCountController;

	/// <summary>
	/// Header attributes only group the following fields in the inspector.
	/// </summary>
	[Header ("Check Box")]
	public Sprite checkBoxSprite;
	public Sprite checkBoxUncheckedSprite;

	[Header ("Hand")]
	public Sprite handSprite;
	public Sprite handClickedSprite;
	public Transform handPrefab;

	[Header ("Spells")]
	public Transform simpleSpellPrefab;

	[Header ("Fire Ball")]
	public Transform fireBallPrefab;
	public Transform fireBallFallPrefab;
	public Transform fireBallExplosePrefab;
	public Transform fireBallGroundExplosePrefab;

	[Header ("Ice Ball")]
	public Transform iceBallPrefab;
	public Transform iceBallFallPrefab;
	public Transform iceBallExplosePrefab;
	public Transform iceBallGroundExplosePrefab;

	[Header ("Poison Ball")]
	public Transform poisonBallPrefab;
	public Transform poisonBallFallPrefab;
	public Transform poisonBallExplosePrefab;
	public Transform poisonBallGroundExplosePrefab;

	[Header ("Heal Ball")]
	public Transform healBallFallPrefab;
	public Transform healBallGroundExplosePrefab;

	/// <summary>
	/// Static fields are shared by all code and are not serialized, so these values come from the
	/// code, not the inspector.
	/// </summary>
	public static float moveSpeedPanelBattleSettings = 3000f;
	public static float moveSpeedPanelBattlePageChange = 3000f;
	public static float moveSpeedAchievementsView = 3000f;
	public static float moveSpeedQuestionView = 3000f;
	public static float moveSpeedInformView = 3000f;
	public static float moveSpeedInAppView = 3000f;
	public static float moveSpeedPanelMainPlayerPreBattle = 3000f;
	public static float moveSpeedBattleScenePanelSettings = 1500f;
				
	void Awake() {
		ObjectReferences.commonSettings = this;
	}

	public Transform GetDamageNguiInfoPrefab()
	{
		return damageNguiInfoPrefab;
	}

	public Transform GetPointsNguiInfoPrefab()
	{
		return pointsNguiInfoPrefab;
	}
	
	public Transform GetNguiKillInfoPrefab()
	{
		return nguiKillInfoPrefab;
	}

	public Transform GetBotNguiWorldInfoPrefab()
	{
		return botNguiWorldInfoPrefab;
	}

	public Transform GetSpellNguiInfoPrefab()
	{
		return spellNguiInfoPrefab;
	}

	public Transform GetSimpleSpellPrefab()
	{
		return simpleSpellPrefab;
	}

	public Transform GetTeamCountController()
	{
		return teamCountController;
	}

	public Transform GetHandPrefab()
	{
		return handPrefab;
	}

	public Transform GetFireBallPrefab()
	{
		return fireBallPrefab;
	}

	public Transform GetFireBallFallPrefab()
	{
		return fireBallFallPrefab;
	}

	public Transform GetFireBallExplosePrefab()
	{
		return fireBallExplosePrefab;
	}

	public Transform GetFireBallGroundExplosePrefab()
	{
		return fireBallGroundExplosePrefab;
	}

	public Transform GetIceBallPrefab()
	{
		return iceBallPrefab;
	}

	public Transform GetIceBallFallPrefab()
	{
		return iceBallFallPrefab;
	}

	public Transform GetIceBallExplosePrefab()
	{
		return iceBallExplosePrefab;
	}

	public Transform GetIceBallGroundExplosePrefab()
	{
		return iceBallGroundExplosePrefab;
	}

	public Transform GetPoisonBallPrefab()
	{
		return poisonBallPrefab;
	}

	public Transform GetPoisonBallFallPrefab()
	{
		return poisonBallFallPrefab;
	}

	public Transform GetPoisonBallExplosePrefab()
	{
		return poisonBallExplosePrefab;
	}

	public Transform GetPoisonBallGroundExplosePrefab()
	{
		return poisonBallGroundExplosePrefab;
	}

	public Transform GetHealBallFallPrefab()
	{
		return healBallFallPrefab;
	}

	public Transform GetHealBallGroundExplosePrefab()
	{
		return healBallGroundExplosePrefab;
	}
	
	public bool IfFirstLaunch()
	{
		// True when the first_launch pref is missing or 0.
		return PrefsObject.GetInstance().GetPref<int>(PrefsKeys.GetKey(PrefsKeys.ClassType.TUTORIAL_MAIN, "first_launch"), 0) == 0;
	}

	public int GetSecondLeftForRewardAdvShow()
	{
		double now = CALRALIO_Helper.GetCurrentTimeInS();
		// This value is stored and read back as a double.
		double value = PrefsObject.GetInstance().GetPref<double>(PrefsKeys.GetKey(PrefsKeys.ClassType.MAIN_MENU_COMMON, "SecondLeftForRewardAdvShow"), 0);
		// Convert.ToInt32 rounds to the nearest integer, with halves going to the even one. The
		// result goes negative once the deadline has passed, and with nothing stored the default 0
		// gives minus the current time.
		return Convert.ToInt32(value - now);
	}
	
	public void SetSecondLeftForRewardAdvShow(int minutes, int seconds)
	{
		// The deadline is now plus the delay, e.g. 2 minutes 30 seconds gives now + 150.
		double secondLeftForRewardAdvShow = CALRALIO_Helper.GetCurrentTimeInS () + minutes * 60 + seconds;
		PrefsObject.GetInstance ().SetPref (PrefsKeys.GetKey(PrefsKeys.ClassType.MAIN_MENU_COMMON, "SecondLeftForRewardAdvShow"), secondLeftForRewardAdvShow);
	}
	
	public int GetSecondLeftForAdvShow()
	{
		double now = CALRALIO_Helper.GetCurrentTimeInS();
		double value = PrefsObject.GetInstance().GetPref<double>(PrefsKeys.GetKey(PrefsKeys.ClassType.MAIN_MENU_COMMON, "SecondLeftForAdvShow"), 0);
		// Same countdown rule as the reward ad getter, on its own key.
		return Convert.ToInt32(value - now);
	}

	public void SetSecondLeftForAdvShow(int minutes, int seconds)
	{
		double secondLeftForAdvShow = CALRALIO_Helper.GetCurrentTimeInS() + minutes * 60 + seconds;
		PrefsObject.GetInstance().SetPref(PrefsKeys.GetKey(PrefsKeys.ClassType.MAIN_MENU_COMMON, "SecondLeftForAdvShow"), secondLeftForAdvShow);
	}

	public int GetSecondLeftForPresent()
	{
		double now = CALRALIO_Helper.GetCurrentTimeInS();
		// With no stored deadline the default is now + 480, and it is saved, so the first call
		// starts an 8-minute countdown and returns 480 while later calls count down from it.
		double value = PrefsObject.GetInstance().GetPref<double>(PrefsKeys.GetKey(PrefsKeys.ClassType.MAIN_MENU_COMMON, "SecondLeftForPresent"), now + 480);
		if (!PrefsObject.GetInstance().IfHas(PrefsKeys.GetKey(PrefsKeys.ClassType.MAIN_MENU_COMMON, "SecondLeftForPresent"))) {
			PrefsObject.GetInstance().SetPref(PrefsKeys.GetKey(PrefsKeys.ClassType.MAIN_MENU_COMMON, "SecondLeftForPresent"), value);
		}
		return Convert.ToInt32(value - now);
	}
	
	public void SetSecondLeftForPresent(int minutes, int seconds)
	{
		// Overwrites the present deadline, e.g. 0 minutes 45 seconds gives now + 45.
		double secondLeftForPresent = CALRALIO_Helper.GetCurrentTimeInS() + minutes * 60 + seconds;
		PrefsObject.GetInstance().SetPref(PrefsKeys.GetKey(PrefsKeys.ClassType.MAIN_MENU_COMMON, "SecondLeftForPresent"), secondLeftForPresent);
	}
}
