/*
 * Hands out bots and robots of five kinds from separate pools, and each pool builds a new humanoid
 * through CreateHumanoid when asked for one. Materials are cached per pair of object type and set
 * id in SetHolder objects, which load them lazily from Resources. EnableInherit must run before
 * any Create call, because it sets up the pools and the holder list. On disable, every pooled
 * object is destroyed, every cached material is unloaded, and the engine then frees unused assets
 * and runs a garbage collection.
 */
using System.Linq;
using UnityEngine;
using CALRALIO.Core;
using PoolManager = CALRALIO.Core.PoolManager;
using CALRALIO.Bot;
using CALRALIO.Humanoid;
using CALRALIO.Types.GameObjectTypes;

namespace CALRALIO.MainScene
{
	public class HumanoidManager : ManagerBase
	{
		private PoolManager.PoolContainer<BotController> poolContainerPlayerTeam;
		private PoolManager.PoolContainer<BotController> poolContainerGeneralTeam;
		private PoolManager.PoolContainer<BotController> poolContainerSolderTeam;
		private PoolManager.PoolContainer<RobotSupportController> poolContainerRobotSupportTeam;
		private PoolManager.PoolContainer<RobotController> poolContainerRobotTeam;

		/// <summary>
		/// Fixed world position given to every new humanoid when it is instantiated.
		/// </summary>
		private Vector3 humanoidCreatePositionWithBackedNavMesh;

		// Настройки и материалы наборов персонажей
		private class SetHolder
		{
			private Types.GameObjectTypes.GameObjectType gameObjectType;
			private int setId;
			private Material material;

			internal SetHolder(Types.GameObjectTypes.GameObjectType gameObjectType, int setId)
			{
				this.gameObjectType = gameObjectType;
				this.setId = setId;
			}

			internal Types.GameObjectTypes.GameObjectType GetGameObjectType()
			{
				return gameObjectType;
			}

			internal int GetSetId()
			{
				return setId;
			}

			/// <summary>
			/// Loads once and caches the result; for PLAYER with set 1 the path is
			/// "HumanoidSets/Set1/Player". If the load returns null, the field stays null and the
			/// next call tries again.
			/// </summary>
			internal Material GetMaterial()
			{
				if (material == null)
				{
					string type = string.Empty;
					switch (gameObjectType)
					{
						case Types.GameObjectTypes.GameObjectType.PLAYER:
							type = "Player";
							break;
						case Types.GameObjectTypes.GameObjectType.GENERAL:
							type = "General";
							break;
						case Types.GameObjectTypes.GameObjectType.SOLDER:
							type = "Solder";
							break;
						case Types.GameObjectTypes.GameObjectType.ROBOT:
							type = "Robot";
							break;
						case Types.GameObjectTypes.GameObjectType.ROBOT_SUPPORT:
							type = "RobotSupport";
							break;
					}

					material = Resources.Load<Material>("HumanoidSets/Set" + setId + "/" + type);
				}

				return material;
			}

			/// <summary>
			/// Clearing the field after unloading means a later GetMaterial call loads the asset
			/// again.
			/// </summary>
			internal void Destroy()
			{
				if (material != null)
				{
					Resources.UnloadAsset(material);
					material = null;
				}
			}

		}

		/// <summary>
		/// Holds at most one holder per pair of type and set id, because GetMaterial reuses an
		/// existing match before adding a new one.
		/// </summary>
		private System.Collections.Generic.List<SetHolder> setHolderList;

		protected override void EnableInherit()
		{
			humanoidCreatePositionWithBackedNavMesh = new Vector3(1000.0f, 0.0f, 5.7f);
			setHolderList = new System.Collections.Generic.List<SetHolder>();

			// Each factory builds a team-1 humanoid of its pool's kind; SetCreateObjectFunction
			// returns the container, which lets construction and setup be chained.
			poolContainerPlayerTeam = new PoolManager.PoolContainer<BotController>().SetCreateObjectFunction(() =>
			{
				BotController botController = (BotController)CreateHumanoid(Types.GameObjectTypes.GameObjectType.PLAYER, 1);
				// The rank key depends on the current localization; the color is cyan at 0.7
				// alpha.
				botController.SetRank(HelperLocalization.GetInstance().IfLocalizationRu() ? "PlayerRu" : "PlayerEn",
					new Color(0.0f, 1.0f, 1.0f, 0.7f));
				return botController;
			});
			poolContainerGeneralTeam = new PoolManager.PoolContainer<BotController>().SetCreateObjectFunction(() =>
			{
				BotController botController = (BotController)CreateHumanoid(Types.GameObjectTypes.GameObjectType.GENERAL, 1);
				botController.SetRank(HelperLocalization.GetInstance().IfLocalizationRu() ? "GeneralRu" : "GeneralEn",
					new Color(0.0f, 1.0f, 1.0f, 0.7f));
				return botController;
			});
			poolContainerSolderTeam = new PoolManager.PoolContainer<BotController>().SetCreateObjectFunction(() =>
			{
				BotController botController = (BotController)CreateHumanoid(Types.GameObjectTypes.GameObjectType.SOLDER, 1);
				return botController;
			});
			poolContainerRobotSupportTeam = new PoolManager.PoolContainer<RobotSupportController>().SetCreateObjectFunction(() =>
			{
				RobotSupportController botController = (RobotSupportController)CreateHumanoid(Types.GameObjectTypes.GameObjectType.ROBOT_SUPPORT, 1);
				return botController;
			});
			poolContainerRobotTeam = new PoolManager.PoolContainer<RobotController>().SetCreateObjectFunction(() =>
			{
				RobotController botController = (RobotController)CreateHumanoid(Types.GameObjectTypes.GameObjectType.ROBOT, 1);
				return botController;
			});
		}

