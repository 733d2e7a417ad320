using System;
using GalraLin;
using Microsoft.Xna.Framework;
using Render.Scenes.LevelSelection;
using World.Elements.Events;
using World.Elements.Player;
using World.Maps;
using Xunit;

namespace Render.Tests
{
    [Collection("Render")]
    public class LevelTests
    {
        /// <summary>
        /// Wark stands west of the food; one move east eats it, the level's only objective.
        /// </summary>
        internal const string FoodLevel =
            "<MapData TilesetName='Field'>\n<Tiles/>\n<Elements>\n" +
            "<MapMarker Name='Wark' Kind='Veltatia' X='3' Y='5' Facing='East'/>\n" +
            "<MapMarker Name='Food' Kind='Food' X='4' Y='5'/>\n" +
            "</Elements>\n</MapData>";

        /// <summary>
        /// A loader whose group 0 holds the food level six times over plus its three bonus levels;
        /// other levels come from the game content when asked for, else they are missing.
        /// </summary>
        internal static TestXMLLoader GroupZeroLoader(bool useGameContent)
        {
            var loader = new TestXMLLoader(useGameContent);
            foreach (var name in new[] { "00", "01", "02", "03", "04", "05", "0A", "0B", "0C" })
            {
                loader.Assets["Content/Levels/" + name + ".jig"] = FoodLevel;
            }
            return loader;
        }

        [Fact]
        public void ALevelReadByTheRetrieverIsWonByAMove()
        {
            var loader = GroupZeroLoader(false);
            var levels = new LevelGroupCollection(loader);
            var definition = new LevelRetriever(loader).LoadMapDataForPlayableLevel(levels.CurrentLevel);
            Assert.Equal("Field", definition.MapData.TilesetName);

            var level = new Level(definition, PlayerController.Instance, levels.CurrentLevel.PreferredCharacter, levels.CurrentLevel.LevelGoal);
            int completions = 0;
            level.LevelCompleted += (s, e) => completions++;

            PlayerController.Instance.AddAutoPilotMove(Direction.East);
            var frame = new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(1.0 / 60));
            for (int i = 0; i < 120 && completions == 0; i++)
            {
                // As LevelPainter.Update does: the players take their next move once the cycle
                // is completed.
                level.Update(frame);
                UpdateCycleCompletedEventArgs.Raise();
            }

            Assert.Equal(1, completions);
            Assert.True(level.IsLevelCompleted);
            level.Dispose();
            levels.Dispose();
        }
    }
}
