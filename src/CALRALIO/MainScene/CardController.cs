/*
 * Holds a UI card's sprite and spell type, a battle-selection flag and a glow child, and finds or
 * adds the helper components that animate it, caching them after the first lookup. EnableGlow
 * checks the card's main RectTransformModifier, which is bound to the mainModel rect on first
 * lookup, to decide whether the glow's own modifier should also run its Deactivate animation.
 * GetGameObjectType reports CARD, which lets MoveToPointController cast an IGameObject back to
 * this class.
 */
namespace CALRALIO.MainScene
{
    using CALRALIO.Core;
    using CALRALIO.Types.SpellTypes;
    using UnityEngine.UI;
    using UnityEngine;

	public class CardController : MonoBehaviour, IGameObject
	{
        [SerializeField]
        RectTransform mainModel;
        [SerializeField]
        Image image;
        [SerializeField]
        private GameObject glow;

        private RectTransform hashRectTransform;
        private GameObject hashGameObject;
        private MoveTo3DUI hashMoveTo3D;
        private RectTransformModifier hashRectTransformModifier;
        private RectTransformModifier hashGlowRectTransformModifier;

        private SpellType spellType;
        /// <summary>
        /// Only stored and read back here; nothing in this class acts on it.
        /// </summary>
        private bool selectedForBattle = false;

        public CardController() {

        }

        public void SetSelectedForBattle(bool value) {
            this.selectedForBattle = value;
        }

        public bool GetSelectedForBattle() {
            return this.selectedForBattle;
        }

        public bool IfGlowEnable() {
            return this.glow.activeSelf;
        }

        public void EnableGlow() {
            this.glow.SetActive(true);
            // The glow is reset to a fixed 120 by 125 size each time it is shown, before any
            // animation below resizes it.
            this.GetGlowRectTransform().sizeDelta = new Vector2(120f, 125f);

            // Runs the glow's Deactivate when the main modifier is deactivating, or has finished
            // with the main model narrower than 110; for example, a finished card 100 wide
            // triggers it, while one 115 wide leaves the glow at 120 by 125.
            if (this.GetRectTransformModifier().IfDeactivating() || (this.GetRectTransformModifier().IfFinished() && this.GetMainModelRectTransform().sizeDelta.x < 110f)) {
                this.GetGlowRectTransformModifier().SetUiSprite(this.GetGlowRectTransform()).Deactivate(72f, 75f, 2f, 1f);
            }
        }

        public void DisableGlow() {
            this.glow.SetActive(false);
        }

		public void SetCardInfo(SettingsCards.CardInfo cardInfo) {
			this.image.sprite = cardInfo.sprite;
			this.spellType = cardInfo.spellType;
		}

        public RectTransform GetRectTransform() {
            return this.hashRectTransform ?? (this.hashRectTransform = base.GetComponent<RectTransform>());
        }

		public SpellType GetSpellType() {
			return this.spellType;
		}

        public RectTransform GetMainModelRectTransform() {
            return this.mainModel;
        }

        public RectTransform GetGlowRectTransform() {
            // Not cached: GetComponent runs on each call.
            return this.glow.GetComponent<RectTransform>();
        }

        public GameObject GetGameObject() {
            return this.hashGameObject ?? (this.hashGameObject = base.gameObject);
        }

        public MoveTo3DUI GetMoveTo3D() {
            if (this.hashMoveTo3D == null) this.hashMoveTo3D = base.GetComponent<MoveTo3DUI>();
            if (this.hashMoveTo3D == null) this.hashMoveTo3D = this.GetGameObject().AddComponent<MoveTo3DUI>();
            return this.hashMoveTo3D;
        }

        public RectTransformModifier GetRectTransformModifier() {
            // A cached modifier is returned as is, so the SetUiSprite binding to the main model
            // happens only on the first lookup, whether the component was found or added.
            if (this.hashRectTransformModifier) {
                return this.hashRectTransformModifier;
            }
            this.hashRectTransformModifier = base.GetComponent<RectTransformModifier>();
            if (!this.hashRectTransformModifier) {
                this.hashRectTransformModifier = this.GetGameObject().AddComponent<RectTransformModifier>();
            }
            return this.hashRectTransformModifier.SetUiSprite(this.GetMainModelRectTransform());
        }

        public RectTransformModifier GetGlowRectTransformModifier() {
            if (this.hashGlowRectTransformModifier) {
                return this.hashGlowRectTransformModifier;
            }
            this.hashGlowRectTransformModifier = this.glow.GetComponent<RectTransformModifier>();
            if (!this.hashGlowRectTransformModifier) {
                this.hashGlowRectTransformModifier = this.glow.AddComponent<RectTransformModifier>();
            }
            return this.hashGlowRectTransformModifier.SetUiSprite(this.GetGlowRectTransform());
        }

        public GameObjectType GetGameObjectType() {
            return GameObjectType.CARD;
        }
    }
}
