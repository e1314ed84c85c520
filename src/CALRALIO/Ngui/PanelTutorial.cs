/*
 * Holds a spell card controller and a hand controller, both assigned in the inspector, hands them
 * out, and turns the panel's GameObject on and off.
 */
using UnityEngine;
using CALRALIO.Core;

namespace CALRALIO.Ngui
{
    public class PanelTutorial : Panel {
        public NguiSpellInfoController spellController;
        public NguiHandController nguiHandController;

		protected override void InitializeInherit() {
        }

        public NguiSpellInfoController GetSpellController() {
            return spellController;
        }

        public NguiHandController GetNguiHandController() {
            return nguiHandController;
        }

        public void Activate(NguiSpellInfoController spell) {
			GetGameObject ().SetActive (true);
        }

        public void Deactivate() {
			GetGameObject ().SetActive (false);
        }
    }
}
