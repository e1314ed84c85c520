/*
 * Places icons for bought spells into four slot rows, one for each team and spell kind. Each call
 * instantiates the spell prefab under this panel and moves it to the spell creation point of the
 * bottom-right anchor. It then has the icon's controller show it at the next free slot with the
 * current depth and attaches a points collector. The cursor for that row and the shared depth both
 * advance after each call, so icons line up left to right and later ones get higher depth.
 */
using UnityEngine;
using CALRALIO.Core;
using CALRALIO.Types;
using SpellTypes = CALRALIO.Types.SpellTypes;

namespace CALRALIO.Ngui
{
    public class PanelBoughtPlayerSpells : Panel
    {
        private float activeSpellXtem1;
        private float activeSpellYtem1;
        private float pasiveSpellXtem1;
        private float pasiveSpellYtem1;
        private float activeSpellXtem2;
        private float activeSpellYtem2;
        private float pasiveSpellXtem2;
        private float pasiveSpellYtem2;

        public int depth;

        /// <summary>
        /// Team 1 rows sit at y -115 and team 2 rows at y -40. Spells for the player start at x
        /// -288, the others at x -140, and depth starts again at 1.
        /// </summary>
        protected override void InitializeInherit()
        {
            depth = 1;
            activeSpellXtem1 = -288;
            activeSpellYtem1 = -115;
            pasiveSpellXtem1 = -140;
            pasiveSpellYtem1 = -115;

            activeSpellXtem2 = -288;
            activeSpellYtem2 = -40;
            pasiveSpellXtem2 = -140;
            pasiveSpellYtem2 = -40;
        }

        public NguiSpellInfoController CreateNguiSpellInfoController(SpellTypes.SpellType spellType, int team, bool isSpellForPlayer)
        {
            Transform transform = CALRALIO_Helper.Instantiate(ObjectReferences.commonSettings.GetSpellNguiInfoPrefab(), GetTransform(), team == 1 ? new Vector3(30, activeSpellYtem1) : new Vector3(30, activeSpellYtem2));
            transform.position = transform.position.ModifyReplaceValues(x: ObjectReferences.bottomRightAnchor.GetPanelPositionsHolder().GetPosition("CreateSpellPosition").x);

            float x;
            float y;

            // Any team other than 1 uses the team 2 slots. Each step is 25, so the third team-1
            // spell for the player goes to (-238, -115).
            if (team == 1)
            {
                if (isSpellForPlayer == true)
                {
                    x = activeSpellXtem1;
                    y = activeSpellYtem1;
                    activeSpellXtem1 += 25;
                }
                else
                {
                    x = pasiveSpellXtem1;
                    y = pasiveSpellYtem1;
                    pasiveSpellXtem1 += 25;
                }
            }
            else
            {
                if (isSpellForPlayer == true)
                {
                    x = activeSpellXtem2;
                    y = activeSpellYtem2;
                    activeSpellXtem2 += 25;
                }
                else
                {
                    x = pasiveSpellXtem2;
                    y = pasiveSpellYtem2;
                    pasiveSpellXtem2 += 25;
                }
            }


            NguiSpellInfoController nguiSpellInfoController = transform.GetComponent<NguiSpellInfoController>();
            nguiSpellInfoController.SetSpellType(spellType);
            nguiSpellInfoController.TaskShowBoughtSpell(new Vector3(x, y), depth);

            PointsDeathMatchCollector pointsCollector = nguiSpellInfoController.GetGameObject().AddComponent<PointsDeathMatchCollector>();

            if (team == 1)
            {
                pointsCollector.SetAlly();
            }
            else
            {
                pointsCollector.SetOpposite();
            }

            depth++;

            return nguiSpellInfoController;
        }
    }
}
