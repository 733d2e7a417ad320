/*
 * Groups a numbered set of level-selection entries with a separate set of bonus entries. It
 * exposes both as read-only views over the lists passed in, unlocks entries, and works out the
 * group's lock and bonus state from the main levels only.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Collections.Generic;

namespace Render.Scenes.LevelSelection
{
	public class LevelGroup : IDisposable
    {
		public LevelGroup(int index, List<SelectableLevel> selectableLevels, List<SelectableLevel> bonusLevels)
		{
			this.Index = index;
			this._levels = selectableLevels;
			this._bonusLevels = bonusLevels;
			// The wrappers view the caller's lists directly rather than copies, so later changes
			// to those lists show through Levels and BonusLevels.
			this.Levels = new ReadOnlyCollection<SelectableLevel>(this._levels);
			this.BonusLevels = new ReadOnlyCollection<SelectableLevel>(this._bonusLevels);
		}

		public void UnlockBonusLevels()
		{
			for (int i = 0; i < this.BonusLevels.Count; i++)
			{
				this.BonusLevels[i].Unlock();
			}
		}

		public void Unlock(int levelIndex)
		{
			this.Levels[levelIndex].Unlock();
		}
		private List<SelectableLevel> _levels;
		private List<SelectableLevel> _bonusLevels;
		public ReadOnlyCollection<SelectableLevel> Levels { get; private set; }
		public ReadOnlyCollection<SelectableLevel> BonusLevels { get; private set; }
		public bool IsLocked
		{
			get
			{
				// Also true for an empty group, since All returns true when there are no elements.
				return this._levels.All((SelectableLevel t) => t.LevelState == LevelState.Locked);
			}
		}
		public bool AreBonusLevelUnlocked
		{
			get
			{
				// Scans back from index 5, so at least six main levels must exist. The last level
				// that is not Disabled decides the result: Complete or Solved gives true. For
				// example, if index 5 is Disabled and index 4 is Solved, the result is true.
				for (int i = 5; i >= 0; i--)
				{
					SelectableLevel selectableLevel = this._levels[i];
					if (selectableLevel.LevelState != LevelState.Disabled)
					{
						return selectableLevel.LevelState == LevelState.Complete || selectableLevel.LevelState == LevelState.Solved;
					}
				}
				return false;
			}
		}
		public int LevelCount
		{
			get
			{
				return this._levels.Count;
			}
		}
		public int Index { get; private set; }

		#region IDisposable

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (!disposing)
			{
				return;
			}
			if (this._levels != null)
			{
				// Empties the list that Levels wraps, so Levels reads as empty afterward.
				this._levels.Clear();
				this._levels = null;
			}
		}
		#endregion
	}
}
