/*
 * Maps spell animation types to sprite arrays and steps through frames. The stateful GetSprite
 * advances an index within a range, wrapping or bouncing, and returns the sprite at the new index;
 * the other overload fetches one frame by index.
 */
using System.Linq;

using UnityEngine;

using CALRALIO.Core;
using CALRALIO.Types;
using SpellAnimationTypes = CALRALIO.Types.SpellAnimationTypes;

namespace CALRALIO.Spells
{
	public class SpellAnimationsSettings : MonoBehaviour
	{
		public SpellAnimation[] apellAnimations;

		public void Awake()
		{
			ObjectReferences.spellAnimationsSettings = this;
		}

		public Sprite GetSprite(out int newIndex, out bool newDirection, bool forward, bool reverse, int currentIndex, SpellAnimationTypes.SpellAnimationType spellAnimationType, int firstIndex, int lastIndex)
		{
			SpellAnimation spellAnimation = apellAnimations.FirstOrDefault(animation => animation.spellAnimationType == spellAnimationType);

			newDirection = forward;
			// A one-frame range stays put. At an end, without reverse the index wraps to the other
			// end; with reverse it turns around, e.g. first 0, last 3, forward at 3 gives index 2
			// and direction false.
			if (firstIndex == lastIndex)
			{
				newIndex = firstIndex;
			}
			else {
				if (forward)
				{
					if (currentIndex >= lastIndex)
					{
						if (!reverse)
						{
							newIndex = firstIndex;
						}
						else {
							newDirection = false;
							newIndex = currentIndex - 1;
						}
					}
					else {
						newIndex = currentIndex + 1;
					}
				}
				else {
					if (currentIndex <= firstIndex)
					{
						if (!reverse)
						{
							newIndex = lastIndex;
						}
						else {
							newDirection = true;
							newIndex = currentIndex + 1;
						}
					}
					else {
						newIndex = currentIndex - 1;
					}
				}
			}
			return spellAnimation.sprites[newIndex];
		}

		public Sprite GetSprite(SpellAnimationTypes.SpellAnimationType spellAnimationType, int index)
		{
			SpellAnimation spellAnimation = apellAnimations.FirstOrDefault(animation => animation.spellAnimationType == spellAnimationType);
			// Returns null when the type has no entry or the index is past the last sprite.
			if (spellAnimation != null && spellAnimation.sprites.Length > index)
			{
				return spellAnimation.sprites[index];
			}

			return null;
		}

		[System.Serializable]
		public class SpellAnimation
		{
			public string caption;

			public SpellAnimationTypes.SpellAnimationType spellAnimationType;

			public Sprite[] sprites;
		}
	}
}
