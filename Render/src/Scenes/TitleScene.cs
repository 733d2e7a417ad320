/*
 * Builds and plays the title screen. The constructor creates each art presenter at a starting
 * offset and adds it to the layout's core panel. Start draws once and fades in from white. When
 * the fade-in ends, OnTransitionEnded starts every movement track, and UpdateScene then advances
 * them each frame and copies their current locations into the presenters' translations. Any key,
 * poke or gamepad button fades out the music and the screen, and the end of that fade-out requests
 * the main menu.
 */
using System;
using GalraLin;
using GalraLin.Timers;
using FenraTro;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using TalteroAudio;
using Render.Scenes.Transitions;
using Strings;
using VisualCore;
using World.Elements;
using Layout;

namespace Render.Scenes
{
    public class TitleScene : Scene
    {
        #region properties

        public override SceneType SceneType => SceneType.Title;
        #endregion

        #region private attributes

        /// <summary>
        /// Movement tracks, one per animated element. Each is created in the constructor but only
        /// started from OnTransitionEnded once the fade-in has finished.
        /// </summary>
        private PointToPointOverTime _cloudLeftMovementOverTime;
        private PointToPointOverTime _cloudRightMovementOverTime;
        private PointToPointOverTime _groundArtMovementOverTime;
        private PointToPointOverTime _eggArtMovementOverTime;
        private PointToPointOverTime _titleTextMovementOverTime;
        /// <summary>
        /// Takes over from the fly-in track once that one completes. It starts at the fly-in end
        /// point and goes one tile up and back.
        /// </summary>
        private PointToPointOverTime _titleTextBounceMovementOverTime;
        /// <summary>
        /// The intro tracks run until the wark intro has no time remaining. After that the jump
        /// tracks drive both characters.
        /// </summary>
        private PointToPointOverTime _warkArtIntroMovementOverTime;
        private PointToPointOverTime _warkJumpMovementOverTime;
        private PointToPointOverTime _wimbleArtIntroMovementOverTime;
        private PointToPointOverTime _wimbleJumpMovementOverTime;
        
        /// <summary>
        /// Both border tracks start from the left border's translation and move apart. The
        /// difference of their X values sets the background's width each frame.
        /// </summary>
        private PointToPointOverTime _borderLeftMovementOverTime;
        private PointToPointOverTime _borderRightMovementOverTime;
        
        /// <summary>
        /// Clouds drift for 30 s, characters jump over 2.5 s, and the other elements fly in over
        /// 450 ms.
        /// </summary>
        private TimeSpan _cloudMovementTime = new TimeSpan(0,0,30);
        private TimeSpan _jumpMovementTime = new TimeSpan(0,0,0,0,2500);
        private TimeSpan _elementsFlyInTime = new TimeSpan(0,0,0,0,450);
        /// <summary>
        /// Counted down by UpdateScene and never reset. While it is positive, the ground, egg and
        /// characters stay still, so they start moving 500 ms after the title, clouds and borders.
        /// </summary>
        private TimeSpan _delay = new TimeSpan(0,0,0,0,500);

        private PaintablePresenter _backgroundPresenter;
        private PaintablePresenter _cloudLeftPresenter;
        private PaintablePresenter _cloudRightPresenter;
        private PaintablePresenter _groundPresenter;
        private PaintablePresenter _eggPresenter;
        private PaintablePresenter _titleTextPresenter;
        private PaintablePresenter _warkPresenter;
        private PaintablePresenter _wimblePresenter;
        private PaintablePresenter _cloudBorderLeftPresenter;
        private PaintablePresenter _cloudBorderRightPresenter;

        private PromptArrow _promptArrow;
        /// <summary>
        /// Ticked on every UpdateScene call, including during transitions. Its Elapsed handler
        /// reveals the prompt arrow.
        /// </summary>
        private UpdateTimer _promptTimer = new UpdateTimer(TimeSpan.FromSeconds(6), true, false);

        #endregion

        #region Constructors

