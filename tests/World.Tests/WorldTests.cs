/*
 * Integration tests that load small levels from inline map XML and run them frame by frame,
 * checking where elements end up and what state they reach. E and F build element and flow
 * markers, and Load turns them into a Level and lets it settle for 0.1 s. Run advances the shared
 * player controller, then the level, then raises the update-cycle event for each frame, and Walk
 * queues one autopilot move per direction. _level and _total carry over between calls within a
 * test, and the tests use static singletons such as PlayerController.Instance and UndoMachine, so
 * parallel runs are turned off.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using GalraLin;
using GalraLin.Flows;
using GalraLin.Maps;
using Microsoft.Xna.Framework;
using World.Elements;
using World.Elements.Blocks;
using World.Elements.Enemies;
using World.Elements.Events;
using World.Elements.Player;
using World.Maps;
using World.Scripting;
using World.Undo;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace World.Tests
{
    /// <summary>
    /// Each test builds its level as the program does: map XML, MapData, LevelDefinition, Level,
    /// then runs frames as LevelPainter does (Level.Update, then the update cycle event).
    /// </summary>
    public class WorldTests : IDisposable
    {
        /// <summary>
        /// One sixtieth of a second, the step Run uses, so Run(0.6) covers roughly 36 frames.
        /// </summary>
        private static readonly TimeSpan Frame = TimeSpan.FromSeconds(1.0 / 60);
        private Level _level;
        /// <summary>
        /// Game clock passed to every GameTime; a reload within a test does not reset it, so time
        /// only moves forward.
        /// </summary>
        private TimeSpan _total;

        /// <summary>
        /// Builds an element marker whose Name defaults to the kind, e.g. E("Rock", 5, 4) gives
        /// Name and Kind 'Rock' at X 5, Y 4 with Facing 'None' and Index 0.
        /// </summary>
        private static string E(string kind, int x, int y, string facing = "None", string name = null, int index = 0)
        {
            return $"<MapMarker Name='{name ?? kind}' X='{x}' Y='{y}' Kind='{kind}' Facing='{facing}' Index='{index}'/>";
        }

        /// <summary>
        /// Flow markers carry only a name and a position, and the name is the flow kind, e.g.
        /// 'Water', 'Lava' or 'Ice'.
        /// </summary>
        private static string F(string flow, int x, int y)
        {
            return $"<MapMarker Name='{flow}' X='{x}' Y='{y}'/>";
        }

        private Level Load(string elements, string flows = "")
        {
            // Several tests reload mid-test, so the previous level is disposed before the next one
            // is built.
            _level?.Dispose();
            // The shared controller's input flag is set on every load, whatever an earlier level
            // left it at.
            PlayerController.Instance.IsInputEnabled = true;
            var mapData = new MapData();
            mapData.FromXElement(XElement.Parse(
                $"<MapData TilesetName='Test'><Tiles/><Elements>{elements}</Elements><Flows>{flows}</Flows></MapData>"));
            _level = new Level(new LevelDefinition(mapData), PlayerController.Instance, PreferredCharacter.Wark, LevelGoal.Egg);
            // A short settling run, so states set up at start, such as a Grib's grab, can be
            // asserted right after loading.
            Run(0.1);
            return _level;
        }

        private void Run(double seconds)
        {
            for (var end = _total + TimeSpan.FromSeconds(seconds); _total < end; _total += Frame)
            {
                // Per frame the order is controller, level, then the cycle event, matching how
                // frames are run outside the tests.
                PlayerController.Instance.Update(new GameTime(_total, Frame));
                _level.Update(new GameTime(_total, Frame));
                UpdateCycleCompletedEventArgs.Raise();
            }
        }

        private void Walk(params Direction[] directions)
        {
            foreach (var direction in directions)
            {
                PlayerController.Instance.AddAutoPilotMove(direction);
                // 0.6 s per direction is long enough for the one-tile steps these tests assert.
                Run(0.6);
            }
        }

        /// <summary>
        /// Returns the first element of that type; First throws if the level has none.
        /// </summary>
        private T One<T>() where T : Element => _level.Elements.OfType<T>().First();
        private Veltatia Wark => _level.Players[0];

        public void Dispose()
        {
            _level?.Dispose();
        }

        [Fact]
        public void WalkingPushesABlockUntilSomethingSolidStopsIt()
        {
            // Wark at (2,4) pushes the block from (3,4) to (4,4); the second push fails because
            // the rock at (5,4) blocks it, so neither moves.
            Load(E("Veltatia", 2, 4, name: "Wark") + E("StoneBlock", 3, 4) + E("Rock", 5, 4));
            Walk(Direction.East);
            Assert.Equal(new Point(3, 4), Wark.MapLocation);
            Assert.Equal(new Point(4, 4), One<StoneBlock>().MapLocation);

            Walk(Direction.East);
            Assert.Equal(new Point(3, 4), Wark.MapLocation);
            Assert.Equal(new Point(4, 4), One<StoneBlock>().MapLocation);
        }

        [Fact]
        public void EatingTheLastFoodCompletesTheLevel()
        {
            Load(E("Veltatia", 2, 4, name: "Wark") + E("Food", 3, 4));
            Walk(Direction.East);
            Assert.Equal(new Point(3, 4), Wark.MapLocation);
            Assert.True(One<Food>().IsDestroyed);
            // This map holds a single Food, so eating it is eating the last one.
            Assert.True(_level.IsLevelCompleted);
        }

        [Fact]
        public void AnEggPushedIntoTheNestHatchesAndCompletesTheLevel()
        {
            Load(E("Veltatia", 2, 4, name: "Wark") + E("Egg", 3, 4) + E("Nest", 4, 4));
            Walk(Direction.East);
            Assert.True(One<Egg>().IsNested);
            // Nesting alone does not finish the level; the hatch takes time and is checked after a
            // further 2 s.
            Assert.False(_level.IsLevelCompleted);

            Run(2);
            Assert.True(One<Egg>().IsHatched);
            Assert.True(_level.IsLevelCompleted);
        }

        [Fact]
        public void OnlyTheMatchingKeyBlockOpensALock()
        {
            Load(E("Veltatia", 2, 4, name: "Wark") + E("RedKeyBlock", 3, 4) + E("BlueLock", 4, 4)
                + E("BlueKeyBlock", 3, 6) + E("BlueLock", 4, 6));
            // The red key ends on the blue lock at (4,4), but its objective stays incomplete.
            Walk(Direction.East);
            Assert.Equal(new Point(4, 4), One<RedKeyBlock>().MapLocation);
            Assert.False(_level.IsLevelCompleted);

            // From (3,4): west to (2,4), south twice to (2,6), then east pushes the blue key from
            // (3,6) onto the blue lock at (4,6).
            Walk(Direction.West, Direction.South, Direction.South, Direction.East);
            Assert.Equal(new Point(4, 6), One<BlueKeyBlock>().MapLocation);
            Assert.Equal(ObjectiveStatus.Complete, One<BlueKeyBlock>().ObjectiveStatus);
            Assert.Equal(ObjectiveStatus.Incomplete, One<RedKeyBlock>().ObjectiveStatus);
            Assert.False(_level.IsLevelCompleted);
        }

        [Fact]
        public void WaterIsSwumLavaKillsAndIceSlides()
        {
            Load(E("Veltatia", 2, 4, name: "Wark"), F("Water", 3, 4));
            Walk(Direction.East);
            Assert.Equal(SurfaceStatus.Submerged, Wark.SurfaceStatus);
            Assert.False(Wark.IsDestroyed);

            // A tile made with its flow is liquid from the start.
            Assert.True(new Tile(0, 0, FlowType.Water).TileProperties.IsLiquid);

            Load(E("Veltatia", 2, 4, name: "Wark"), F("Lava", 3, 4));
            Walk(Direction.East);
            Assert.True(Wark.IsDestroyed);

            // The block is pushed onto the ice at (4,4), slides over (5,4) to (7,4) and stops
            // there because the rock holds (8,4).
            Load(E("Veltatia", 2, 4, name: "Wark") + E("StoneBlock", 3, 4) + E("Rock", 8, 4),
                F("Ice", 4, 4) + F("Ice", 5, 4) + F("Ice", 6, 4) + F("Ice", 7, 4));
            Walk(Direction.East);
            Run(2);
            Assert.Equal(new Point(7, 4), One<StoneBlock>().MapLocation);
        }

        [Fact]
        public void AFlowTilePicksTheSpriteOfItsConnections()
        {
            Load("", F("Water", 3, 4) + F("Water", 4, 4));
            // Water only to the east: the west-only sprite turned half a turn.
            var sprite = LiquidFlowMap.Instance[_level.GetFlowHashCode(_level[new Point(3, 4)], FlowType.Water)];
            // Expected sprite is column 1, row 0, rotated by pi.
            Assert.Equal((1, 0, (float)Math.PI), (sprite.X, sprite.Y, sprite.Rotation));
        }

        [Fact]
        public void UndoRestoresTheStepBefore()
        {
            Load(E("Veltatia", 2, 4, name: "Wark") + E("StoneBlock", 4, 4));
            // The first step moves Wark to (3,4); the second pushes the block from (4,4) to (5,4),
            // and a single undo reverts only that second step.
            Walk(Direction.East, Direction.East);
            Assert.Equal(new Point(5, 4), One<StoneBlock>().MapLocation);

            UndoMachine.Undo();
            Assert.Equal(new Point(3, 4), Wark.MapLocation);
            Assert.Equal(new Point(4, 4), One<StoneBlock>().MapLocation);
        }

        [Fact]
        public void ATurretFiresAtAPlayerInSightButNotBehindARock()
        {
            // Both turrets face Wark's column; the rock at (5,3) sits between the upper turret at
            // (8,3) and column 2.
            Load(E("Veltatia", 2, 2, name: "Wark") + E("Turret", 8, 3) + E("Rock", 5, 3) + E("Turret", 8, 4));
            TurretTargetState fired = null;
            foreach (var turret in _level.Elements.OfType<LaserTurret>())
            {
                turret.TurretFiring += (s, e) => fired = e;
            }

            // Wark at (2,3) is in row 3 behind the rock, so nothing fires.
            Walk(Direction.South);
            Assert.Null(fired);
            Assert.False(Wark.IsDestroyed);

            Walk(Direction.South);
            // At (2,4) the lower turret at (8,4) sees Wark to the west, 8 - 2 = 6 tiles away.
            Assert.Equal((GalraLin.Turret.TargetSightState.Sighted, Direction.West, 6),
                (fired.TargetSightState, fired.DirectionToTarget, fired.DistanceToTarget));
            Assert.True(Wark.IsDestroyed);
        }

        [Fact]
        public void ATeleporterSendsToTheNextOneUnlessItsTileIsBlocked()
        {
            // Index orders the pair, so stepping on the index-0 pad at (3,4) sends Wark to the
            // index-1 pad at (8,6).
            Load(E("Veltatia", 2, 4, name: "Wark") + E("Teleporter", 3, 4, index: 0) + E("Teleporter", 8, 6, index: 1));
            Walk(Direction.East);
            Assert.Equal(new Point(8, 6), Wark.MapLocation);

            Load(E("Veltatia", 2, 4, name: "Wark") + E("Teleporter", 3, 4, index: 0) + E("Teleporter", 8, 6, index: 1)
                + E("Rock", 8, 6));
            bool failed = false;
            // Single also checks that exactly one teleporter reports IsFirst.
            _level.Elements.OfType<Teleporter>().Single(t => t.IsFirst).TeleportSendingFailed += (s, e) => failed = true;
            Walk(Direction.East);
            // With the rock on the far pad the send fails and Wark stays on the first pad.
            Assert.Equal(new Point(3, 4), Wark.MapLocation);
            Assert.True(failed);
        }

        [Fact]
        public void APressedPowerButtonRetractsTheBollards()
        {
            Load(E("Veltatia", 2, 4, name: "Wark") + E("PowerButton", 3, 4) + E("Bollard", 6, 6));
            Assert.True(One<Bollard>().IsExtended);

            Walk(Direction.East);
            Assert.True(One<PowerButton>().IsPowered);
            Assert.False(One<Bollard>().IsExtended);

            // Stepping off onto (4,4) releases the button; after a further second the power is off
            // and the bollard extended again.
            Walk(Direction.East);
            Run(1);
            Assert.False(One<PowerButton>().IsPowered);
            Assert.True(One<Bollard>().IsExtended);
        }

        [Fact]
        public void TheAlarmWakesSleepersAndAWokenGuardHuntsThePlayer()
        {
            Load(E("Veltatia", 2, 4, name: "Wark") + E("AlarmButton", 3, 4) + E("Guard", 9, 4)
                + E("Squab", 9, 8) + E("SnapTrap", 6, 6));
            bool attacked = false;
            One<Guard>().Attacking += (s, e) => attacked = true;
            Walk(Direction.East);
            // Standing on the alarm button does not raise the alarm.
            Assert.False(_level.IsAlarmRaised);

            // Stepping off the button sounds the alarm; sleepers take WakeupTime to wake.
            Walk(Direction.East);
            Assert.True(_level.IsAlarmRaised);
            // Right after the alarm the guard has not yet passed its wake-up time, while the squab
            // and trap are awake 0.5 s later.
            Assert.True(One<Guard>().IsSleeping);
            Run(0.5);
            Assert.False(One<Squab>().IsSleeping);
            Assert.False(One<SnapTrap>().IsSleeping);

            // Four more seconds give the woken guard time to reach Wark in row 4 and attack.
            Run(4);
            Assert.True(attacked);
            Assert.True(Wark.IsDestroyed);
        }

        [Fact]
        public void AGribPullsWhatItSeesUpToItselfAndUndoRestoresTheGrab()
        {
            // The Grib at (2,4) faces east and has grabbed the block at (6,4) within the settling
            // run.
            Load(E("Veltatia", 2, 8, name: "Wark") + E("Grib", 2, 4, "East") + E("StoneBlock", 6, 4));
            var grib = One<Grib>();
            Assert.Same(One<StoneBlock>(), grib.GrabbedElement);

            Walk(Direction.East);
            Run(2);
            Assert.Null(grib.GrabbedElement);
            Assert.Null(One<StoneBlock>().Grabber);
            // After the pull the block sits at (3,4), next to the Grib, and both links are
            // cleared.
            Assert.Equal(new Point(3, 4), One<StoneBlock>().MapLocation);

            // Undo goes back to before the walk, when the pull was still in progress, so both
            // links return.
            UndoMachine.Undo();
            Assert.Same(grib, One<StoneBlock>().Grabber);
            Assert.Same(One<StoneBlock>(), grib.GrabbedElement);
        }

        [Fact]
        public void AnAwakeSnapTrapSnapsWhatEndsItsMoveOnIt()
        {
            Load(E("Veltatia", 2, 4, name: "Wark") + E("StoneBlock", 3, 4) + E("SnapTrap", 4, 4));
            // The trap has not been woken, so the block pushed onto (4,4) survives.
            Walk(Direction.East);
            Assert.False(One<StoneBlock>().IsDestroyed);

            Load(E("Veltatia", 2, 4, name: "Wark") + E("StoneBlock", 3, 4) + E("SnapTrap", 4, 4));
            Element victim = null;
            One<SnapTrap>().Snapping += (s, e) => victim = e;
            // Raising the alarm directly and waiting 1 s wakes the trap before the push.
            _level.RaiseAlarm();
            Run(1);
            Walk(Direction.East);
            Assert.Same(One<StoneBlock>(), victim);
            Assert.True(One<SnapTrap>().IsSnapped);
            Assert.True(One<StoneBlock>().IsDestroyed);
        }

        [Fact]
        public void AFactoryProductSlidesOffOneEdgeAndComesBackFromTheOther()
        {
            Load(E("FactoryProduct", 10, 6, "East"));
            // Starting at (10,6) facing east, after 10 s the product is back in the range of X
            // checked below.
            Run(10);
            var product = One<FactoryProduct>();
            Assert.InRange(product.MapLocation.X, 0, 9);
            // Only the tiles it is moving between hold it.
            Assert.Equal(2, _level.Tiles.Cast<Tile>().Count(t => t.Elements.Contains(product)));
        }

        [Fact]
        public void ScriptedMoveCommandsStepTheElementAndOtherKindsOnlyTurnIt()
        {
            Load(E("Generic", 2, 4, name: "Prop"));
            var prop = One<CutSceneElement>();
            // Each frame the director updates before the level so queued commands start within
            // that frame.
            using var director = new Director();
            var commander = new ElementCommander(prop);
            director.AddCommander(commander);
            // The walk east takes the prop from (2,4) to (3,4) and HappyMove south to (3,5); Panic
            // and Look only turn it, leaving it facing west.
            commander.Walk(Direction.East);
            commander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.South, CommandKind.HappyMove));
            commander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.North, CommandKind.Panic));
            commander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.West, CommandKind.Look));
            // 120 frames of about one game frame each give 2 s for all four commands.
            for (int i = 0; i < 120; i++)
            {
                director.Update(Frame);
                Run(1.0 / 60);
            }
            Assert.Equal(new Point(3, 5), prop.MapLocation);
            Assert.Equal(Direction.West, prop.Facing);
        }
    }
}
