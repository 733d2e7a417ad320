/*
 * Base for actors whose element is an objective. It shows a reminder effect while reminders are
 * requested and the objective is still incomplete, hides the effect again, and plays Complete once
 * the objective is done. Reminder requests arrive through the event aggregator and status changes
 * arrive through the objective's event, and both feed virtual methods that subclasses may extend.
 * The particle killer is handed to the reminder cue so its particles can be stopped together, and
 * disposal removes both subscriptions.
 */
using System;
using GalraLin;
using GalraLin.Events;
using Render.Scenes;
using Render.Scenes.Events;
using VisualCore;
using VisualCore.Particles;
using World.Elements;

namespace Render.Actors
{
    public abstract class ObjectiveActor : Actor
    {
        ParticleKiller _particleKiller = new ParticleKiller();

        public IObjective Objective { get; private set; }
        public bool IsShowingObjectives { get; private set; }

        public ObjectiveActor(Element element, string name) : base(element, name)
        {
            EventAggregator.Subscribe<ShowObjectiveReminderChangedEventArgs>(ShowObjectiveReminderChanged);
            // The element must implement IObjective, because otherwise the cast gives null and the
            // next line throws.
            Objective = element as IObjective;
            Objective.ObjectiveStatusChanged += Objective_ObjectiveStatusChanged;
        }

        protected virtual void OnShowingObjectives(ShowObjectiveReminderChangedEventArgs e)
        {
            // Only an incomplete objective shows the reminder. A hide request, or any request
            // after completion, takes the else branch, and that branch acts only if the reminder
            // is currently showing.
            if (e.ShowObjectives && Objective.ObjectiveStatus == ObjectiveStatus.Incomplete)
            {
                IsShowingObjectives = true;
                this.Cue(new Cue(GameEvent.ShowObjectives), this, this.Element.MapLocation, false, _particleKiller);
            }
            else if (IsShowingObjectives)
            {
                IsShowingObjectives = false;
                this.Cue(new Cue(GameEvent.HideObjectives), true);
                _particleKiller.Kill();
            }
        }

        protected virtual void OnObjectiveStatusChanged()
        {
            // Any status other than Incomplete stops the reminder particles and clears the flag,
            // so the effect does not linger over a finished objective.
            if (Objective.ObjectiveStatus != ObjectiveStatus.Incomplete)
            {
                _particleKiller.Kill();
                IsShowingObjectives = false;
            }

            if (Objective.ObjectiveStatus == ObjectiveStatus.Complete)
            {
                // The fourth argument is true here, while the reminder cue passes false and also
                // the particle killer.
                this.Cue(new Cue(GameEvent.Complete), this, this.Element.MapLocation, true, null);
            }
        }

        void ShowObjectiveReminderChanged(ShowObjectiveReminderChangedEventArgs e)
        {
            OnShowingObjectives(e);
        }

        void Objective_ObjectiveStatusChanged(object sender, EventArgs e)
        {
            OnObjectiveStatusChanged();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                EventAggregator.Unsubscribe<ShowObjectiveReminderChangedEventArgs>(ShowObjectiveReminderChanged);
                if (Objective != null)
                {
                    Objective.ObjectiveStatusChanged -= Objective_ObjectiveStatusChanged;
                    Objective = null;
                }
            }

            base.Dispose(disposing);
        }
    }
}
