/*
 * Marks a nest whose objective completes while an egg sits in it; the egg sets IsNested when it
 * arrives. The nest blocks neither movement nor sight, so an egg can be pushed onto its tile.
 * IsNested is its only saved undo state, and restoring it goes through the setter so the status
 * and events follow.
 */
using System;
using GalraLin;

namespace World.Elements.Player
{
    public class Nest : Element, IObjective
    {
        #region Private Fields

        private bool _isNested;

        #endregion

        #region Public Properties

        public override GameObjectKind Category
        {
            get { return GameObjectKind.Nest; }
        }
        /// <summary>
        /// Acts only on a change. It raises Nested, sets ObjectiveStatus to Complete or Incomplete
        /// to match, then raises ObjectiveStatusChanged. Setting the same value again does nothing.
        /// </summary>
        public bool IsNested
        {
            get { return _isNested; }
            set
            {
                if (_isNested != value)
                {
                    _isNested = value;
                    if (Nested != null)
                        Nested(this, EventArgs.Empty);

                    if (IsNested)
                        ObjectiveStatus = Elements.ObjectiveStatus.Complete;
                    else
                        ObjectiveStatus = Elements.ObjectiveStatus.Incomplete;

                    if (ObjectiveStatusChanged != null)
                        ObjectiveStatusChanged(this, EventArgs.Empty);
                }
            }
        }
        public ObjectiveStatus ObjectiveStatus
        {
            get;
            private set;
        }

        #endregion

        #region Public Events

        public event EventHandler Nested;
        public event EventHandler ObjectiveStatusChanged;

        #endregion

        public Nest()
            : base(true)
        {
        }

        #region Overrides

        #region Nest

        protected override void OnInitialized()
        {
            base.OnInitialized();

            // Goes through the setter, so events fire only if the nest was nested before.
            IsNested = false;
            BlocksSight = false;
            BlocksMovement = false;
            IsFlammable = false;
        }

        #endregion

        #region Undo

        protected override void OnUndoing()
        {
            // Restored through the setter, so an undo that changes nesting also updates
            // ObjectiveStatus and raises both events.
            IsNested = UndoStateManager.Undo<bool>("IsNested");

            base.OnUndoing();
        }

        protected override void OnUndoStateRequested()
        {
            UndoStateManager.AddUndoState<bool>(IsNested, "IsNested");
            base.OnUndoStateRequested();
        }

        #endregion

        #endregion
    }
}
