/*
 * Counts spells by type in SpellHolder entries and runs optional AutoGenerateSpell generators that
 * add one unit at a time until a per-type cap is reached. Update must be called every tick. It
 * hands each generator the multiplier 1 - increasePrepareSpeedPercent, so a boost of 0.25 makes
 * each wait 75% of createSpeed. Generators read and add to the holders through the container, and
 * they report progress through OnAutoGenerateSpellUpdate. AddSpell and RemoveSpell raise the add
 * and remove events. Most mutators return this so calls can be chained, and Pause and Resume pass
 * straight through to the generators' timers.
 */
using System.Collections.Generic;
using CALRALIO.Core;
using CALRALIO.Types.SpellTypes;
using System.Linq;

namespace CALRALIO.Humanoid
{
    public class SpellContainer 
    {
        /// <summary>
        /// There is at most one holder per type, because AddSpell adds to an existing holder
        /// instead of creating a second one.
        /// </summary>
        private readonly List<SpellHolder> spellHolders;
        private readonly List<AutoGenerateSpell> autoGenerateSpells;

        /// <summary>
        /// Kept within 0..0.9 by IncreasePrepareSpeed for inputs above 1. An input of exactly 1 is
        /// stored as given and makes the multiplier 0, so the wait becomes zero.
        /// </summary>
        private float increasePrepareSpeedPercent;



        public delegate void AutoGenerateSpellUpdate(SpellType spellType, float percent);
        public delegate void ContainerSpellAction(SpellType spellType);

        public event AutoGenerateSpellUpdate OnAutoGenerateSpellUpdate;
        public event ContainerSpellAction OnAddContainerSpellAction;
        public event ContainerSpellAction OnRemoveContainerSpellAction;

        public SpellContainer()
        {
            spellHolders = new List<SpellHolder>();
            autoGenerateSpells = new List<AutoGenerateSpell>();
        }

       

        public void Update()
        {
            // The multiplier is only used when a generator creates a new timer, so a change of
            // speed affects the next unit and not the one already being prepared.
            autoGenerateSpells.ForEach(autoGenerateSpell => autoGenerateSpell.Update(this, 1 - increasePrepareSpeedPercent));
        }

        #region methods

        private SpellHolder GetSpellFromContainers(SpellType spellType)
        {
            return spellHolders.FirstOrDefault(spellContainer => spellContainer.GetSpellType() == spellType);
        }

        private AutoGenerateSpell GetAutoGenerateSpell(SpellType spellType)
        {
            return autoGenerateSpells.FirstOrDefault(spellContainer => spellContainer.GetSpellType() == spellType);
        }

        /// <summary>
        /// Replaces any generator for this type and adds one unit at once, which also raises the
        /// add event. Every call adds that unit, even when it only replaces a generator. The holder
        /// it creates lets the generator's Update run.
        /// </summary>
        public SpellContainer AddAutoGenerateSpell(SpellType spellType, int maxCount, float createSpeed)
        {
            RemoveAutoGenerateSpell(spellType);
            AddSpell(spellType,1);

            autoGenerateSpells.Add(new AutoGenerateSpell(spellType, 
                                                         maxCount,
                                                         createSpeed));
            return this;
        }

        /// <summary>
        /// Does nothing when no generator exists for the type. The held count is left unchanged
        /// either way.
        /// </summary>
        public SpellContainer RemoveAutoGenerateSpell(SpellType spellType)
        {
            var autoGenerateSpell = GetAutoGenerateSpell(spellType);

            if (autoGenerateSpell != null)
            {
                autoGenerateSpells.Remove(autoGenerateSpell);
            }

            return this;
        }

        public SpellContainer AddSpell(SpellType spellType,int count)
        {
            var spellHolder = GetSpellFromContainers(spellType);
            
            if (spellHolder == null)
            {
                spellHolders.Add(new SpellHolder(spellType, count));
            }
            else
            {
                spellHolder.IncreaseCount(count);
            }

            // Raised whether a new holder was created or an existing one was increased.
            OnAddContainerSpellAction?.Invoke(spellType);

            return this;
        }

        /// <summary>
        /// The remove event is raised even when no holder exists for the type and nothing changed.
        /// </summary>
        public SpellContainer RemoveSpell(SpellType spellType, int count)
        {
            var spellHolder = GetSpellFromContainers(spellType);

            spellHolder?.ReduceCount(count);

            OnRemoveContainerSpellAction?.Invoke(spellType);

            return this;
        }

