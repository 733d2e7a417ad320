/*
 * Shows one level on a level-selection screen as a button whose icon reflects the level's state: a
 * lock when locked, a minus when disabled, and otherwise a goal icon with the level number.
 * Assigning Level unhooks the previous level's Unlocked and Solved events and hooks the new
 * level's, so later unlocks and solves update the button in place. Ribbon particles mark solved
 * levels; they are played through a ParticleKiller, which is killed before each new level or
 * ribbon. Clicking raises CurrentLevelChangedEventArgs with the button's level.
 */
using GalraLin;
using GalraLin.Events;
using Layout;
using Microsoft.Xna.Framework;
using Render.ContentManagement;
using System;
using VisualCore;
using VisualCore.Particles;

namespace Render.Scenes.LevelSelection
{
    public class LockableLevelButton : Button
    {
        /// <summary>
        /// Loaded once, on first construction, and shared by every button.
        /// </summary>
        private static ParticleDefinition _ribbonCompletedParticle;
        private static ParticleDefinition _ribbonLoadedParticle;

        private ParticleKiller _particleKiller = new ParticleKiller();
        private BasicPanel _panel = new BasicPanel() { IsClickable = false };
        private DigitPresenter _buttonDigit;
        /// <summary>
        /// Holds the background and foreground icons; it is both the button's Content and a child
        /// of _panel.
        /// </summary>
        private BackAndFrontPaintablePresenter _paintablePresenter = new BackAndFrontPaintablePresenter("SquareButton");

        private SelectableLevel _level;

        public override Point Translation
        {
            get { return base.Translation; }
            set
            {
                base.Translation = value;
                // The digit is drawn through _panel rather than the button's content, so it has to
                // be moved along with the button here.
                _buttonDigit.Translation = value;
            }
        }

        public SelectableLevel Level
        {
            get { return _level; }
            set
            {
                // Reassigning the same level does nothing, which avoids subscribing its events
                // twice.
                if (_level != value)
                {
                    UnsetLevel();

                    _level = value;

                    SetLevel();
                }
            }
        }

        public LockableLevelButton(bool useAlpha)
        {
            if (_ribbonCompletedParticle == null)
            {
                _ribbonCompletedParticle = ResourceRequestedEventArgs.Raise<ParticleDefinition>("RibbonCompletedParticle");
            }

            if (_ribbonLoadedParticle == null)
            {
                _ribbonLoadedParticle = ResourceRequestedEventArgs.Raise<ParticleDefinition>("RibbonLoadedParticle");
            }

            Content = _paintablePresenter;

            Command = () =>
            {
                CurrentLevelChangedEventArgs.Raise(Level);
            };

            _buttonDigit = new DigitPresenter(FontSize.Small);
            _buttonDigit.UseAlpha = useAlpha;
            _buttonDigit.VerticalJustification = VerticalJustification.Center;
            _buttonDigit.HorizontalJustification = HorizontalJustification.Center;
            _buttonDigit.Paintable.Tint = Color.White;
            _buttonDigit.IsClickable = false;
        }

        public void PrepareForLevelChange()
        {
            _particleKiller.Kill();
        }

        /// <summary>
        /// Shows only the static ribbon for an already solved level; unlike Level_Solved, it does
        /// not play the completion animation.
        /// </summary>
        public void ShowCompletedState()
        {
            if (Level.LevelState == LevelState.Solved)
            {
                LoadCompleted(false);
            }
        }

        public override void Measure()
        {
            base.Measure();
            _panel.Measure();
        }

        public override void Arrange(Rectangle availableSpace)
        {
            base.Arrange(availableSpace);
            _panel.Arrange(availableSpace);
        }

        public override void Draw()
        {
            base.Draw();
            // _panel, which holds the icon presenter and the digit, is drawn after the button's
            // own content.
            _panel.Draw();
        }

        private void UnsetLevel()
        {
            if (Level == null)
            {
                return;
            }

            _particleKiller?.Kill();

            Level.Unlocked -= Level_Unlocked;
            Level.Solved -= Level_Solved;
            _level = null;
        }

