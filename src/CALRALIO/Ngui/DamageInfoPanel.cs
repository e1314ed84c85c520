/*
 * Shows floating damage and points labels taken from two object pools, which are registered with
 * the pool manager during Initialize. Each pool builds new entries on demand by instantiating its
 * prefab under this panel and adding the matching controller. The Create methods take an entry
 * from a pool and activate it at a position. DeactivateAll, Pause and Resume walk every pooled
 * entry of both pools and act only on the active ones.
 */
using UnityEngine;
using CALRALIO.Core;
using CALRALIO.Core.PoolManager;

namespace CALRALIO.Ngui
{
    public class DamageInfoPanel : Panel
    {
        private PoolContainer<DamageInfoController> poolContainerDamage;
        private PoolContainer<PointsInfoController> poolContainerPoints;

        protected override void InitializeInherit()
        {
            // The pool calls this function whenever it needs a new entry; the controller is
            // attached with AddComponent on the fresh instance rather than looked up on it.
            poolContainerDamage = ObjectReferences.poolManager.AddPoolConTainer(new PoolContainer<DamageInfoController>().SetCreateObjectFunction(() =>
            {
                Transform label = CALRALIO_Helper.Instantiate(ObjectReferences.commonSettings.GetDamageNguiInfoPrefab(), GetTransform(), new Vector3());
                return label.gameObject.AddComponent<DamageInfoController>();
            }));

            poolContainerPoints = ObjectReferences.poolManager.AddPoolConTainer(new PoolContainer<PointsInfoController>().SetCreateObjectFunction(() =>
            {
                Transform label = CALRALIO_Helper.Instantiate(ObjectReferences.commonSettings.GetPointsNguiInfoPrefab(), GetTransform(), new Vector3());
                return label.gameObject.AddComponent<PointsInfoController>();
            }));
        }

        /// <summary>
        /// Initialize must have run first, because the pools are created there.
        /// </summary>
        public void CreateDamageInfo(int damage, bool positive, Vector3 position)
        {
            DamageInfoController damageInfoController = poolContainerDamage.GetObject();
            damageInfoController.Activate(damage, positive, position);
        }

        public void CreatePointsInfo(int value, bool positive, Vector3 position, int team)
        {
            // Team 1 uses the ally avatar color; any other team value, such as 2 or 0, uses the
            // opposite avatar color.
            Color color = team == 1 ? ObjectReferences.avatarsSettings.GetAllyAvatar().color : ObjectReferences.avatarsSettings.GetOppositeAvatar().color;
            PointsInfoController pointsInfoController = poolContainerPoints.GetObject();
            pointsInfoController.Activate(value, positive, position, color);
        }

        public void DeactivateAll()
        {
            // The cast is needed because the pool hands back its entries through a more general
            // type that exposes pool state such as PoolIfObjectActive.
            foreach (var item in poolContainerDamage.GetAllPoolObjects())
            {
                if (item.PoolIfObjectActive() == true)
                {
                    ((DamageInfoController)item).Deactivate();
                }
            }

            foreach (var item in poolContainerPoints.GetAllPoolObjects())
            {
                if (item.PoolIfObjectActive() == true)
                {
                    ((PointsInfoController)item).Deactivate();
                }
            }
        }

        public void Pause()
        {
            foreach (var item in poolContainerDamage.GetAllPoolObjects())
            {
                if (item.PoolIfObjectActive() == true)
                {
                    ((DamageInfoController)item).Pause();
                }
            }

            foreach (var item in poolContainerPoints.GetAllPoolObjects())
            {
                if (item.PoolIfObjectActive() == true)
                {
                    ((PointsInfoController)item).Pause();
                }
            }
        }

        public void Resume()
        {
            foreach (var item in poolContainerDamage.GetAllPoolObjects())
            {
                if (item.PoolIfObjectActive() == true)
                {
                    ((DamageInfoController)item).Resume();
                }
            }

            foreach (var item in poolContainerPoints.GetAllPoolObjects())
            {
                if (item.PoolIfObjectActive() == true)
                {
                    ((PointsInfoController)item).Resume();
                }
            }
        }
    }
}
