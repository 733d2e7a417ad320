/*
 * Food is a level objective that counts as complete once it has been destroyed, which Eat does.
 * Its status is computed from IsDestroyed rather than stored.
 */
using System;
using GalraLin;

namespace World.Elements.Player
{
    public class Food : Element, IObjective
    {
        #region Public Events

        public event EventHandler<Food> EatingStarted;
        public event EventHandler<Food> Eaten;
        public event EventHandler ObjectiveStatusChanged;

        #endregion

        public override GameObjectKind Category
        {
            get { return GameObjectKind.Food; }
        }

        public ObjectiveStatus ObjectiveStatus
        {
            get { return IsDestroyed ? ObjectiveStatus.Complete : ObjectiveStatus.Incomplete; }
        }

        public Food()
            : base(true)
        {
        }

        #region Protected Methods

        protected override void OnInitialized()
        {
            base.OnInitialized();

            IsFlammable = false;
            BlocksSight = true;
        }

        #endregion

        /// <summary>
        /// Eaten fires before Destroy, while the food still exists. ObjectiveStatusChanged fires
        /// afterwards, so a listener reading ObjectiveStatus sees the value derived after
        /// destruction.
        /// </summary>
        public void Eat()
        {
            if (Eaten != null)
                Eaten(this, this);

            Destroy();

            if (ObjectiveStatusChanged != null)
            {
                ObjectiveStatusChanged(this, EventArgs.Empty);
            }
        }

        public void BeginEat()
        {
            if (EatingStarted != null)
                EatingStarted(this, this);
        }

        /// <summary>
        /// The base undo runs first, so listeners re-reading the derived status see the restored
        /// IsDestroyed.
        /// </summary>
        protected override void OnUndoing()
        {
            base.OnUndoing();

            if (ObjectiveStatusChanged != null)
            {
                ObjectiveStatusChanged(this, EventArgs.Empty);
            }
        }
    }
}
