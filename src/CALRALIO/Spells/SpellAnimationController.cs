/*
 * Steps a SpriteRenderer through a range of sprite frames of one animation type on a timer, and
 * raises events as the range is traversed. Callers set it up through the chained setters and call
 * Update every frame. Each time the timer is ready, ChangeSprite asks the shared
 * spellAnimationsSettings for the next sprite, index and direction. A range whose first and last
 * index are equal is drawn once when it is set and is never advanced.
 */
using CALRALIO.Core;
using CALRALIO.Types.SpellAnimationTypes;
using UnityEngine;

namespace CALRALIO.Spells
{
	public class SpellAnimationController
	{
		#region Private variables
		/// <summary>
		/// NONE keeps Update from stepping until SetSpellAnimationParameters assigns a real type.
		/// </summary>
		SpellAnimationType spellAnimationType = SpellAnimationType.NONE;
		SpriteRenderer spriteRenderer;
		float changeDelay;
		readonly CALRALIO_Timer changeTimer;
		int firstIndex;
		int lastIndex;
		int currentIndex;
		/// <summary>
		/// Handed to the settings lookup and replaced by the direction it returns; reset to forward
		/// whenever parameters are set or reverse is turned off.
		/// </summary>
		bool forwardDirrection;
		bool reverse;
		#endregion

		#region Public methods

		public delegate void AnimationAction();
		public event AnimationAction OnFinalSpriteReachedAction;
		public event AnimationAction OnFinalSpriteShownAction;
		public event AnimationAction OnFirstSpriteReachedAction;
		public event AnimationAction OnSpriteChanged;
		#endregion
		
		#region Public Unity methods

		public SpellAnimationController(SpriteRenderer spriteRenderer)
		{
			this.spriteRenderer = spriteRenderer;
			changeTimer = new CALRALIO_Timer();
			currentIndex = 0;
		}

		public void Update()
		{
			// Single-frame ranges are drawn by SetSpellAnimationParameters instead, so they are
			// skipped here.
			if(firstIndex == lastIndex || spellAnimationType == SpellAnimationType.NONE || !changeTimer.IfReady())
				return;

			changeTimer.Wait(changeDelay);
			ChangeSprite();
		}
		
		public void ActivateCurrentFrameSprit()
		{
			Sprite newSprite = ObjectReferences.spellAnimationsSettings.GetSprite(spellAnimationType, currentIndex);
			// A null lookup result leaves the sprite already shown in place rather than blanking
			// it.
			if(newSprite != null)
				spriteRenderer.sprite = newSprite;
		}

		public void Pause()
		{
			// Only frame stepping stops; the sprite stays on screen.
			changeTimer.Pause();
		}

		public void HideSprite()
		{
			spriteRenderer.sprite = null;
		}

		public void Resume()
		{
			changeTimer.Resume();
		}
		#endregion

		#region Private helper methods

		void ChangeSprite()
		{
			int newIndex;
			bool newDirrection;
			spriteRenderer.sprite = ObjectReferences.spellAnimationsSettings.GetSprite(out newIndex, out newDirrection, forwardDirrection, reverse, currentIndex, spellAnimationType, firstIndex, lastIndex);
			
			if(firstIndex != lastIndex)
			{
				// Events fire while currentIndex still holds the old frame, so a handler calling
				// GetFrame sees the frame before this step. Landing on firstIndex raises
				// FinalSpriteShown, landing on lastIndex raises FinalSpriteReached, and any other
				// index raises SpriteChanged.
				if(newIndex == firstIndex)
				{
					if(OnFinalSpriteShownAction != null)
						OnFinalSpriteShownAction();
					// In reverse mode, coming back to firstIndex is also reported as reaching the
					// first sprite.
					if(reverse && OnFirstSpriteReachedAction != null)
						OnFirstSpriteReachedAction();
				}
				else if(newIndex == lastIndex)
				{
					if(OnFinalSpriteReachedAction != null)
						OnFinalSpriteReachedAction();
				}
				else
				{
					if(OnSpriteChanged != null)
						OnSpriteChanged();
				}
			}
			currentIndex = newIndex;
			forwardDirrection = newDirrection;		
		}
		#endregion

		#region Public helper methods

		public SpellAnimationController SetSpellAnimationParameters(SpellAnimationType spellAnimationType, int firstIndex, int lastIndex)
		{
			this.spellAnimationType = spellAnimationType;
			this.firstIndex = firstIndex;
			this.lastIndex = lastIndex;
			// Reverse is cleared here, so ActivateReverse has to be called after this setter, not
			// before.
			forwardDirrection = true;
			reverse = false;

			// Update never advances a single-frame range, so its one sprite is drawn here, and
			// ChangeSprite skips its events for it.
			if(this.firstIndex == this.lastIndex)	{ChangeSprite();}

			return this;
		}

		public SpellAnimationController SetChangeDelay(float value)
		{
			changeDelay = value;
			return this;
		}

		public SpellAnimationController ActivateReverse()
		{
			reverse = true;
			return this;
		}

		public int GetFrame()
		{
			return currentIndex;
		}

		public void SetCurrentFrame(int value)
		{
			// This does not redraw; SimpleSpellController follows it with
			// ActivateCurrentFrameSprit.
			currentIndex = value;
		}

		public SpellAnimationController DeactivateReverse()
		{
			reverse = false;
			forwardDirrection = true;
			return this;
		}
		
		#endregion
	}
}
