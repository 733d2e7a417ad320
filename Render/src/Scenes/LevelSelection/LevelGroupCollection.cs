/*
 * Builds a fixed grid of 9 level groups, each with 6 regular and 3 bonus levels, and tracks unlock
 * progress and the current level. Each level's vitals are read from a resource stream as the grid
 * is built. Progress is kept as the furthest unlocked (group, level) pair, which the
 * Level_Unlocked handler moves forward. Load rebuilds unlocked and completed states from that pair
 * and re-solves the levels listed in the saved XML, and Save writes them back. A
 * CurrentLevelChanged message from the EventAggregator sets the current level, saves, and raises
 * NewSceneRequested for the level scene.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Xml.Linq;
using GalraLin;
using GalraLin.Events;
using GalraLin.XML;

namespace Render.Scenes.LevelSelection
{
    public class LevelGroupCollection : IDisposable
    {
        private List<LevelGroup> _levelGroups;
        private IXMLLoader _xmlLoader;
        /// <summary>
        /// While true, Level_Unlocked ignores unlock events, so Unlock calls made during Load don't
        /// overwrite the progress indices just read from the file.
        /// </summary>
        private bool _suppressLevelUnlockedListener;
        public ReadOnlyCollection<LevelGroup> LevelGroups { get; private set; }
        /// <summary>
        /// Together with LastUnlockedLevelIndex this forms the furthest unlocked position, compared
        /// group first and then level. Group index 9, one past the last group, means everything
        /// including the final group's bonus levels is open.
        /// </summary>
        public int LastUnlockedGroupIndex { get; private set; }
        public int LastUnlockedLevelIndex { get; private set; }
        public int CurrentGroupIndex => CurrentLevel.GroupIndex;
        public int CurrentLevelIndex => CurrentLevel.LevelIndex;
        public SelectableLevel CurrentLevel { get; private set; }
        /// <summary>
        /// Stays true only while no progress beyond group 0, level 0 has been loaded, and UnlockAll
        /// clears it.
        /// </summary>
        public bool ForceShowIntro { get; set; } = true;
        public event EventHandler<SceneType> NewSceneRequested;

        public LevelGroupCollection(IXMLLoader xmlLoader)
        {
            _xmlLoader = xmlLoader;
            // Passed by ref through every CreateSelectableLevel call, so each level's default
            // character depends on the levels built before it.
            PreferredCharacter defaultPlayerCharacter = PreferredCharacter.Wark;
            List<LevelGroup> levelGroups = new List<LevelGroup>();
            for (int i = 0; i < 9; ++i)
            {
                List<SelectableLevel> levels = new List<SelectableLevel>();
                for (int j = 0; j < 6; ++j)
                {
                    SelectableLevel level = CreateSelectableLevel(i, j, false, ref defaultPlayerCharacter);
                    levels.Add(level);
                    level.Unlocked += Level_Unlocked;
                }
                List<SelectableLevel> bonusLevels = new List<SelectableLevel>();
                for (int j = 0; j < 3; ++j)
                {
                    SelectableLevel level = CreateSelectableLevel(i, j, true, ref defaultPlayerCharacter);
                    bonusLevels.Add(level);
                }
                LevelGroup levelGroup = new LevelGroup(i, levels, bonusLevels);
                levelGroups.Add(levelGroup);
            }
            _levelGroups = levelGroups;
            LevelGroups = new ReadOnlyCollection<LevelGroup>(_levelGroups);
            // CurrentGroupIndex and CurrentLevelIndex dereference CurrentLevel, so it must be set
            // before anything reads them, including Save.
            CurrentLevel = GetSelectableLevel(0, 0, false);
            // The subscription lasts until Dispose removes it.
            EventAggregator.Subscribe<CurrentLevelChangedEventArgs>(CurrentLevelChanged);
        }

        /// <summary>
        /// Builds the level, reads its vitals from "Content/Levels/&lt;level name&gt;.jig" and
        /// hooks its Unlocked event.
        /// </summary>
        private SelectableLevel CreateSelectableLevel(int groupIndex, int levelIndex, bool isBonusLevel, ref PreferredCharacter defaultCharacter)
        {
            SelectableLevel level = new SelectableLevel(groupIndex, levelIndex, isBonusLevel);
            Stream stream = _xmlLoader.GetResourceStream("Content/Levels/" + level.GetLevelName() + ".jig");
            level.ReadVitals(stream, defaultCharacter);
            level.Unlocked += Level_Unlocked;
            // Flips the running default whenever a level prefers the current default. For example,
            // if the default is Wark and a level prefers Wark, the next level's default becomes
            // the opposite character.
            if (level.PreferredCharacter == defaultCharacter)
            {
                defaultCharacter = PlayerCharacterUtilities.GetOppositeCharacter(defaultCharacter);
            }
            return level;
        }

        /// <summary>
        /// Saves before requesting the scene, so the newly chosen level is stored even if the scene
        /// change fails.
        /// </summary>
        private void CurrentLevelChanged(CurrentLevelChangedEventArgs e)
        {
            CurrentLevel = e.Level;
            Save();
            NewSceneRequested?.Invoke(this, SceneType.Level);
        }

        public void RequestIntroMovie()
        {
            NewSceneRequested?.Invoke(this, SceneType.Intro);
        }

        /// <summary>
        /// Unlocks and completes every regular level and opens each group's bonus levels.
        /// Level_Unlocked is not suppressed here, so any Unlocked events raised move the progress
        /// indices before Save stores them.
        /// </summary>
        public void UnlockAll()
        {
            for (int i = 0; i < LevelGroups.Count; ++i)
            {
                for (int j = 0; j < LevelGroups[i].LevelCount; ++j)
                {
                    LevelGroups[i].Levels[j].Unlock();
                    LevelGroups[i].Levels[j].Complete();
                }
                LevelGroups[i].UnlockBonusLevels();
            }
            ForceShowIntro = false;
            Save();
        }

        /// <summary>
        /// The level stays the same when the current level is a bonus level, which gives null, or
        /// the last reachable one, which gives the same level back.
        /// </summary>
        public void IncrementCurrentLevel()
        {
            if (GetNextSelectableLevel(CurrentLevel) != null)
            {
                CurrentLevel = GetNextSelectableLevel(CurrentLevel);
            }
        }

        /// <summary>
        /// Returns null for bonus levels. Otherwise it returns the next regular level that is not
        /// Disabled, or the given level when none remains.
        /// </summary>
        public SelectableLevel GetNextSelectableLevel(SelectableLevel selectableLevel)
        {
            if(selectableLevel.IsBonusLevel)
            {
                return null;
            }

            SelectableLevel result = null;
            int groupIndex = selectableLevel.GroupIndex;
            int levelIndex = selectableLevel.LevelIndex;
            // Steps through the grid in order until a non-Disabled level turns up. Stepping past
            // group 8 makes GetSelectableLevel return null, so the loop runs once more and hits
            // the bound check below.
            while(result == null || result.LevelState == LevelState.Disabled)
            {
                if(groupIndex >= LevelGroups.Count)
                {
                    return selectableLevel;
                }
                // Level index 5 is the last regular slot, so it wraps to level 0 of the next
                // group. For example, (2,5) steps to (3,0).
                if(levelIndex >= 5)
                {
                    levelIndex = 0;
                    ++groupIndex;
                }
                else
                {
                    ++levelIndex;
                }
                result = GetSelectableLevel(groupIndex, levelIndex, false);
            }
            return result;
        }

        public LevelGroup GetPreviousLevelGroup(LevelGroup levelGroup)
        {
            if(IsLowestGroupIndex(levelGroup.Index))
            {
                return null;
            }
            return LevelGroups[levelGroup.Index - 1];
        }

        public LevelGroup GetNextLevelGroup(LevelGroup levelGroup)
        {
            if(IsHighestGroupIndex(levelGroup.Index))
            {
                return null;
            }
            return LevelGroups[levelGroup.Index + 1];
        }

        /// <summary>
        /// The value 8 matches the 9 groups built in the constructor.
        /// </summary>
        public bool IsHighestGroupIndex(int groupIndex)
        {
            return groupIndex >= 8;
        }

        public bool IsLowestGroupIndex(int groupIndex)
        {
            return groupIndex <= 0;
        }

        /// <summary>
        /// Moves the progress pair forward only. For example, unlocking (1,4) after (1,2) sets the
        /// level index to 4, while unlocking (0,5) after (1,2) changes nothing.
        /// </summary>
        private void Level_Unlocked(object sender, EventArgs e)
        {
            if(_suppressLevelUnlockedListener)
            {
                return;
            }
            SelectableLevel level = sender as SelectableLevel;
            if(level.GroupIndex > LastUnlockedGroupIndex)
            {
                LastUnlockedGroupIndex = level.GroupIndex;
                LastUnlockedLevelIndex = level.LevelIndex;
            }
            else if(level.GroupIndex == LastUnlockedGroupIndex && level.LevelIndex > LastUnlockedLevelIndex)
            {
                LastUnlockedLevelIndex = level.LevelIndex;
            }
            // Once the final group's bonus levels are open, progress is pushed to (9,0). On the
            // next Load this makes every regular level count as before the last position, so all
            // of them unlock and complete.
            if(level.GroupIndex == 8)
            {
                if(LevelGroups[level.GroupIndex].AreBonusLevelUnlocked)
                {
                    LastUnlockedGroupIndex = 9;
                    LastUnlockedLevelIndex = 0;
                }
            }
        }

        /// <summary>
        /// If there is no save file, only the first level is unlocked and the progress indices keep
        /// their current values.
        /// </summary>
        public void Load()
        {
            _suppressLevelUnlockedListener = true;
            XElement root = _xmlLoader.GetXMLFile(@"Levels.ini");
            if (root == null)
            {
                LevelGroups[0].Levels[0].Unlock();
                _suppressLevelUnlockedListener = false;
                return;
            }
            LastUnlockedGroupIndex = root.ReadAttribute<int>("LastUnlockedGroupIndex");
            LastUnlockedLevelIndex = root.ReadAttribute<int>("LastUnlockedLevelIndex");
            int groupIndex = root.ReadAttribute<int>("CurrentGroupIndex");
            int levelIndex = root.ReadAttribute<int>("CurrentLevelIndex");
            bool isBonusLevel = root.ReadAttribute<bool>("IsBonusLevel");
            // A saved current level with an index past the grid's upper bounds gives null, so it
            // falls back to the first level.
            CurrentLevel = GetSelectableLevel(groupIndex, levelIndex, isBonusLevel);
            if (CurrentLevel == null)
            {
                CurrentLevel = GetSelectableLevel(0, 0, false);
            }
            
            XElement selectableLevelsElement = root.Element("SelectableLevels");
            for (int g = 0; g < LevelGroups.Count; ++g)
            {
                for(int l = 0; l < LevelGroups[g].LevelCount; ++l)
                {
                    SelectableLevel selectableLevel = GetSelectableLevel(g, l, false);
                    // Unlocks every regular level at or before the saved position. For example,
                    // with last unlocked (2,3), groups 0–1 unlock fully and group 2 unlocks levels
                    // 0–3.
                    if(selectableLevel.GroupIndex < LastUnlockedGroupIndex || 
                        (selectableLevel.GroupIndex == LastUnlockedGroupIndex && selectableLevel.LevelIndex <= LastUnlockedLevelIndex))
                    {
                        LevelGroups[g].Unlock(l);
                        // Inside the outer condition, the second clause only matters when the
                        // group equals the last group. As a result, every unlocked level before
                        // the last one is completed, and the last one stays unlocked but not
                        // completed. With (2,3), levels (2,0) to (2,2) are completed.
                        if(selectableLevel.GroupIndex < LastUnlockedGroupIndex ||
                            selectableLevel.LevelIndex < LastUnlockedLevelIndex)
                        {
                            LevelGroups[g].Levels[l].Complete();
                        }
                        // Any unlocked level past the very first means saved progress exists, so
                        // the intro no longer has to be shown.
                        if(l > 0 || g > 0)
                        {
                            ForceShowIntro = false;
                        }
                    }
                }
                if(LevelGroups[g].AreBonusLevelUnlocked)
                {
                    LevelGroups[g].UnlockBonusLevels();
                }
            }
            // Older or partial files without a SelectableLevels element still get the unlock pass
            // above. The suppress flag must be cleared on this early return as well.
            if (selectableLevelsElement == null)
            {
                _suppressLevelUnlockedListener = false;
                return;
            }
            // Entries whose indices fall past the grid's upper bounds give null and are skipped.
            foreach (XElement levelElement in selectableLevelsElement.Elements())
            {
                SelectableLevel selectableLevel = GetSelectableLevel(levelElement.ReadAttribute<int>("GroupIndex"), 
                    levelElement.ReadAttribute<int>("LevelIndex"), levelElement.ReadAttribute<bool>("IsBonusLevel"));
                selectableLevel?.Solve();
            }
            _suppressLevelUnlockedListener = false;
        }

        /// <summary>
        /// Writes the same attribute names Load reads, so a save followed by a load restores the
        /// progress pair and the current level.
        /// </summary>
        public void Save()
        {
            XElement root = new XElement("LevelGroupCollection");
            root.WriteAttribute<int>("LastUnlockedGroupIndex", LastUnlockedGroupIndex);
            root.WriteAttribute<int>("LastUnlockedLevelIndex", LastUnlockedLevelIndex);
            root.WriteAttribute<int>("CurrentGroupIndex", CurrentGroupIndex);
            root.WriteAttribute<int>("CurrentLevelIndex", CurrentLevelIndex);
            root.WriteAttribute<bool>("IsBonusLevel", CurrentLevel.IsBonusLevel);
            XElement selectableLevelsElement = new XElement("SelectableLevels");
            root.Add(selectableLevelsElement);
            for (int g = 0; g < LevelGroups.Count; ++g)
            {
                for (int l = 0; l < LevelGroups[g].LevelCount; ++l)
                {
                    SelectableLevel selectableLevel = GetSelectableLevel(g, l, false);
                    WriteSelectableLevelToXElement(selectableLevelsElement, selectableLevel);
                }
            }
            for (int g = 0; g < LevelGroups.Count; ++g)
            {
                for (int b = 0; b < LevelGroups[g].BonusLevels.Count; ++b)
                {
                    SelectableLevel selectableLevel = GetSelectableLevel(g, b, true);
                    WriteSelectableLevelToXElement(selectableLevelsElement, selectableLevel);
                }
            }
            _xmlLoader.SaveXMLFile("Levels.ini", root);
        }

        /// <summary>
        /// Only Solved levels are stored. Unlocked and completed states are not saved per level,
        /// because Load rebuilds them from the progress pair.
        /// </summary>
        private void WriteSelectableLevelToXElement(XElement selectableLevelsElement, SelectableLevel level)
        {
            if(level.LevelState == LevelState.Solved)
            {
                XElement element = new XElement("SelectableLevel");
                element.WriteAttribute<int>("GroupIndex", level.GroupIndex);
                element.WriteAttribute<int>("LevelIndex", level.LevelIndex);
                element.WriteAttribute<bool>("IsBonusLevel", level.IsBonusLevel);
                selectableLevelsElement.Add(element);
            }
        }

        /// <summary>
        /// Checks only the upper bounds: 6 slots for regular levels and 3 for bonus levels. An
        /// index past these gives null.
        /// </summary>
        private SelectableLevel GetSelectableLevel(int groupIndex, int levelIndex, bool isBonusLevel)
        {
            if(!isBonusLevel)
            {
                if(groupIndex >= LevelGroups.Count || levelIndex >= 6)
                {
                    return null;
                }
                return LevelGroups[groupIndex].Levels[levelIndex];
            }
            else
            {
                if(groupIndex >= LevelGroups.Count || levelIndex >= 3)
                {
                    return null;
                }
                return LevelGroups[groupIndex].BonusLevels[levelIndex];
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Setting LevelGroups to null makes a second call skip all the work.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing && LevelGroups != null)
            {
                for (int g = 0; g < LevelGroups.Count; ++g)
                {
                    for (int l = 0; l < LevelGroups[g].LevelCount; ++l)
                    {
                        LevelGroups[g].Levels[l].Unlocked -= Level_Unlocked;
                    }
                    LevelGroups[g].Dispose();
                }
                LevelGroups = null;
                EventAggregator.Unsubscribe<CurrentLevelChangedEventArgs>(CurrentLevelChanged);
            }
        }
    }
}
