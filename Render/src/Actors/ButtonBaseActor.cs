/*
 * Draws a button base and keeps its Powered or Unpowered cue matched to the element. The
 * constructor hooks IsPoweredChanged, and both initialisation and each later change go through
 * CheckPowered. Both cues share one ParticleKiller, so the previous state's particles are killed
 * before the new cue starts.
 */
using System;
using GalraLin;
using VisualCore;
using VisualCore.Particles;
using World.Elements.Enemies;
using GameEvent = GalraLin.GameEvent;

namespace Render.Actors
{
    public class ButtonBaseActor : Actor
    {
        public ButtonBase ButtonBase { get; private set; }

        private ParticleKiller _particleKiller = new ParticleKiller();

        public ButtonBaseActor(ButtonBase buttonBase, string name)
            : base(buttonBase, name)
        {
            ButtonBase = buttonBase;
            IsFlat = true;

            ButtonBase.IsPoweredChanged += ButtonBase_IsPoweredChanged;
        }

        public override void OnInitialized()
        {
            base.OnInitialized();
            CheckPowered();
        }


        private void CheckPowered()
        {
            _particleKiller.Kill();

            if (ButtonBase.IsPowered)
            {
                Cue(new Cue(GameEvent.Powered), this, ButtonBase.MapLocation, true, _particleKiller);
            }
            else
            {
                // Unpowered sounds play only when the current animation is Powered, which means
                // power was actually lost. Otherwise the cue runs silently, and the flag is
                // cleared right after so later cues are not muted.
                SuppressSounds = !(VisualManager.CurrentAnimation.Definition.Cue.Category ==
                                   GameEvent.Powered);

                Cue(new Cue(GameEvent.Unpowered), this, ButtonBase.MapLocation, true, _particleKiller);

                SuppressSounds = false;
            }
        }

        private void ButtonBase_IsPoweredChanged(object sender, EventArgs e)
        {
            CheckPowered();
        }

        /// <summary>
        /// Unhooks the element event and disposes the killer. The killer is then nulled, so a
        /// repeated Dispose skips it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (ButtonBase != null)
                {
                    ButtonBase.IsPoweredChanged -= ButtonBase_IsPoweredChanged;
                }

                if (_particleKiller != null)
                {
                    _particleKiller.Dispose();
                    _particleKiller = null;
                }
            }

            base.Dispose(disposing);
        }
    }
}