        public bool IfHasSpells(SpellType spellType)
        {
            var spellContainer = GetSpellFromContainers(spellType);
           
            // A holder whose count has dropped to 0 still exists, but it counts here as having no
            // spells.
            return spellContainer != null && spellContainer.GetCount() != 0;
        }

        public List<SpellType> GetReadySpells()
        {
            // Lists the types with a nonzero count, in the order their holders were first added.
            return spellHolders.Where(spellHolder => spellHolder.GetCount() != 0).Select(spellHolder => spellHolder.GetSpellType()).ToList();
        }

        public int GetSpellsCount(SpellType spellType)
        {
            var spellContainer = GetSpellFromContainers(spellType);

            return spellContainer != null ? spellContainer.GetCount() : 0;      
        }

        public void Pause()
        {
            autoGenerateSpells.ForEach(autoGenerateSpell => autoGenerateSpell.Pause());
        }

        public void Resume()
        {
            autoGenerateSpells.ForEach(autoGenerateSpell => autoGenerateSpell.Resume());
        }

        public void IncreasePrepareSpeed(float percent)
        {
            if (percent > 1)
            {
                // For example, 1.5 becomes 0.9, which gives a multiplier of 0.1. Negative inputs
                // are not clamped and make waits longer than createSpeed.
                percent = 0.9f;
            }

            increasePrepareSpeedPercent = percent;
        }

        public void NormalizePrepareSpeed()
        {
            increasePrepareSpeedPercent = 0;
        }

        #endregion

        #region classes

        private class SpellHolder
        {
            private readonly SpellType spellType;

            private int count;

            public SpellHolder(SpellType spellType, int count)
            {
                this.spellType = spellType;
                this.count = count;
            }

            public SpellType GetSpellType()
            {
                return spellType;
            }

            public int GetCount()
            {
                return count;
            }

            public void IncreaseCount(int value)
            {
                count += value;
            }

            /// <summary>
            /// The count never goes below zero; for example, a count of 2 reduced by 5 ends at 0.
            /// </summary>
            public void ReduceCount(int value)
            {
                count -= value;
                if (count < 0)
                {
                    count = 0;
                }
            }
        }

        /// <summary>
        /// Refills one spell type toward maxCount, using a timer whose length is createSpeed times
        /// the multiplier passed to Update.
        /// </summary>
        private class AutoGenerateSpell
        {
            
            private readonly SpellType spellType;
            private readonly int maxCount;
            private readonly float createSpeed;

            private CALRALIO_Timer prepareTimer;

            public AutoGenerateSpell(SpellType spellType, int maxCount, float createSpeed)
            {
                this.spellType = spellType;
                this.maxCount = maxCount;
                this.createSpeed = createSpeed;
            }


            /// <summary>
            /// Runs only while the holder exists and is below maxCount. One tick creates the timer,
            /// for example Wait(7.5) for a createSpeed of 10 and a multiplier of 0.75. Later ticks
            /// report progress, and the ready tick adds a unit and clears the timer. The next timer
            /// is created on the following tick.
            /// </summary>
            public void Update(SpellContainer spellContainer,float increasePrepareSpeedPercent)
            {
                var spellHolder = spellContainer.GetSpellFromContainers(spellType);
                if (spellHolder != null && spellHolder.GetCount() < maxCount)
                {
                    if (prepareTimer == null)
                    {
                        prepareTimer = new CALRALIO_Timer().Wait(createSpeed*increasePrepareSpeedPercent);
                    }
                    else if(prepareTimer.IfReady())
                    {
                        spellContainer.AddSpell(spellType, 1);
                        prepareTimer = null;

                        if (spellContainer.OnAutoGenerateSpellUpdate != null)
                        {
                            // A percent of 1 marks that a whole unit has just been added.
                            spellContainer.OnAutoGenerateSpellUpdate.Invoke(spellType, 1);
                        }
                    }
                    else
                    {
                        if (spellContainer.OnAutoGenerateSpellUpdate != null)
                        {
                            spellContainer.OnAutoGenerateSpellUpdate.Invoke(spellType, (float)prepareTimer.GetPercentInDouble());
                        }
                    }
                }
            }

            public SpellType GetSpellType()
            {
                return spellType;
            }

            public void Pause()
            {
                // Between units prepareTimer is null, so there is nothing to pause.
                if (prepareTimer != null)
                {
                    prepareTimer.Pause();
                }
            }

            public void Resume()
            {
                if (prepareTimer != null)
                {
                    prepareTimer.Resume();
                }
            }
        }
        #endregion
    }
}
