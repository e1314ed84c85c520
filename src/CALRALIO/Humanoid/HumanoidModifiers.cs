/*
 * Keeps at most one entry per modifier type in a list, found by type, so adding the same type
 * twice never stacks its effect. The owner must call Update for ticks to fire and lifetimes to
 * end, and Pause and Resume freeze every timer together. The isPaused flag they set is also read
 * when new timers start, so a timer started during a pause begins paused. Values come from
 * ObjectReferences.modifiersSettings, which must be registered before any modifier is added or
 * updated.
 */
using System.Collections.Generic;
using CALRALIO.Core;
using CALRALIO.Modifiers.Settings;
using CALRALIO.Types.ModifierTypes;

namespace CALRALIO.Humanoid
{
	/// <summary>
	/// The timed modifiers of one humanoid. Adding a modifier applies its effect to the owner through
	/// the owner's own Increase/Reduce/Confusion methods, and removing or expiring it takes the effect
	/// back. Heal and poison act in ticks while they last. A lifetime of -1 takes the lifetime from
	/// ModifiersSettings; a modifier without settings (CONFUSION) or with a negative lifetime lasts
	/// until it is removed. Adding a type that is already on restarts its lifetime only.
	/// </summary>
	public class HumanoidModifiers
	{
		/// <summary>
		/// One active modifier. Its type is the key that Find, RemoveModifier and the effect switch
		/// use.
		/// </summary>
		private class Modifier
		{
			internal ModifierType modifierType;
			internal CALRALIO_Timer lifeTimer; // null while unlimited
			internal CALRALIO_Timer tickTimer; // heal and poison only
		}

		private HumanoidController owner;
		private List<Modifier> modifiers = new List<Modifier>();
		private bool isPaused;

		public HumanoidModifiers(HumanoidController owner)
		{
			this.owner = owner;
		}

		public void AddModifier(ModifierType modifierType, float lifeTime)
		{
			ModifierSettings settings = GetSettings(modifierType);
			// A CONFUSION added with -1 has no settings, so its lifetime stays -1 and it gets no
			// life timer further down.
			if(lifeTime == -1 && settings != null)
				lifeTime = settings.GetLlifeTime();

			Modifier modifier = Find(modifierType);
			// The effect is applied only when the type is new. Two SPEED_INCREASE adds raise speed
			// once, and a single RemoveModifier takes it all back.
			if(modifier == null)
			{
				modifier = new Modifier { modifierType = modifierType };
				modifiers.Add(modifier);
				
				// The first heal or poison tick comes one tick delay after adding, not at once. A
				// re-add keeps the running tick timer.
				if(modifierType == ModifierType.HEAL || modifierType == ModifierType.POISON)
					modifier.tickTimer = StartTimer(GetTickDelay(modifierType));
				
				ApplyEffect(modifierType, true);
			}
			
			// Replacing the timer restarts the lifetime on every add. A negative lifetime also
			// turns a limited modifier into an unlimited one.
			modifier.lifeTimer = lifeTime < 0 ? null : StartTimer(lifeTime);
		}

		public bool IfHasModifier(ModifierType modifierType)
		{
			return Find(modifierType) != null;
		}

		public void RemoveModifier(ModifierType modifierType)
		{
			Modifier modifier = Find(modifierType);
			if(modifier == null)
				return;
			
			modifiers.Remove(modifier);
			// Heal and poison have no case in ApplyEffect, so removing them only stops their
			// ticks.
			ApplyEffect(modifierType, false);
		}

		public void RemoveAllModifiers()
		{
			// Walks backwards because each RemoveModifier shrinks the list.
			for(int i = modifiers.Count - 1; i >= 0; i--)
				RemoveModifier(modifiers[i].modifierType);
		}

		public void Pause()
		{
			isPaused = true;
			
			foreach(Modifier modifier in modifiers)
			{
				if(modifier.lifeTimer != null) modifier.lifeTimer.Pause();
				if(modifier.tickTimer != null) modifier.tickTimer.Pause();
			}
		}

		public void Resume()
		{
			isPaused = false;
			
			foreach(Modifier modifier in modifiers)
			{
				if(modifier.lifeTimer != null) modifier.lifeTimer.Resume();
				if(modifier.tickTimer != null) modifier.tickTimer.Resume();
			}
		}

