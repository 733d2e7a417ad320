/*
 * Shows a fan that lies flat until its objective completes, then stands up with a light screen
 * shake. OnObjectiveStatusChanged follows the fan's status in both directions, so leaving the
 * complete status lays the fan flat again.
 */
using World.Elements;
using World.Elements.Enemies;
using Render.Scenes;
using Render.Scenes.Events;

namespace Render.Actors
{
    public class FanActor : ObjectiveActor
    {
        #region Fan

        public Fan Fan { get; private set; }

        #endregion

        #region Old state

        ObjectiveStatus _oldObjectiveState;

        #endregion

        #region Constructor and Destructor

        public FanActor(Fan fan) :
            base(fan, "Fan")
        {
            Fan = fan;
            // Records the fan's objective status each time an undo starts.
            UndoStateManager.UndoStarted += new System.EventHandler(UndoStateManager_UndoStarted);
            IsBouncy = false;
        }

        void UndoStateManager_UndoStarted(object sender, System.EventArgs e)
        {
            _oldObjectiveState = Fan.ObjectiveStatus;
        }

        #endregion

        public override void OnInitialized()
        {
            base.OnInitialized();
            // Set after base initialization so these values take effect over anything the base
            // sets.
            IsFlat = true;
            SortModifier = 1;
        }

        protected override void OnObjectiveStatusChanged()
        {
            base.OnObjectiveStatusChanged();

            if (Fan.ObjectiveStatus == ObjectiveStatus.Complete)
            {
                IsFlat = false;
                ShakeScreenEventArgs.Raise(ScreenShakeType.Light);
            }
            else
            {
                // Any status other than Complete flattens the fan.
                IsFlat = true;
            }
        }
    }
}