        private void SetLevel()
        {
            if (Level == null)
            {
                return;
            }

            Level.Unlocked += Level_Unlocked;
            Level.Solved += Level_Solved;

            _particleKiller.Kill();
            // The panel is rebuilt from scratch: the presenter is always added, but the digit only
            // when LoadUnlocked runs, so locked and disabled levels show no number.
            _panel.ClearChildren();
            _panel.AddChild(_paintablePresenter);

            // LevelIndex is zero-based, so index 0 shows as 1.
            _buttonDigit.Digit = Level.LevelIndex + 1;

            if (Level.LevelState == LevelState.Locked)
            {
                _paintablePresenter.Foreground.LoadPaintable("Lock");
                IsEnabled = false;
            }

            else if (Level.LevelState == LevelState.Disabled)
            {
                _paintablePresenter.Foreground.LoadPaintable("Minus");
                _paintablePresenter.Cue(new Cue(GameEvent.Disabled));
                IsEnabled = false;
            }

            else
            {
                LoadUnlocked();
                IsEnabled = true;

                if (Level.IsBonusLevel)
                {
                    // Bonus levels are tinted plum and others white; Level_Unlocked applies the
                    // same rule.
                    _paintablePresenter.Background.Paintable.Tint = Color.Plum;
                }

                else
                {
                    _paintablePresenter.Background.Paintable.Tint = Color.White;
                }
            }
        }

        private void LoadUnlocked()
        {
            // The asset name is the goal's enum name plus "Puzzle"; for example, LevelGoal.Egg
            // loads "EggPuzzle".
            _paintablePresenter.Foreground.LoadPaintable($"{Level.LevelGoal}Puzzle");

            if (Level.LevelGoal == LevelGoal.Singularity)
            {
                // Singularity levels hide the level number.
                _buttonDigit.IsVisible = false;
            }
            else
            {
                _buttonDigit.IsVisible = true;
            }

            _panel.AddChild(_buttonDigit);
        }

        private void LoadCompleted(bool playCompletedAnimation)
        {
            // Any ribbon already showing is killed first, so a solve after ShowCompletedState
            // replaces the static ribbon with the animated one.
            _particleKiller?.Kill();

            ParticleDefinition particleDefinition;

            if (playCompletedAnimation)
            {
                particleDefinition = _ribbonCompletedParticle;
            }
            else
            {
                particleDefinition = _ribbonLoadedParticle;
            }

            // The chosen ribbon is cued on the background paintable and tied to _particleKiller,
            // so later Kill calls remove it.
            ParticleCuedEventArgs.Raise(_paintablePresenter.Background.Paintable, new Cue(GameEvent.Pressed), new System.Collections.Generic.List<ParticleDefinition>(1)
            {
                particleDefinition
            }, _particleKiller);
        }

        private void Level_Unlocked(object sender, EventArgs e)
        {
            // Plays the unlock cue, then switches the button to the same unlocked look that
            // SetLevel gives an available level.
            Cue(new Cue(GameEvent.Unlock));

            if (Level.IsBonusLevel)
            {
                _paintablePresenter.Background.Paintable.Tint = Color.Plum;
            }

            else
            {
                _paintablePresenter.Background.Paintable.Tint = Color.White;
            }

            IsEnabled = true;

            LoadUnlocked();
        }

        private void Level_Solved(object sender, EventArgs e)
        {
            LoadCompleted(true);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_particleKiller != null)
                {
                    _particleKiller.Dispose();
                    _particleKiller = null;
                }

                if (Level != null)
                {
                    Level.Unlocked -= Level_Unlocked;

                    // Setting Level to null runs UnsetLevel, which also detaches Solved;
                    // _particleKiller is already null by then, which is why Kill is called there
                    // with a null-conditional.
                    Level = null;
                    Command = null;
                }

                if (_panel != null)
                {
                    _panel.ClearChildren();
                    _panel.Dispose();
                    _panel = null;
                }

                if (_paintablePresenter != null)
                {
                    _paintablePresenter.Dispose();
                    _paintablePresenter = null;
                }

                if (_buttonDigit != null)
                {
                    _buttonDigit.Dispose();
                    _buttonDigit = null;
                }
            }

            base.Dispose(disposing);
        }
    }
}
