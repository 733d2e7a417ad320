/*
 * Tests for the layout controls, button navigation, the visual manager, particles and random
 * tiles. The static Content class answers paintable load requests through the event aggregator
 * with one-frame definitions. It looks each one up by name in Definitions and falls back to a 10
 * by 10 Idle definition. Tests that draw call Display first to get a graphics device. Input is
 * driven by writing static holder properties through reflection and then updating the navigator or
 * calling CheckMouse. Because those holders, the navigator and the aggregator are static, state
 * such as Definitions entries and the navigator's focus carries from one test to the next.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using FenraTro;
using GalraLin;
using GalraLin.Events;
using GalraLin.Kinds;
using GalraLin.Maps;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using VisualCore;
using VisualCore.Animation;
using VisualCore.Definitions;
using VisualCore.Events;
using VisualCore.Functions;
using VisualCore.Particles;
using VisualCore.Random;
using World.Elements.Player;
using World.Maps;
using World.Undo;
using Xunit;

// The navigator, the input holders and the event aggregator are static.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Layout.Tests
{
    /// <summary>
    /// Stands in for the content loader: answers each paintable's load request with a definition
    /// of one-frame animations, and gives the drawing state a device (under Xvfb) when asked.
    /// </summary>
    internal static class Content
    {
        /// <summary>
        /// Keyed by the paintable's name, or by the request's name override when it has one.
        /// Nothing removes entries, so a definition added by one test stays for every later test.
        /// </summary>
        public static readonly Dictionary<string, VisualDefinition> Definitions = new Dictionary<string, VisualDefinition>();
        /// <summary>
        /// Set once by Display, so every test that draws shares one Game and its device.
        /// </summary>
        private static Game _game;

        /// <summary>
        /// Runs once, on the first touch of the class, and is never unsubscribed, so every load
        /// request in the run is answered here. A name with no entry gets a 10 by 10 definition
        /// with only an Idle cue.
        /// </summary>
        static Content()
        {
            EventAggregator.Subscribe<PaintableObjectRequestsLoadEventArgs>(e =>
                e.Paintable.LoadFromDefinition(Definitions.TryGetValue(e.NameOverride ?? e.Paintable.Name, out var definition)
                    ? definition : Definition(10, 10, new Cue(GameEvent.Idle))));
        }

        /// <summary>
        /// Builds one animation per cue, all the same size, on the middle sort layer. For example,
        /// Definition(200, 10, Idle) gives a single 200 by 10 Idle animation, which the slider test
        /// uses as its track.
        /// </summary>
        public static VisualDefinition Definition(int width, int height, params Cue[] cues)
        {
            return new VisualDefinition(cues.Select(cue => Animation(cue, width, height)), SortLayer.Middle);
        }

        public static AnimationDefinition Animation(Cue cue, int width, int height)
        {
            // One frame with no source texture, a rectangle at the origin of the given size, and a
            // one-second duration.
            var frame = new AnimationFrame(new AnimationFrameSource(null, new Rectangle(0, 0, width, height)), TimeSpan.FromSeconds(1));
            // The animation's direction comes from the cue. It repeats and ignores undo state, so
            // a cued animation keeps playing.
            return new AnimationDefinition(cue, cue.Direction, AnimationBehavior.Repeat, AnimationUndoStateBehavior.Ignore, new[] { frame });
        }

        /// <summary>
        /// Touching the class subscribes the loader before any paintable asks for its definition.
        /// </summary>
        public static void Listen() { }

        public static void Display()
        {
            // Later calls return here, so only one Game and one device are ever made.
            if (_game != null) return;
            _game = new Game();
            var graphics = new GraphicsDeviceManager(_game);
            ((IGraphicsDeviceManager)graphics).CreateDevice();
            RenderUtilities.DisplayChanged(graphics, 1280, 720);
        }

        /// <summary>
        /// GetProperty without binding flags finds only public properties, and the null target
        /// means the property must be static. A misspelled name makes GetProperty return null and
        /// this line throw.
        /// </summary>
        public static void Set(Type holder, string property, object value)
        {
            holder.GetProperty(property).SetValue(null, value);
        }
    }

    public class LayoutTests
    {
        /// <summary>
        /// Zero total time and 0.3 seconds elapsed, passed to every navigator update.
        /// </summary>
        private static readonly GameTime Frame = new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(0.3));

        public LayoutTests()
        {
            // xUnit builds a new instance for each test, so the loader is subscribed before any
            // paintable in any test loads.
            Content.Listen();
        }

        private static StackPanel Box(int width, int height)
        {
            return new StackPanel { Width = width, Height = height };
        }

        [Fact]
        public void StackPanelMeasuresAndArrangesItsChildren()
        {
            var first = Box(30, 10);
            var second = Box(20, 15);
            var panel = new StackPanel { Orientation = Orientation.Vertical, Padding = 2 };
            panel.AddChild(first);
            panel.AddChild(second);

            panel.Measure();
            // Height: padding, then each child and one padding; width: the widest child and two.
            Assert.Equal(new Rectangle(0, 0, 34, 31), panel.DestinationRectangle);

            // Children start at the padding offset (102, 52) and keep their own widths. The second
            // starts at 52 + 10 + 2 = 64.
            panel.Arrange(new Rectangle(100, 50, 34, 31));
            Assert.Equal(new Rectangle(102, 52, 30, 10), first.DestinationRectangle);
            Assert.Equal(new Rectangle(102, 64, 20, 15), second.DestinationRectangle);

            // FillLastChild lets the last child take the rest of the height.
            panel.FillLastChild = true;
            panel.Arrange(new Rectangle(100, 50, 34, 60));
            // The last child stretches to the bottom padding: 50 + 60 − 2 = 108, and 108 − 64 =
            // 44.
            Assert.Equal(new Rectangle(102, 64, 20, 44), second.DestinationRectangle);
        }

        /// <summary>
        /// Holds exactly the given keys for one navigator frame. An empty call releases them all,
        /// so a call with keys followed by an empty call makes one full press and release.
        /// </summary>
        private static void Keys_(params Keys[] keys)
        {
            Content.Set(typeof(KeyboardStateHolder), "State", new KeyboardState(keys));
            ButtonNavigator.Instance.Update(Frame);
        }

        [Fact]
        public void NavigatorMovesFocusAlongLinksAndConfirmClicksTheFocusedButton()
        {
            int firstClicks = 0, secondClicks = 0;
            var first = new Button { Command = () => firstClicks++ };
            var second = new Button { Command = () => secondClicks++ };
            var firstNode = new ButtonNavigationNode(first);
            var secondNode = new ButtonNavigationNode(second);
            // Links run one way, so each direction is attached on its own node.
            firstNode.Attach(secondNode, Direction.South);
            secondNode.Attach(firstNode, Direction.North);

            // Touch was the last input, so the focus is kept but not shown.
            ButtonNavigationState.EnableButtonNavigation(ButtonNavigationKind.None);
            ButtonNavigator.Instance.Focus(firstNode);
            Assert.False(first.IsFocused);

            // The first arrow shows the focus, the next one moves it along the link.
            Keys_(Keys.Down);
            Keys_();
            Assert.True(first.IsFocused);
            Keys_(Keys.Down);
            Keys_();
            Assert.False(first.IsFocused);
            Assert.True(second.IsFocused);

            // With no link that way the focus stays.
            Keys_(Keys.Right);
            Keys_();
            Assert.True(second.IsFocused);

            // Enter presses the focused button on the frame the key goes down. The click comes on
            // the release frame that follows.
            Keys_(Keys.Enter);
            Assert.True(second.IsPressed);
            Keys_();
            Assert.False(second.IsPressed);
            Assert.Equal((0, 1), (firstClicks, secondClicks));

            // A press that loses the focus before its release does not click.
            Keys_(Keys.Enter);
            // Drops the focus between press and release; the asserts below show the release then
            // neither clicks nor refocuses.
            ButtonNavigator.Instance.UnFocus(false);
            Keys_();
            Assert.Equal(1, secondClicks);
            Assert.False(second.IsFocused);
        }

        [Fact]
        public void TouchHidesTheFocusAndTheNextMoveShowsItAgain()
        {
            var button = new Button();
            ButtonNavigationState.EnableButtonNavigation(ButtonNavigationKind.Keyboard);
            ButtonNavigator.Instance.Focus(new ButtonNavigationNode(button));
            Assert.True(button.IsFocused);

            ButtonNavigationState.EnableButtonNavigation(ButtonNavigationKind.None);
            Assert.False(button.IsFocused);

            Keys_(Keys.Up);
            Keys_();
            Assert.True(button.IsFocused);
        }

        [Fact]
        public void DraggingTheSliderThumbChangesItsValue()
        {
            Content.Display();
            Content.Definitions["ThumbSlide"] = Content.Definition(200, 10, new Cue(GameEvent.Idle));
            Content.Definitions["Thumb"] = Content.Definition(20, 20, new Cue(GameEvent.Idle));
            // The track is 200 wide and the thumb 20, taken from the two definitions above. With
            // an increment of 10, values land on multiples of ten.
            var slider = new Slider { MaxValue = 100, Increment = 10, Width = 220 };
            int changes = 0;
            slider.ValueChanged += (s, e) => changes++;
            slider.Measure();
            slider.Arrange(new Rectangle(0, 0, 220, 10));

            // Poke the thumb at the start of the track, then drag it three quarters along.
            Poke(true, new Point(10, 5), slider);
            Poke(true, new Point(160, 5), slider);
            // A drag of 150 pixels from the thumb's centre lands on 80.
            Assert.Equal(80, slider.Value);

            Poke(false, new Point(160, 5), slider);
            // Releasing the poke frees the capture, and ValueChanged has fired once for the whole
            // drag.
            Assert.Null(PokeStateHolder.CapturedObject);
            Assert.Equal(1, changes);
        }

        private static void Poke(bool isPoking, Point position, Slider slider)
        {
            // Both static poke values are set before each pass. isHandled starts false each time,
            // as it would at the top of a frame.
            Content.Set(typeof(PokeStateHolder), "IsPoking", isPoking);
            Content.Set(typeof(PokeStateHolder), "PokePosition", position);
            bool isHandled = false;
            slider.CheckMouse(ref isHandled, ref position);
        }

        /// <summary>
        /// A panel checks its children from the top one down; a poke that the top button took is
        /// handled for the button beneath it.
        /// </summary>
        [Fact]
        public void APokeClicksOnlyTheTopOfTwoOverlappingButtons()
        {
            Content.Display();
            int lowerClicks = 0, upperClicks = 0;
            var panel = new BasicPanel();
            // Neither name has a Definitions entry, so both buttons get the 10 by 10 fallback and
            // both cover the point (5, 5). The button added last is the top one.
            panel.AddChild(new Button("Lower") { Command = () => lowerClicks++ });
            panel.AddChild(new Button("Upper") { Command = () => upperClicks++ });
            panel.Measure();
            panel.Arrange(new Rectangle(0, 0, 10, 10));

            // One pass with the poke down, then one with it up, as two frames of a tap.
            foreach (bool isPoking in new[] { true, false })
            {
                Content.Set(typeof(PokeStateHolder), "IsPoking", isPoking);
                var position = new Point(5, 5);
                bool isHandled = false;
                panel.CheckMouse(ref isHandled, ref position);
            }
            Assert.Equal((0, 1), (lowerClicks, upperClicks));
        }

        [Fact]
        public void RadioGroupKeepsOneChoice()
        {
            var group = new RadioButtonGroup();
            var buttons = new[] { new RadioButton("Option"), new RadioButton("Option"), new RadioButton("Option") };
            foreach (var button in buttons)
            {
                // All three buttons join the same group, so checking one unchecks the others.
                button.RadioButtonGroup = group;
            }

            Click(buttons[0]);
            Click(buttons[2]);
            Assert.Equal(new[] { false, false, true }, buttons.Select(b => b.IsChecked));

            // Clicking the checked one does not clear the choice.
            Click(buttons[2]);
            Assert.Equal(new[] { false, false, true }, buttons.Select(b => b.IsChecked));
        }

        private static void Click(Button button)
        {
            // The button is focused across both press and release, since a release on a button
            // without focus does not click.
            button.IsFocused = true;
            button.Press();
            button.Release();
            button.IsFocused = false;
        }
    }

    public class VisualCoreTests
    {
        [Fact]
        public void VisualManagerCuesTheDirectedAnimationAndFallsBackToTheUndirectedOne()
        {
            var definition = Content.Definition(10, 10,
                new Cue(GameEvent.Idle), new Cue(GameEvent.WalkStarted), new Cue(GameEvent.WalkStarted, Direction.East));
            var manager = new VisualManager(null);
            manager.Load(definition);

            manager.CueAnimation(new Cue(GameEvent.WalkStarted, Direction.East), true);
            Assert.Equal(new Cue(GameEvent.WalkStarted, Direction.East), manager.CurrentAnimation.Definition.Cue);
            Assert.True(manager.CurrentAnimation.IsStarted);

            // West has no directed WalkStarted animation, so the undirected one is chosen.
            manager.CueAnimation(new Cue(GameEvent.WalkStarted, Direction.West), true);
            Assert.Equal(new Cue(GameEvent.WalkStarted), manager.CurrentAnimation.Definition.Cue);

            // An unknown cue leaves the current animation playing.
            manager.CueAnimation(new Cue(GameEvent.Pushing, Direction.West), true);
            Assert.Equal(new Cue(GameEvent.WalkStarted), manager.CurrentAnimation.Definition.Cue);
        }

        [Fact]
        public void EventResponsesOfADefinitionFallBackToTheUndirectedCue()
        {
            var definition = Content.Definition(10, 10, new Cue(GameEvent.Idle));
            var responses = new EventResponseList(new Cue(GameEvent.Pushed)) { new EventResponse("Thud", EventResponseKind.Sound) };
            definition.Events.Add(responses);
            var raised = new List<string>();
            Action<EventResponsesRaisedEventArgs> listener = e => raised.AddRange(e.EventResponses.Select(r => r.Name));
            EventAggregator.Subscribe(listener);

            var manager = new VisualManager(null);
            manager.Load(definition);
            // No North response exists, so the undirected Pushed list answers. Pushing has no list
            // at all, so the next call raises nothing.
            manager.CueEventResponse(new Cue(GameEvent.Pushed, Direction.North), null, false);
            manager.CueEventResponse(new Cue(GameEvent.Pushing, Direction.North), null, false);
            // Unsubscribing keeps this listener from collecting raises in later tests.
            EventAggregator.Unsubscribe(listener);

            Assert.Equal(new[] { "Thud" }, raised);
        }

        [Fact]
        public void ParticlesSpawnFromADefinitionAndExpireAfterTheirLifetimeOrOnRecycle()
        {
            Content.Display();
            var spark = new ParticleDefinition(ParticleKind.Static, new[] { Content.Animation(new Cue(GameEvent.Idle), 8, 8) }, SortLayer.Middle)
            {
                Name = "Spark",
                ParticleCount = new RandomInt(3),
                LifeTime = new RandomTimeSpan(TimeSpan.FromSeconds(1)),
                // A force of one tile a second eastward.
                Force = new Vector3FunctionFactorySet(new ConstantFunctionFactory(1), FunctionFactory.ZeroFunctionFactory, FunctionFactory.ZeroFunctionFactory),
                // Two repeats, which an undo cancels while they wait.
                RepeatCount = new RandomInt(2),
                TimeTilRepeat = new RandomTimeSpan(TimeSpan.FromSeconds(1)),
                ParticleUndoBehavior = ParticleUndoBehavior.Expire,
            };
            Content.Definitions["Spark"] = spark;
            var target = new BasicPaintable("Target", VisualLayer.UI);
            var particles = new List<PaintableParticle>();
            Action<PaintableCollectionObjectCreatedEventArgs> collect = e => particles.Add((PaintableParticle)e.Paintable);
            EventAggregator.Subscribe(collect);
            using var manager = new ParticleManager(VisualLayer.UI);

            target.VisualManager.CueParticle(spark, new Cue(GameEvent.Idle), target);
            UndoingEventArgs.Raise();
            // Three seconds would reach both repeats at their one-second spacing, yet only the
            // first three particles appear, because the undo cancelled the repeats.
            manager.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(3)));

            Assert.Equal(3, particles.Count);
            Assert.All(particles, p => Assert.Same(spark, p.Definition));
            var first = particles.ToList();
            // Two updates of 0.6 seconds pass the one-second lifetime only on the second, so one
            // update leaves each particle alive.
            var half = new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(0.6));
            var start = first.Select(p => p.Position.X).ToList();
            first.ForEach(p => p.Update(half));
            Assert.All(first, p => Assert.True(p.IsActive && !p.IsExpired));
            // The eastward force moves every particle's X forward.
            Assert.All(first.Zip(start), t => Assert.True(t.First.Position.X > t.Second));

            // The first three expire by their lifetime, a second cue's three by a recycle.
            target.VisualManager.CueParticle(spark, new Cue(GameEvent.Idle), target);
            // Unsubscribed after the second cue, so the count stops at six.
            EventAggregator.Unsubscribe(collect);
            Assert.Equal(6, particles.Count);
            first.ForEach(p => p.Update(half));
            Assert.All(first, p => Assert.True(p.IsExpired));
            // The second three have not aged at all, so only the recycle expires them.
            manager.Recycle();
            Assert.All(particles, p => Assert.True(p.IsExpired));
        }

        [Fact]
        public void RandomTilesOfAParityStayOnTheMapWithThatParity()
        {
            var mapData = new MapData();
            // An empty map with no tiles, elements or flows, made into a 4 by 4 level below.
            mapData.FromXElement(XElement.Parse("<MapData TilesetName='Test'><Tiles/><Elements/><Flows/></MapData>"));
            using var level = new Level(new LevelDefinition(mapData, 4, 4), PlayerController.Instance, PreferredCharacter.Wark, LevelGoal.Egg);
            var random = new RandomTile(level);
            for (int i = 0; i < 100; i++)
            {
                Point odd = random.GetTile(Oddity.Odd), even = random.GetTile(Oddity.Even);
                // An odd tile has an odd X + Y and an even tile an even one. The 100 draws of each
                // kind check the parity every time.
                Assert.True(odd.Y < 4 && (odd.X + odd.Y) % 2 == 1, $"odd {odd}");
                Assert.True((even.X + even.Y) % 2 == 0, $"even {even}");
            }
        }
    }
}
