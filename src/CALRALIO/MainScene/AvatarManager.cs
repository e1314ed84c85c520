/*
 * Keeps every avatar in a list in creation order, builds each one with its own statistics row, and
 * re-raises the avatars' events so outside code only needs to subscribe here. EnableInherit must
 * run before any other call, because it creates the list and caches the settings and panels that
 * CreateAvatar uses. A plain integer index marks the active avatar, and GetNextAvatar moves it
 * round the list cyclically. After each avatar is created, the statistics rows are re-sorted and
 * re-laid out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CALRALIO.Core;
using CALRALIO.Settings;

namespace CALRALIO.MainScene
{
	public class AvatarManager : ManagerBase
	{
		/// <summary>
		/// Carries the avatar and the wrap flag, passed through unchanged from the avatar's
		/// change-point-finished event.
		/// </summary>
		public delegate void AvatarManagerDelegate(AvatarController script, bool isWrap);

		public event AvatarManagerDelegate OnAvatarChangedPointEvent;

		public event Action<AvatarController> OnAvatarPointReachedEvent;

		public event Action<AvatarController> OnFullCardComplectEvent;

		public event Action<AvatarController> OnMedalsButtonClickEvent;

		private SettingsCommon settingsCommon;
		private PanelMoveToPoints panelMoveToPoints;
		private PanelPlayersStatistics panelPlayersStatistics;

		private List<AvatarController> avatarControllerList;

		/// <summary>
		/// Index into avatarControllerList, 0 by default; no method range-checks it, so callers
		/// must keep it within the list before calling GetActiveAvatarController.
		/// </summary>
		private int activeAvatarIndex;

		protected override void EnableInherit()
		{
			// The list is recreated on every enable, so avatars created before an earlier disable
			// stop being tracked here.
			avatarControllerList = new List<AvatarController>();

			settingsCommon = GameEngineBase.GetInstance().GetSettings<SettingsCommon>();
			panelMoveToPoints = GameEngineBase.GetInstance().GetPanel<PanelMoveToPoints>();
			panelPlayersStatistics = GameEngineBase.GetInstance().GetPanel<PanelPlayersStatistics>();
		}

		protected override void DisableInherit()
		{
		}

		protected override void UpdateInherit(GameEngineToken token)
		{
		}

		protected override void FixedUpdateInherit(GameEngineToken token)
		{
		}

		public void Pause()
		{
			foreach (AvatarController avatarController in avatarControllerList)
			{
				avatarController.Pause();
			}
		}

		public void Resume()
		{
			foreach (AvatarController avatarController in avatarControllerList)
			{
				avatarController.Resume();
			}
		}

		/// <summary>
		/// teamSetId is used twice: to look up the avatar's sprite data and as the set id that
		/// GetAvatarController later searches by.
		/// </summary>
		public AvatarController CreateAvatar(MoveToPointController point, bool isMainPlayer, int teamSetId)
		{
			var avatarTransform = 
				CALRALIO_Helper.Instantiate(settingsCommon.GetAvatarPrefab(), panelMoveToPoints.GetPanelAvatars(), UnityEngine.Vector3.zero, true);

			AvatarsSettings.Avatar avatar = ObjectReferences.avatarsSettings.GetAvatarById(teamSetId);
			var avatarStatisticsTransform = 
				CALRALIO_Helper.Instantiate(settingsCommon.GetAvatarStatisticsPrefab(), 
					panelPlayersStatistics.GetTransform(), UnityEngine.Vector3.zero, true);

			AvatarController avatarController = avatarTransform.GetComponent<AvatarController>();
			AvatarStatisticsController avatarStatisticsController = avatarStatisticsTransform.GetComponent<AvatarStatisticsController>();
			avatarStatisticsController.SetProgressValue(0);
            
			avatarController.SetAvatarStatisticsController(avatarStatisticsController);
			// Each avatar event is routed to a private listener that re-raises it on this
			// manager's matching event.
			avatarController.OnChangePointFinishedEvent += ListenerAvatarChangePointFinishedEvent;
			avatarController.OnPointReachedEvent += ListenerAvatarPointReachedEvent;
			avatarController.OnFullCardComplectEvent += ListenerAvatarFullCardComplectEvent;
			avatarController.OnMedalsButtonClickEvent += ListenerAvatarMedalsButtonClickEvent;
			avatarController.SetMainModelSprite(avatar);
			avatarController.SetPercentPerCard(7);
			avatarController.SetMainPlayer(isMainPlayer);
			avatarController.MoveToPoint(point, true, true);
			avatarController.SetSetId(teamSetId);
			// The name uses the count before Add, so the first avatar is "Avatar0", the second
			// "Avatar1".
			avatarController.name = "Avatar" + avatarControllerList.Count;
			avatarControllerList.Add(avatarController);

            // Non-animated, so the new row snaps straight into its sorted slot.
            SortAvatarStatisticsController(false);

			return avatarController;
		}

		public void SortAvatarStatisticsController(bool animated)
		{
			List<AvatarStatisticsController> AvatarStatisticsControllerList = new List<AvatarStatisticsController>();
			foreach (AvatarController avatarController in avatarControllerList)
				AvatarStatisticsControllerList.Add(avatarController.GetAvatarStatisticsController());

			// List.Sort with no comparer relies on AvatarStatisticsController's own default
			// ordering.
			AvatarStatisticsControllerList.Sort();

			int index = 0;
			foreach (AvatarStatisticsController avatarStatisticsController in AvatarStatisticsControllerList)
			{
				// Row i goes to y = 35 - 192*i: row 0 at 35, row 1 at -157, row 2 at -349;
				// animated mode moves toward the same target instead of setting it directly.
				if (animated)
					avatarStatisticsController.GetMoveTo3D().MoveToStart(new UnityEngine.Vector2(0.0f, 35.0f - 192.0f * index),
					400.0f, true, false);
				else avatarStatisticsController.GetRectTransform().anchoredPosition = new UnityEngine.Vector2(0.0f, 35.0f - 192.0f * index);
				// The first sorted row gets the highest sibling index, so it draws over the rows
				// after it.
				avatarStatisticsController.GetRectTransform().SetSiblingIndex(AvatarStatisticsControllerList.Count - index);
				index++;
			}
		}

		/// <summary>
		/// False for an empty list.
		/// </summary>
		public bool IfFullCardComplect()
		{
			return avatarControllerList.Any(avatar => avatar.IfFullCardComplect());
		}

		/// <summary>
		/// If the avatar is not in the list, the active index stays unchanged.
		/// </summary>
		public void ActivateAvatar(AvatarController avatar)
		{
			for (int i = 0; i < avatarControllerList.Count; i++)
			{
				if (avatarControllerList[i] == avatar)
				{
					activeAvatarIndex = i;
					break;
				}
			}
		}

		public void ActivateAvatar(int avatarIndex)
		{
			activeAvatarIndex = avatarIndex;
		}

		public AvatarController GetActiveAvatarController()
		{
			return avatarControllerList[activeAvatarIndex];
		}

		public List<AvatarController> GetAvatarControllerList()
		{
			return avatarControllerList;
		}

		public AvatarController GetMainPlayerAvatar()
		{
			// Returns null when no avatar is marked as the main player.
			return avatarControllerList.FirstOrDefault(avatar => avatar.IfMainPlayer());
		}

		public AvatarController GetAvatarController(int setId)
		{
			// If several avatars share a set id, the earliest created wins; null if none match.
			return avatarControllerList.FirstOrDefault(avatar => avatar.GetSetId() == setId);
		}

		/// <summary>
		/// Wraps around: with 3 avatars and index 2 active, the next index is 0. Pass false to peek
		/// without changing the active avatar. An empty list still yields index 0, which the
		/// indexer rejects.
		/// </summary>
		public AvatarController GetNextAvatar(bool switchToTheNextAvatar = true)
		{
			var nextIndex = activeAvatarIndex + 1;
			if (nextIndex >= avatarControllerList.Count)
				nextIndex = 0;

			if (switchToTheNextAvatar)
				activeAvatarIndex = nextIndex;
			return avatarControllerList[nextIndex];
		}

		private void ListenerAvatarChangePointFinishedEvent(AvatarController script, bool wrapImidiatly)
		{
			// With no subscribers the event is null, so the check turns the relay into a no-op.
			if (OnAvatarChangedPointEvent != null)
				OnAvatarChangedPointEvent(script, wrapImidiatly);
		}

		private void ListenerAvatarPointReachedEvent(AvatarController script)
		{
			if (OnAvatarPointReachedEvent != null)
				OnAvatarPointReachedEvent(script);
		}

		private void ListenerAvatarFullCardComplectEvent(AvatarController script)
		{
			if (OnFullCardComplectEvent != null)
				OnFullCardComplectEvent(script);
		}

		private void ListenerAvatarMedalsButtonClickEvent(AvatarController script)
		{
			if (OnMedalsButtonClickEvent != null)
				OnMedalsButtonClickEvent(script);
		}
	}
}
