/*
 * Unit tests for the game core that need no graphics device. Each Fact builds its input inline,
 * calls the core's parsers, lookups or helpers, and checks the outcome with xUnit asserts. The map
 * test loads two XML strings in turn into one MapData object, and the queue test uses the nested
 * Score class as its comparable item.
 */
using System.Linq;
using System.Xml.Linq;
using GalraLin;
using GalraLin.DataStructures;
using GalraLin.Flows;
using GalraLin.Maps;
using Strings;
using Xunit;

namespace GalraLin.Tests
{
    public class CoreTests
    {
        /// <summary>
        /// Score orders only by Value, so the two scores of 1 in the queue test compare equal, and
        /// both must still come out.
        /// </summary>
        private class Score : System.IComparable<Score>
        {
            public int Value;
            public int CompareTo(Score other) { return Value.CompareTo(other.Value); }
        }

        [Fact]
        public void MapDataReadsEveryMarkerKindFromTheMapXml()
        {
            var map = new MapData();
            // Each list in the XML holds one entry with its own coordinates, so each assertion can
            // tell which attribute reached which field.
            map.FromXElement(XElement.Parse(
                "<Map TilesetName='Field'><Tiles><Tile Name='Grass' X='1' Y='2' /></Tiles>" +
                "<Elements><Element Name='Wark' X='3' Y='4' Kind='Veltatia' Facing='East' Index='1' /></Elements>" +
                "<Flows><Flow Name='Water' X='5' Y='6' /></Flows><Stickers><Sticker Name='Arrow' X='7' Y='8' /></Stickers></Map>"));

            Assert.Equal("Field", map.TilesetName);
            Assert.Equal(2, map.Tiles.Single().Y);
            var element = map.Elements.Single();
            // One tuple compares the parsed Kind and Facing enums, the Index and X, and a mismatch
            // reports all four together.
            Assert.Equal((GameObjectKind.Veltatia, Direction.East, 1, 3), (element.Kind, element.Facing, element.Index, element.X));
            Assert.Equal(FlowType.Water, map.Flows.Single().FlowType);
            Assert.Equal(8, map.Stickers.Single().Y);

            // A second load replaces the first instead of merging with it.
            map.FromXElement(XElement.Parse("<Map TilesetName='Cave'><Tiles /></Map>"));
            // The second XML has no Elements or Flows tags at all, so the empty lists show that a
            // missing section clears the earlier entries.
            Assert.Empty(map.Elements);
            Assert.Empty(map.Flows);
        }

        [Fact]
        public void FlowHashPicksTheSpriteCellAndTurnForEachPattern()
        {
            // No neighbour flowing: the lone pool, unturned.
            var lone = LiquidFlowMap.Instance[FlowUtilities.GetFlowHashCode(false, false, false, false)];
            // With no side flowing, the lookup must give cell (0, 0) with rotation 0.
            Assert.Equal((0, 0, 0f), (lone.X, lone.Y, lone.Rotation));

            // Surrounded on all eight sides: the open water cell, hash 0.
            Assert.Equal(0, FlowUtilities.GetFlowHashCode(true, true, true, true, true, true, true, true));
            var open = LiquidFlowMap.Instance[0];
            Assert.Equal((2, 3), (open.X, open.Y));

            // The same end piece turned a quarter turn is the same cell at another rotation.
            var westEnd = LiquidFlowMap.Instance[FlowUtilities.GetFlowHashCode(true, false, false, false)];
            var northEnd = LiquidFlowMap.Instance[FlowUtilities.GetFlowHashCode(false, true, false, false)];
            Assert.Equal((westEnd.X, westEnd.Y), (northEnd.X, northEnd.Y));
            Assert.NotEqual(westEnd.Rotation, northEnd.Rotation);

            // Every pattern of the four sides has a sprite.
            for (int i = 0; i < 16; i++)
            {
                // Bit 0 of i is west, bit 1 north, bit 2 east and bit 3 south; i = 5 gives west
                // and east flowing, north and south not.
                bool w = (i & 1) != 0, n = (i & 2) != 0, e = (i & 4) != 0, s = (i & 8) != 0;
                // All four diagonals are passed as true, so across the 16 loops only the four
                // sides change.
                Assert.True(LiquidFlowMap.Instance.ContainsKey(FlowUtilities.GetFlowHashCode(w, n, e, s, true, true, true, true)));
            }
        }

        [Fact]
        public void FlowsConnectUpTheirHierarchyOnly()
        {
            // The connection runs one way: Mud to Water connects, Water to Mud does not, and a
            // third argument of false stops even Mud to Water.
            Assert.True(FlowUtilities.FlowConnects(FlowType.Mud, FlowType.Water));
            Assert.False(FlowUtilities.FlowConnects(FlowType.Water, FlowType.Mud));
            Assert.False(FlowUtilities.FlowConnects(FlowType.Mud, FlowType.Water, false));
            Assert.False(FlowUtilities.FlowConnects(FlowType.Lava, FlowType.None));
        }

        [Fact]
        public void CharacterAvailabilityCombinesNamesIntoBoth()
        {
            // Adding a named character to GenericPlayer gives that character alone, here Wark.
            var wark = PreferredCharacter.GenericPlayer.AddPlayerCharacterAvailability("Wark".GetPlayerCharacterFromName());
            Assert.Equal(PreferredCharacter.Wark, wark);
            Assert.Equal(PreferredCharacter.WarkAndWimble, wark.AddPlayerCharacterAvailability(PreferredCharacter.Wimble));
            // A name that matches no character, once coerced to a non-generic character, comes out
            // as Wark.
            Assert.Equal(PreferredCharacter.Wark, "nobody".GetPlayerCharacterFromName().CoerceToNonGenericCharacter());
        }

        [Fact]
        public void PriorityQueueHandsOutTheLowestFirst()
        {
            var queue = new PriorityQueue<Score>();
            foreach (int value in new[] { 5, 1, 3, 1 })
            {
                queue.Enqueue(new Score { Value = value });
            }

            // Values are queued as 5, 1, 3, 1, and four Dequeue calls must give 1, 1, 3, 5.
            Assert.Equal(new[] { 1, 1, 3, 5 }, Enumerable.Range(0, 4).Select(_ => queue.Dequeue().Value));
            Assert.Equal(0, queue.Count);
        }

        [Fact]
        public void AdStringsAreReadFromTheEmbeddedResource()
        {
            // The test expects the English text stored for AdStringsType.Restore.
            Assert.Equal("Restore Purchases", VeltatiaStringsGetter.GetString(AdStringsType.Restore));
        }
    }
}