        public TitleScene()
        {
            // Keeps the cleared background the same white used by the fade transitions.
            ClearColor = Color.White;
            _cloudLeftMovementOverTime = new PointToPointOverTime();
            _cloudRightMovementOverTime = new PointToPointOverTime();

            _groundArtMovementOverTime = new PointToPointOverTime();
            _eggArtMovementOverTime = new PointToPointOverTime();
            _titleTextMovementOverTime = new PointToPointOverTime();
            _titleTextBounceMovementOverTime = new PointToPointOverTime();
            _warkArtIntroMovementOverTime = new PointToPointOverTime();
            _warkJumpMovementOverTime = new PointToPointOverTime();
            _wimbleArtIntroMovementOverTime = new PointToPointOverTime();
            _wimbleJumpMovementOverTime = new PointToPointOverTime();

            _borderLeftMovementOverTime = new PointToPointOverTime();
            _borderRightMovementOverTime = new PointToPointOverTime();
            
            
            // Starts with zero width. UpdateScene overwrites its destination rectangle every frame
            // with the span between the two cloud borders.
            _backgroundPresenter = new PaintablePresenter("Background")
            {
                HorizontalJustification = HorizontalJustification.Center,
                VerticalJustification = VerticalJustification.Stretch,
                Width = 0
            };
            LayoutManager.CorePanel.AddChild(_backgroundPresenter);
            
            _cloudLeftPresenter = new PaintablePresenter("CloudLeft")
            {
                HorizontalJustification = HorizontalJustification.Center,
                VerticalJustification = VerticalJustification.Center,
                Translation = new Point(-RenderUtilities.TileSize * 3, 0)
            };
            LayoutManager.CorePanel.AddChild(_cloudLeftPresenter);

            _cloudRightPresenter = new PaintablePresenter("CloudRight")
            {
                HorizontalJustification = HorizontalJustification.Center,
                VerticalJustification = VerticalJustification.Center,
                Translation = new Point(RenderUtilities.TileSize * 3, 0)
            };
            LayoutManager.CorePanel.AddChild(_cloudRightPresenter);

            _titleTextPresenter = new PaintablePresenter("TitleText")
            {
                HorizontalJustification = HorizontalJustification.Center,
                VerticalJustification = VerticalJustification.Top,
                Margin = RenderUtilities.TileSize
            };
            // Lifted by twice its own height above its top-margin spot. The fly-in track brings it
            // back to Point.Zero.
            _titleTextPresenter.Translation = new Point(0, -(_titleTextPresenter.Paintable.Height * 2));
            LayoutManager.CorePanel.AddChild(_titleTextPresenter);

            _eggPresenter = new PaintablePresenter("Egg")
            {
                HorizontalJustification = HorizontalJustification.Center,
                VerticalJustification = VerticalJustification.Bottom
            };
            // Pushed down by its own height from the bottom edge. The fly-in raises it to TileSize
            // plus half a TileQuarterSize above that edge.
            _eggPresenter.Translation = new Point(0, _eggPresenter.Paintable.Height);
            LayoutManager.CorePanel.AddChild(_eggPresenter);

            _groundPresenter = new PaintablePresenter("Ground")
            {
                HorizontalJustification = HorizontalJustification.Center,
                VerticalJustification = VerticalJustification.Bottom
            };
            _groundPresenter.Translation = new Point(0, _groundPresenter.Paintable.Height);
            LayoutManager.CorePanel.AddChild(_groundPresenter);

            _cloudBorderLeftPresenter = new PaintablePresenter("CloudBorderLeft")
            {
                HorizontalJustification = HorizontalJustification.Center
            };
            // The left border is shifted right by half its width and the right border (below) left
            // by half its width.
            _cloudBorderLeftPresenter.Translation = new Point(_cloudBorderLeftPresenter.Paintable.Width / 2, 0);
            LayoutManager.CorePanel.AddChild(_cloudBorderLeftPresenter);

            _cloudBorderRightPresenter = new PaintablePresenter("CloudBorderRight")
            {
                HorizontalJustification = HorizontalJustification.Center
            };
            _cloudBorderRightPresenter.Translation = new Point(-_cloudBorderRightPresenter.Paintable.Width / 2, 0);
            LayoutManager.CorePanel.AddChild(_cloudBorderRightPresenter);

            _warkPresenter = new PaintablePresenter("Wark")
            {
                HorizontalJustification = HorizontalJustification.Center,
                VerticalJustification = VerticalJustification.Bottom
            };
            // Wark sits a tile and a half left of centre and Wimble the same distance right. Both
            // are pushed down by their own height until the intro lifts them one tile up.
            _warkPresenter.Translation = new Point(-(RenderUtilities.TileSize + RenderUtilities.TileHalfSize), _warkPresenter.Paintable.Height);
            LayoutManager.CorePanel.AddChild(_warkPresenter);

            _wimblePresenter = new PaintablePresenter("Wimble")
            {
                HorizontalJustification = HorizontalJustification.Center,
                VerticalJustification = VerticalJustification.Bottom
            };
            _wimblePresenter.Translation = new Point(RenderUtilities.TileSize + RenderUtilities.TileHalfSize, _wimblePresenter.Paintable.Height);
            LayoutManager.CorePanel.AddChild(_wimblePresenter);
            
            // Hidden until the prompt timer elapses.
            _promptArrow = new PromptArrow
            {
                HorizontalJustification = HorizontalJustification.Right,
                VerticalJustification = VerticalJustification.Bottom,
                Margin = RenderUtilities.TileHalfSize,
                IsVisible = false
            };
            LayoutManager.CorePanel.AddChild(_promptArrow);

            // Removed in Dispose, inside the prompt-arrow check.
            _promptTimer.Elapsed += _promptTimer_Elapsed;

            OnSceneRenderTargetRebuilt();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Draws once before the 500 ms white fade-in begins. Animations only start when that fade
        /// ends.
        /// </summary>
        public override void Start()
        {
            ClearColor = Color.White;

            Draw();

            StartTransition(new FadeTransition(), new TimeSpan(0,0,0,0,500), TransitionKind.In, Color.White);

        }

        /// <summary>
        /// The prompt timer is advanced before the transition check, so it keeps counting while a
        /// fade runs. Everything after the check is frozen during a transition, and input is
        /// ignored then too.
        /// </summary>
        public override void UpdateScene( GameTime gameTime)
        {
            base.UpdateScene(gameTime);

            _promptTimer.Update(gameTime.ElapsedGameTime);

            if (CurrentTransition != null)
            {
                return;
            }

            // Starts the half-second music fade and screen fade-out. This frame still finishes its
            // animation updates; later frames stop at the transition check above.
            if (KeyboardStateHolder.IsAnyKeyPressed() || PokeStateHolder.IsPoking || GamePadStateHolder.IsButtonPressed() )
            {
                MusicFadeOutRequest.Raise(TimeSpan.FromSeconds(.5));
                StartTransition(new FadeTransition(), new TimeSpan(0,0,0,0,500), TransitionKind.Out, Color.White);
            }

            _cloudLeftMovementOverTime.Update(gameTime);
            _cloudLeftPresenter.Translation = _cloudLeftMovementOverTime.CurrentLocation;

            _cloudRightMovementOverTime.Update(gameTime);
            _cloudRightPresenter.Translation = _cloudRightMovementOverTime.CurrentLocation;

            _borderLeftMovementOverTime.Update(gameTime);
            _cloudBorderLeftPresenter.Translation = _borderLeftMovementOverTime.CurrentLocation;

            _borderRightMovementOverTime.Update(gameTime);
            // The expression reduces to track X minus the border's width. For example, a track X
            // of 100 and a width of 40 give a translation of 60.
            _cloudBorderRightPresenter.Translation = new Point(-(-_borderRightMovementOverTime.CurrentLocation.X + _cloudBorderRightPresenter.Paintable.Width),0);


            // Both border tracks begin at the same point, so the width starts at 0 and grows to
            // MapWidth as they separate by MapWidth/2 each.
            var width = _borderRightMovementOverTime.CurrentLocation.X - _borderLeftMovementOverTime.CurrentLocation.X;
            // Centres the background horizontally in the scene and keeps its current height. For
            // example, a SceneWidth of 640 and a width of 480 give x = 320 - 240 = 80.
            _backgroundPresenter.Paintable.DestinationRectangle = new Rectangle(-width / 2  + RenderUtilities.CurrentEnvironment.SceneWidth / 2,0, width, _backgroundPresenter.DestinationRectangle.Height);


            // The title text first flies in, then bounces. The translation is read before Update,
            // so it shows the location from the previous update.
            if (!_titleTextMovementOverTime.IsCompleted)
            {
                _titleTextPresenter.Translation = _titleTextMovementOverTime.CurrentLocation;
                _titleTextMovementOverTime.Update(gameTime);
            }
            else
            {
                _titleTextPresenter.Translation = _titleTextBounceMovementOverTime.CurrentLocation;
                _titleTextBounceMovementOverTime.Update(gameTime);
            }

            // Returning here holds the ground, egg and characters at their starting offsets until
            // the delay has run out.
            if (_delay > TimeSpan.Zero)
            {
                _delay -= gameTime.ElapsedGameTime;
                return;
            }

            _groundArtMovementOverTime.Update(gameTime);
            _groundPresenter.Translation = _groundArtMovementOverTime.CurrentLocation;

            _eggArtMovementOverTime.Update(gameTime);
            _eggPresenter.Translation = _eggArtMovementOverTime.CurrentLocation;


            // Wark's remaining intro time gates both characters, since both intros share the same
            // duration. Returning stops the jump tracks from advancing before the intro is
            // finished.
            if (_warkArtIntroMovementOverTime.TimeRemaining > TimeSpan.Zero)
            {
                _warkArtIntroMovementOverTime.Update(gameTime);
                _warkPresenter.Translation = _warkArtIntroMovementOverTime.CurrentLocation;

                _wimbleArtIntroMovementOverTime.Update(gameTime);
                _wimblePresenter.Translation = _wimbleArtIntroMovementOverTime.CurrentLocation;

                return;
            }
            
            _warkJumpMovementOverTime.Update(gameTime);
            _warkPresenter.Translation = _warkJumpMovementOverTime.CurrentLocation;

            _wimbleJumpMovementOverTime.Update(gameTime);
            _wimblePresenter.Translation = _wimbleJumpMovementOverTime.CurrentLocation;

            // Only Wark's animation is checked. When it is not in the Idle category, both
            // characters are cued to Idle, so Wimble follows Wark's state.
            if (_warkPresenter.Paintable.VisualManager.CurrentAnimation.Definition.Cue.Category != GameEvent.Idle)
            {
                _warkPresenter.Cue(new Cue(GameEvent.Idle));
                _wimblePresenter.Cue(new Cue(GameEvent.Idle));
            }

        }

        /// <summary>
        /// Disposes the finished transition. A fade-in starts every movement track from the
        /// presenters' current translations; a fade-out moves on to the main menu.
        /// </summary>
        protected override void OnTransitionEnded(Transition oldTransition)
        {
            oldTransition.Dispose();
            if (oldTransition.Kind == TransitionKind.In)
            {

                // Each cloud drifts outward over 30 s, to minus or plus the left cloud's actual
                // width, keeping its vertical offset.
                _cloudLeftMovementOverTime.Start(_cloudMovementTime,_cloudLeftPresenter.Translation, new Point(-_cloudLeftPresenter.ActualWidth,_cloudLeftPresenter.Translation.Y), ValueOverTimeMovementType.Go, 2);

                _cloudRightMovementOverTime.Start(_cloudMovementTime,_cloudRightPresenter.Translation, new Point(_cloudLeftPresenter.ActualWidth, _cloudRightPresenter.Translation.Y), ValueOverTimeMovementType.Go, 2);

                _titleTextMovementOverTime.Start(_elementsFlyInTime, _titleTextPresenter.Translation, Point.Zero, ValueOverTimeMovementType.Go, 1);
                // Built from the fly-in end point, so the bounce begins exactly where the fly-in
                // stops.
                _titleTextBounceMovementOverTime.Start(_elementsFlyInTime, _titleTextMovementOverTime.EndLocation, new Point(_titleTextMovementOverTime.EndLocation.X, _titleTextMovementOverTime.EndLocation.Y - RenderUtilities.TileSize), ValueOverTimeMovementType.GoAndReturn, 2);

                // Ground, egg and both characters rise from their pushed-down offsets to their
                // resting heights.
                _groundArtMovementOverTime.Start(_elementsFlyInTime, _groundPresenter.Translation, new Point(_groundPresenter.Translation.X, 0), ValueOverTimeMovementType.Go, 2);

                _eggArtMovementOverTime.Start(_elementsFlyInTime, _eggPresenter.Translation, new Point(_eggPresenter.Translation.X, -RenderUtilities.TileSize - RenderUtilities.TileQuarterSize / 2), ValueOverTimeMovementType.Go, 2);

                _warkArtIntroMovementOverTime.Start(_elementsFlyInTime, _warkPresenter.Translation, new Point(_warkPresenter.Translation.X, -RenderUtilities.TileSize), ValueOverTimeMovementType.Go, 2);

                _wimbleArtIntroMovementOverTime.Start(_elementsFlyInTime, _wimblePresenter.Translation, new Point(_wimblePresenter.Translation.X, -RenderUtilities.TileSize), ValueOverTimeMovementType.Go, 2);

                // The left border target moves MapWidth/2 to the left of its start; the right
                // border track, also starting from the left border's translation, moves MapWidth/2
                // to the right.
                _borderLeftMovementOverTime.Start(_elementsFlyInTime, _cloudBorderLeftPresenter.Translation, new Point(_cloudBorderLeftPresenter.Translation.X - RenderUtilities.CurrentEnvironment.MapWidth / 2, 0), ValueOverTimeMovementType.Go, 2);

                _borderRightMovementOverTime.Start(_elementsFlyInTime,_cloudBorderLeftPresenter.Translation,new Point(_cloudBorderLeftPresenter.Translation.X + RenderUtilities.CurrentEnvironment.MapWidth / 2, 0), ValueOverTimeMovementType.Go, 2);


                // Started now but only advanced by UpdateScene after the intro ends. Wark hops
                // three quarters of a tile left and a quarter tile up from its intro end point,
                // and Wimble mirrors it to the right.
                _warkJumpMovementOverTime.Start(_jumpMovementTime, _warkArtIntroMovementOverTime.EndLocation, new Point(_warkArtIntroMovementOverTime.EndLocation.X - (RenderUtilities.TileHalfSize + RenderUtilities.TileQuarterSize), _warkArtIntroMovementOverTime.EndLocation.Y - RenderUtilities.TileQuarterSize), ValueOverTimeMovementType.Go, 10);

                _wimbleJumpMovementOverTime.Start(_jumpMovementTime, _wimbleArtIntroMovementOverTime.EndLocation, new Point(_wimbleArtIntroMovementOverTime.EndLocation.X + (RenderUtilities.TileHalfSize + RenderUtilities.TileQuarterSize), _wimbleArtIntroMovementOverTime.EndLocation.Y - RenderUtilities.TileQuarterSize), ValueOverTimeMovementType.Go, 10);

            }
            // The end of the fade-out leaves this scene for the main menu.
            if (oldTransition.Kind == TransitionKind.Out)
            {
                ClearColor = Color.White;
                RequestNewScene(SceneType.MainMenu);
            }
        }

        /// <summary>
        /// Raised by the prompt timer; makes the arrow shown from then on.
        /// </summary>
        private void _promptTimer_Elapsed(object sender, EventArgs e)
        {
            _promptArrow.IsVisible = true;
        }

        #endregion




        /// <summary>
        /// Each presenter that is disposed is also set to null, so a repeated Dispose skips it. The
        /// timer handler is detached together with the prompt arrow.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_backgroundPresenter != null)
                {
                    _backgroundPresenter.Dispose();
                    _backgroundPresenter = null;
                }
                
                
                if (_cloudLeftPresenter != null)
                {
                    _cloudLeftPresenter.Dispose();
                    _cloudLeftPresenter = null;
                }
                
                
                
                if (_cloudRightPresenter != null)
                {
                    _cloudRightPresenter.Dispose();
                    _cloudRightPresenter = null;
                }
                
                
                
                if (_groundPresenter != null)
                {
                    _groundPresenter.Dispose();
                    _groundPresenter = null;
                }
                
                
                
                if (_eggPresenter != null)
                {
                    _eggPresenter.Dispose();
                    _eggPresenter = null;
                }
                
                
                
                if (_titleTextPresenter != null)
                {
                    _titleTextPresenter.Dispose();
                    _titleTextPresenter = null;
                }
                
                
                
                if (_warkPresenter != null)
                {
                    _warkPresenter.Dispose();
                    _warkPresenter = null;
                }
                
                
                if (_wimblePresenter != null)
                {
                    _wimblePresenter.Dispose();
                    _wimblePresenter = null;
                }
                

                if (_promptArrow != null)
                {
                    _promptTimer.Elapsed -= _promptTimer_Elapsed;
                    _promptArrow.Dispose();
                    _promptArrow = null;
                }

            }
            base.Dispose(disposing);
        }
    }
}
