/*
 * A pressure button that, whenever ButtonBase fires its click, notifies AlarmRaised subscribers
 * first and then raises the level's alarm.
 */
namespace World.Elements.Enemies
{
    using System;
    using GalraLin;

    public class AlarmButton : ButtonBase
    {
        public event EventHandler AlarmRaised;

        public override GameObjectKind Category => GameObjectKind.AlarmButton;

        protected override void OnClick()
        {
            base.OnClick();
            AlarmRaised?.Invoke(this, EventArgs.Empty);
            Level.RaiseAlarm();
        }
    }
}