		public void Update()
		{
			// Works on a copy: a poison tick can kill the owner, which removes every modifier.
			foreach(Modifier modifier in modifiers.ToArray())
			{
				// Skips entries that an earlier entry's tick removed in this same pass.
				if(!modifiers.Contains(modifier))
					continue;
				
				if(modifier.tickTimer != null && modifier.tickTimer.IfReady())
				{
					// The next tick is timed from now with the current delay setting, so one
					// Update fires at most one tick per modifier even after a long frame.
					modifier.tickTimer = StartTimer(GetTickDelay(modifier.modifierType));
					
					if(modifier.modifierType == ModifierType.HEAL)
						owner.AddHealth(ObjectReferences.modifiersSettings.GetHealModifierSettings().GetHealValue());
					else
						owner.Damage(ObjectReferences.modifiersSettings.GetPoisonModifierSettings().GetHealthReduceValue());
				}
				
				// Checked again because the tick above may have removed the modifier. A tick that
				// falls due in the same frame as expiry is still applied first.
				if(modifiers.Contains(modifier) && modifier.lifeTimer != null && modifier.lifeTimer.IfReady())
					RemoveModifier(modifier.modifierType);
			}
		}

		private Modifier Find(ModifierType modifierType)
		{
			return modifiers.Find(modifier => modifier.modifierType == modifierType);
		}

		private CALRALIO_Timer StartTimer(float seconds)
		{
			CALRALIO_Timer timer = new CALRALIO_Timer().Wait(seconds);
			// A timer paused right after Wait keeps its full wait as time left. For example, 5 s
			// started while paused still has 5 s left on Resume.
			if(isPaused) timer.Pause();
			return timer;
		}

		private float GetTickDelay(ModifierType modifierType)
		{
			return modifierType == ModifierType.HEAL ? ObjectReferences.modifiersSettings.GetHealModifierSettings().GetHealSpeed()
			                                         : ObjectReferences.modifiersSettings.GetPoisonModifierSettings().GetHealthReduceSpeed();
		}

		private ModifierSettings GetSettings(ModifierType modifierType)
		{
			ModifiersSettings settings = ObjectReferences.modifiersSettings;
			
			switch(modifierType)
			{
				case ModifierType.HEAL: return settings.GetHealModifierSettings();
				case ModifierType.POISON: return settings.GetPoisonModifierSettings();
				case ModifierType.SPEED_INCREASE: return settings.GetSpeedIncreaseModifierSettings();
				case ModifierType.SPEED_REDUCE: return settings.GetSpeedReduceModifierSettings();
				case ModifierType.SHIELD_INCREASE: return settings.GetShieldIncreaseModifierSettings();
				case ModifierType.SHIELD_REDUCE: return settings.GetShieldReduceModifierSettings();
				case ModifierType.STRENGTH_INCREASE: return settings.GetStrengthIncreaseModifierSettings();
				case ModifierType.STRENGTH_REDUCE: return settings.GetStrengthReduceModifierSettings();
			}
			
			// CONFUSION and any other unlisted type have no settings, so they keep a -1 lifetime.
			return null;
		}

		/// <summary>
		/// Applies (on) or takes back (!on) the lasting part of a modifier.
		/// </summary>
		private void ApplyEffect(ModifierType modifierType, bool on)
		{
			ModifiersSettings settings = ObjectReferences.modifiersSettings;
			
			switch(modifierType)
			{
				case ModifierType.SPEED_INCREASE:
					float speedIncrease = settings.GetSpeedIncreaseModifierSettings().GetIncreaseValue();
					// Taking back uses the setting's current value. If it changed while the
					// modifier was on, the owner does not return exactly to the value it had
					// before.
					if(on) owner.IncreaseSpeed(speedIncrease); else owner.ReduceSpeed(speedIncrease);
					break;
				case ModifierType.SPEED_REDUCE:
					float speedReduce = settings.GetSpeedReduceModifierSettings().GetReduceValue();
					if(on) owner.ReduceSpeed(speedReduce); else owner.IncreaseSpeed(speedReduce);
					break;
				case ModifierType.SHIELD_INCREASE:
					float shildIncrease = settings.GetShieldIncreaseModifierSettings().GetIncreaseValue();
					if(on) owner.IncreaseShild(shildIncrease); else owner.ReduceShild(shildIncrease);
					break;
				case ModifierType.SHIELD_REDUCE:
					float shildReduce = settings.GetShieldReduceModifierSettings().GetReduceValue();
					if(on) owner.ReduceShild(shildReduce); else owner.IncreaseShild(shildReduce);
					break;
				case ModifierType.STRENGTH_INCREASE:
					float strengthIncrease = settings.GetStrengthIncreaseModifierSettings().GetIncreaseValue();
					if(on) owner.IncreaseStrength(strengthIncrease); else owner.ReduceStrength(strengthIncrease);
					break;
				case ModifierType.STRENGTH_REDUCE:
					float strengthReduce = settings.GetStrengthReduceModifierSettings().GetReduceValue();
					if(on) owner.ReduceStrength(strengthReduce); else owner.IncreaseStrength(strengthReduce);
					break;
				case ModifierType.CONFUSION:
					if(on) owner.EnableConfusion(); else owner.DisableConfusion();
					break;
			}
		}
	}
}
