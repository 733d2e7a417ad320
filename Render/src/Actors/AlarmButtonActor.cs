/*
 * Shows an alarm button element by subscribing to its AlarmRaised event and answering each raise
 * with an Alarming cue, leaving the rest of the button behaviour to ButtonBaseActor. Dispose
 * removes that subscription before the base class disposes.
 */
using System;
using GalraLin;
using VisualCore.Particles;
using World.Elements.Enemies;

namespace Render.Actors
{
    public class AlarmButtonActor : ButtonBaseActor
    {

        public AlarmButton AlarmButton { get; private set; }
        ParticleKiller _particleKiller = new ParticleKiller();

        public AlarmButtonActor(AlarmButton alarmButton)
            : base(alarmButton, "AlarmButton")
        {
            AlarmButton = alarmButton;
            AlarmButton.AlarmRaised += AlarmButton_AlarmRaised;
        }

        void AlarmButton_AlarmRaised(object sender, EventArgs e)
        {
            // The Alarming cue is built without a direction, unlike most cues in the actor
            // classes.
            Cue(new Cue(GameEvent.Alarming));
        }

        #region IDisposable
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (AlarmButton != null)
                {
                    AlarmButton.AlarmRaised -= AlarmButton_AlarmRaised;
                }
            }

            base.Dispose(disposing);
        }
        #endregion
    }
}
