/*
 * Tracks a heat level that follows how many of the level's objectives are complete. It subscribes
 * to the level's objective status changes once it is registered with a level, and it unsubscribes
 * on dispose.
 */
namespace World.Elements.Enemies
{
    using System;
    using System.Linq;
    using GalraLin;
    using World.Elements.Events;

    public class BaseBuilding: Element
    {
        public override GameObjectKind Category => GameObjectKind.BaseBuilding;
        public event EventHandler HeatLevelChanged;
        public HeatLevel HeatLevel { get; private set; }

        public BaseBuilding() : base(false)
        {
            IsFlammable = false;
        }

        protected override void OnLevelRegistered()
        {
            base.OnLevelRegistered();
            Level.ObjectiveStatusChanged += Level_ObjectiveStatusChanged;
        }

        void Level_ObjectiveStatusChanged(object sender, EventArgs e)
        {
            // A destroyed building stops updating, so its heat level stays at the last value it
            // had.
            if (IsDestroyed)
            {
                return;
            }

            // The heat level is the number of complete objectives, capped at 4, so 2 complete
            // gives level 2 and 6 complete gives level 4.
            HeatLevel = (HeatLevel)Math.Min(
                4, Level.Objectives.Where(t => t.ObjectiveStatus == ObjectiveStatus.Complete)
                .Count());
            HeatLevelChanged?.Invoke(this, EventArgs.Empty);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Level may be null if the building was never registered, so the unsubscribe is
                // skipped in that case.
                if (Level != null)
                {
                    Level.ObjectiveStatusChanged -= Level_ObjectiveStatusChanged;
                }
            }
            base.Dispose(disposing);
        }
    }
}
