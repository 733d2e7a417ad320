/*
 * Models one entry on the level-selection screen: its group and index, whether it is a bonus
 * level, its goal, preferred character and progress state. ReadVitals scans the level's XML map
 * markers to derive the goal and character, or marks the level disabled when there is no data.
 * Unlock and Solve move the state forward and raise the Unlocked and Solved events that buttons
 * listen to. GetLevelName builds the display name.
 */
using GalraLin;
using GalraLin.XML;
using GalraLin.Events;
using System;
using System.IO;
using System.Xml;
using System.Xml.Linq;

namespace Render.Scenes.LevelSelection
{
    public class SelectableLevel
    {
        public event EventHandler Unlocked;
        public event EventHandler Solved;

        public PreferredCharacter PreferredCharacter { get; set; }
        public LevelGoal LevelGoal { get; set; }
        public LevelState LevelState { get; private set; } = LevelState.Locked;
        public GameUIBehavior GameUIBehavior { get; private set; }
        public int GroupIndex { get; private set; }
        public int LevelIndex { get; private set; }
        public bool IsBonusLevel { get; private set; }
        
        public SelectableLevel(int groupIndex, int levelIndex, bool isBonusLevel)
        {
            GroupIndex = groupIndex;
            LevelIndex = levelIndex;
            IsBonusLevel = isBonusLevel;

            // Only the first regular level of the first group hides the game UI; every other level
            // keeps the enum's default value.
            if (levelIndex == 0 && groupIndex == 0 && isBonusLevel == false)
            {
                GameUIBehavior = GameUIBehavior.Hide;
            }
        }

        public void ReadVitals(Stream levelData, PreferredCharacter defaultCharacter)
        {
            if (levelData == null)
            {
                LevelState = LevelState.Disabled;
                return;
            }

            // Starts at GenericPlayer so that each marker's character availability accumulates
            // onto it.
            PreferredCharacter = PreferredCharacter.GenericPlayer;

            // Rewinds the stream so that data read earlier can be scanned again; this requires a
            // seekable stream.
            levelData.Position = 0;

            XmlReader reader = XmlReader.Create(levelData, new XmlReaderSettings());

            reader.MoveToContent();

            while (!reader.EOF)
            {
                if (reader.NodeType == XmlNodeType.Element && reader.Name == "MapMarker")
                {
                    // ReadFrom consumes the element and leaves the reader on the node after it,
                    // so Read is only called for other nodes.
                    string name = (XNode.ReadFrom(reader) as XElement).ReadAttribute("Name");

                    PreferredCharacter = PreferredCharacter.AddPlayerCharacterAvailability(name.GetPlayerCharacterFromName());

                    // If several goal markers appear, the last one read wins.
                    if (name == "Egg")
                    {
                        LevelGoal = LevelGoal.Egg;
                    }

                    else if (name == "BlueKeyBlock")
                    {
                        LevelGoal = LevelGoal.Jailbreak;
                    }

                    else if (name == "Fan")
                    {
                        LevelGoal = LevelGoal.Sabotage;
                    }

                    else if (name == "Singularity")
                    {
                        LevelGoal = LevelGoal.Singularity;
                    }
                }
                else
                {
                    reader.Read();
                }
            }

            if (PreferredCharacter == PreferredCharacter.GenericPlayer)
            {
                //Godsent for level editor levels that are missing spawn points

                PreferredCharacter = defaultCharacter.CoerceToNonGenericCharacter();
            }

            reader.Dispose();
        }

        public string GetLevelName()
        {
            // For example, group 2 with regular index 3 gives "23", and group 2 with bonus index 1
            // gives "2B".
            return $"{GroupIndex}{LevelIndexToString(LevelIndex, IsBonusLevel)}";
        }

        private string LevelIndexToString(int levelIndex, bool isBonusLevel)
        {
            if (isBonusLevel == false)
            {
                return $"{levelIndex}";
            }

            else
            {
                if (levelIndex == 0)
                {
                    return "A";
                }
                else if (levelIndex == 1)
                {
                    return "B";
                }
                else
                {
                    // Any bonus index other than 0 or 1 maps to C.
                    return "C";
                }
            }
        }

        public void Complete()
        {
            // Moves to Complete only from the enum's default state, and raises no event.
            if (LevelState == default(LevelState))
            {
                LevelState = LevelState.Complete;
            }
        }

        public void Solve()
        {
            // Solved fires once; repeated calls are ignored.
            if (LevelState != LevelState.Solved)
            {
                LevelState = LevelState.Solved;
                Solved?.Invoke(this, EventArgs.Empty);
            }
        }

        public void Unlock()
        {
            // Only a locked level can unlock, so a disabled or already available level raises
            // nothing.
            if (LevelState == LevelState.Locked)
            {
                LevelState = LevelState.Available;
                Unlocked?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
