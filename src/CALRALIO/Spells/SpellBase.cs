/*
 * Base for spell effects. The constructors take a pooled SimpleSpellController from the spells
 * manager, activate it and set its sorting layer before the derived constructor runs, so
 * subclasses can configure it at once.
 */
using CALRALIO.Core;

namespace CALRALIO.Spells
{
	public abstract class SpellBase
	{
		#region Protected variables
			protected SimpleSpellController simpleSpellController;
		#endregion

		#region Constructors

		public SpellBase()
		{
			Initialize("SpellsAndBullets");
		}

		public SpellBase(string spriteLayer)
		{
			Initialize(spriteLayer);
		}
		#endregion

		void Initialize(string spriteLayer)
		{
			simpleSpellController = ObjectReferences.spellsManager.GetSimpleSpellController();
			simpleSpellController.Activate();
			simpleSpellController.SetSpriteLayer(spriteLayer);
		}
	}
}
