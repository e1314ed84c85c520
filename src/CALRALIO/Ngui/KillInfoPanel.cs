/*
 * Keeps a vertical feed of kill messages taken from a pool, with one row every 40 units downward
 * in creation order. CreateKillInfo colors a new entry, places it at the next row and subscribes
 * to its deactivation. The listener then removes that entry and moves the remaining rows up so
 * they stay packed from y 0.
 */
using UnityEngine;
using System.Collections.Generic;
using CALRALIO.Core.PoolManager;
using CALRALIO.Core;

namespace CALRALIO.Ngui
{
    public class KillInfoPanel : Panel
    {
        public enum KillInfoStatus
        {
            STATE_0 = 0,
            STATE_1,
            STATE_2
        }

        private Color team1;
        private Color team2;
        private int maxLablesCount;
        private float nguiKillInfoLifeTime;
        private List<NguiKillInfo> nguiKillInfoList;
        private PoolContainer<NguiKillInfo> poolContainerNguiKillInfo;
        private bool isEnable;

        protected override void InitializeInherit()
        {
            nguiKillInfoList = new List<NguiKillInfo>();

            poolContainerNguiKillInfo = ObjectReferences.poolManager.AddPoolConTainer(new PoolContainer<NguiKillInfo>().SetCreateObjectFunction(() =>
            {
                Transform label = CALRALIO_Helper.Instantiate(ObjectReferences.commonSettings.GetNguiKillInfoPrefab(), GetTransform(), new Vector3());
                return label.GetComponent<NguiKillInfo>();
            }));
        }

        /// <summary>
        /// The unsubscribe comes first because pooled entries are reused and subscribed again on
        /// each activation. Rows are then recomputed by index: after the top entry leaves, the
        /// entries at -40 and -80 move to 0 and -40.
        /// </summary>
        private void ListenerNguiKillInfoDeactivateEvent(NguiKillInfo script)
        {
            script.OnDeactivateEvent -= ListenerNguiKillInfoDeactivateEvent;
            nguiKillInfoList.Remove(script);

            for (int i = 0; i < nguiKillInfoList.Count; i++)
            {
                nguiKillInfoList[i].GetTransform().localPosition = new Vector3(0, i * -40, 0);
            }
        }

        public void SetNguiKillInfoLifeTime(float value)
        {
            nguiKillInfoLifeTime = value;
        }

        public void CreateKillInfo(int team, string text, KillInfoStatus killInfoStatus)
        {
            if (isEnable == false)
            {
                return;
            }

            Color color = team == 1 ? team1 : team2;

            // The oldest entry is dropped once the feed holds exactly maxLablesCount entries. The
            // new row lands in the freed slot only if this Deactivate call reaches the listener
            // before the position below is computed.
            if (nguiKillInfoList.Count == maxLablesCount)
            {
                nguiKillInfoList[0].Deactivate();
            }

            Vector3 position = new Vector3(0, nguiKillInfoList.Count * -40, 0);
            NguiKillInfo nguiKillInfo = poolContainerNguiKillInfo.GetObject();
            nguiKillInfo.Activate(nguiKillInfoLifeTime, color, position, text, killInfoStatus);
            nguiKillInfo.OnDeactivateEvent += ListenerNguiKillInfoDeactivateEvent;
            nguiKillInfoList.Add(nguiKillInfo);
        }

        public void SetColors(Color team1, Color team2)
        {
            this.team1 = team1;
            this.team2 = team2;
        }

        public void SetMaxLablesCount(int value)
        {
            maxLablesCount = value;
        }
    }
}
