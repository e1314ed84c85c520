/*
 * Inspector-set table that maps spell types to a caption and sprite, read either at random or by
 * spell type.
 */
using System;
using System.Linq;
using UnityEngine;
using CALRALIO.Types.SpellTypes;
using CALRALIO.Core;

namespace CALRALIO.MainScene
{
	public class SettingsCards : ManagerSettingsBase 
	{
		#region Properties
		[Serializable]
		public class CardInfo
		{
			public string caption;
			public SpellType spellType;
			public Sprite sprite;
		}

		[SerializeField]
		CardInfo[] cardInfo;
		#endregion

		#region Override
		protected override void InitializeInherit (GameEngineToken token)
		{

		}
		#endregion

		#region Methods
		public CardInfo GetRandomCardInfo ()
		{
			// Integer Random.Range excludes its maximum, so every entry can be chosen; the array
			// must not be empty.
			return cardInfo[UnityEngine.Random.Range (0, cardInfo.Length)];
		}

		public CardInfo GetCardInfo (SpellType spellType)
		{
			// Returns the first matching entry, or null when no entry has that spell type.
			return cardInfo.FirstOrDefault (card => card.spellType == spellType);
		}
		#endregion
	}
}