		protected override void DisableInherit()
		{
			// Destroys the game objects of everything each pool has ever created, through
			// GetAllPoolObjects.
			DestroyHumanoids(poolContainerPlayerTeam);
			DestroyHumanoids(poolContainerGeneralTeam);
			DestroyHumanoids(poolContainerSolderTeam);
			DestroyHumanoids(poolContainerRobotSupportTeam);
			DestroyHumanoids(poolContainerRobotTeam);

			foreach (var chaSetHolder in setHolderList)
				chaSetHolder.Destroy();

			// Runs after the materials are released, so the engine can free them along with other
			// unreferenced assets.
			Resources.UnloadUnusedAssets();
			System.GC.Collect();
		}

		protected override void UpdateInherit(GameEngineToken token)
		{
		}

		protected override void FixedUpdateInherit(GameEngineToken token)
		{
		}

		private void DestroyHumanoids<T>(PoolManager.PoolContainer<T> poolContainer) where T : HumanoidController
		{
			foreach (var poolObject in poolContainer.GetAllPoolObjects())
			{
				var characterController = (HumanoidController)poolObject;
				Object.Destroy(characterController.GetGameObject());
			}
		}
		
		/// <summary>
		/// Player, soldier and general share the bot prefab. team serves both as the material set
		/// id and as the team type: 1 gives TEAM_1 and loads from Set1, and values other than 1 or
		/// 2 leave the team type unset.
		/// </summary>
		private HumanoidController CreateHumanoid(Types.GameObjectTypes.GameObjectType gameObjectType, int team)
		{
			Transform charTransform = null;
			switch (gameObjectType)
			{
				case Types.GameObjectTypes.GameObjectType.PLAYER:
				case Types.GameObjectTypes.GameObjectType.SOLDER:
				case Types.GameObjectTypes.GameObjectType.GENERAL:
					charTransform = ObjectReferences.humanoidManagerSettings.GetBotPrefab();
					break;
				case Types.GameObjectTypes.GameObjectType.ROBOT_SUPPORT:
					charTransform = ObjectReferences.humanoidManagerSettings.GetRobotSupportPrefab();
					break;
				case Types.GameObjectTypes.GameObjectType.ROBOT:
					charTransform = ObjectReferences.humanoidManagerSettings.GetRobotPrefab();
					break;
			}
			Transform createdChar = CALRALIO_Helper.Instantiate(charTransform, null, humanoidCreatePositionWithBackedNavMesh, false);
			HumanoidController characterController = createdChar.GetComponent<HumanoidController>();

			characterController.SetDemonstrateMode(true);
			characterController.SetMaterial(GetMaterial(gameObjectType, team));

			if (team == 1)
			{
				characterController.SetTeamType(Types.TeamType.TEAM_1);
			}
			else if (team == 2)
			{
				characterController.SetTeamType(Types.TeamType.TEAM_2);
			}
			
			characterController.SetGameObjectType(gameObjectType);
			characterController.SetTeam(team);

			return characterController;
		}

		public Material GetMaterial(Types.GameObjectTypes.GameObjectType gameObjectType, int setId)
		{
			// Reuses an existing holder, so repeated calls for the same pair return the same
			// cached material.
			SetHolder CHASetHolder = setHolderList.FirstOrDefault(@set =>
				@set.GetGameObjectType() == gameObjectType && @set.GetSetId() == setId);

			if (CHASetHolder == null)
			{
				CHASetHolder = new SetHolder(gameObjectType, setId);
				setHolderList.Add(CHASetHolder);
			}

			return CHASetHolder.GetMaterial();
		}

		/// <summary>
		/// Each Create method returns an object from its kind's pool rather than instantiating one
		/// directly.
		/// </summary>
		public BotController CreatePlayer()
		{
			return poolContainerPlayerTeam.GetObject();
		}

		public BotController CreateGeneral()
		{
			return poolContainerGeneralTeam.GetObject();
		}

		public BotController CreateSolder()
		{
			return poolContainerSolderTeam.GetObject();
		}

		public RobotSupportController CreateRobotSupport()
		{
			return poolContainerRobotSupportTeam.GetObject();
		}

		public RobotController CreateRobot()
		{
			return poolContainerRobotTeam.GetObject();
		}
	}
}
