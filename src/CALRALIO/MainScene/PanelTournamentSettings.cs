/*
 * Tournament settings panel whose help buttons open pages of a SliderController. InitializeInherit
 * subscribes one listener to each help ButtonController, and each listener activates a slider by
 * index. The enable, disable and destroy hooks are empty, so this class adds no visibility or
 * cleanup behavior of its own.
 */
using CALRALIO.Core;
using CALRALIO.Types;
using UnityEngine;
using UnityEngine.UI;


namespace CALRALIO.MainScene
{
    public class PanelTournamentSettings : PanelBase
    {

        [SerializeField]
        private SliderController sliderController;

        [SerializeField]
        private ButtonController faqMaxNumberOfSpellsInHand;

        [SerializeField]
        private ButtonController faqSoldiersHealth;

        [SerializeField]
        private ButtonController faqSpellsCooldownSpeed;

        [SerializeField]
        private ButtonController faqRoundTime;

        [SerializeField]
        private ButtonController faqExtraCards;



        /// <summary>
        /// All five help buttons must be assigned in the inspector, since each one is dereferenced
        /// here.
        /// </summary>
        protected override void InitializeInherit(GameEngineToken token)
        {
            this.faqMaxNumberOfSpellsInHand.OnClickEvent += this.ListenerFaqMaxNumberOfSpellsInHand;
            this.faqSoldiersHealth.OnClickEvent += this.ListenerFaqSoldiersHealth;
            this.faqSpellsCooldownSpeed.OnClickEvent += this.ListenerFaqSpellsCooldownSpeed;
            this.faqRoundTime.OnClickEvent += this.ListenerFaqRoundTime;
            this.faqExtraCards.OnClickEvent += this.ListenerFaqExtraCards;
        }

        protected override void DestroyInherit(GameEngineToken token)
        {
        }

        protected override void EnableInherit()
        {
        }

        protected override void DisableInherit()
        {
        }

        private void ListenerFaqMaxNumberOfSpellsInHand()
        {
            // The max-spells help maps to index 0; the other four help buttons all map to index 1.
            this.sliderController.ActivateSlider(0);
        }

        private void ListenerFaqSoldiersHealth()
        {
            this.sliderController.ActivateSlider(1);
        }

        private void ListenerFaqSpellsCooldownSpeed()
        {
            this.sliderController.ActivateSlider(1);
        }

        private void ListenerFaqRoundTime()
        {
            this.sliderController.ActivateSlider(1);
        }

        private void ListenerFaqExtraCards()
        {
            this.sliderController.ActivateSlider(1);
        }
    }
}
