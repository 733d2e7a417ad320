/*
 * A paintable that moves in three dimensions under momentum, gravity and friction, and places its
 * on-screen destination rectangle from position, justification and the current animation frame.
 * Update runs one motion step, clamps to Floor, bounces or lands, then rebuilds the rectangle and
 * raises SortPositionChanged when Y changes. The lifecycle is Initialize, Activate, Update while
 * active, Expire, and Recycle to reuse the object; an expired object cannot be activated again
 * until recycled. Subclasses hook in through FindPosition and the OnGroundTouched, OnBounced and
 * OnLanded callbacks.
 */
using System;

using Microsoft.Xna.Framework;

using Render.Visuals.Painting;

using GalraLin;

using VisualCore.Animation;

namespace VisualCore
{
    public abstract class PaintableObject : PaintableBase
    {
        #region Fields

        private int _sortModifier;

        #endregion

        #region Events

        public event EventHandler Expired;
        public event EventHandler SortPositionChanged;

        #endregion

        #region Properties

        public Vector2 Origin { get; private set; }
        /// <summary>
        /// The setter raises SortPositionChanged only on a real change, because this value is the
        /// third key in PaintableYPositionComparer.
        /// </summary>
        public int SortModifier
        {
            get { return _sortModifier; }
            set
            {
                if (_sortModifier != value)
                {
                    _sortModifier = value;

                    // Raise the SortPositionChanged event, since that what affects the sort
                    if (SortPositionChanged != null)
                    {
                        SortPositionChanged(this, EventArgs.Empty);
                    }
                }
            }
        }

        public float Friction { get; protected set; }
        public Vector3 Momentum { get; set; }

        public bool IsActive { get; protected set; }
        public bool IsExpired
        {
            get;protected set;
        }

        public WarpingOptions WarpingOptions { get; private set; }

        public bool IsBouncy { get; set; } = true;
        /// <summary>
        /// When true, Update expires the object once Z drops below minus the current frame height
        /// while it is still moving down.
        /// </summary>
        public bool ExpireWhenBelowFloor { get; protected set; } = true;

        public int Floor { get; set; }
        public Vector3 Gravity { get; set; } = RenderUtilities.Gravity;
        public HorizontalJustification HorizontalJustification { get; set; } = HorizontalJustification.Center;
        public VerticalJustification VerticalJustification { get; set; } = VerticalJustification.Bottom;

        #endregion

        #region Constructors

        /// <summary>
        /// Subscribes to AnimationChanged; Dispose removes the handler.
        /// </summary>
        public PaintableObject(string name)
        {
            this.Name = name;
            this.WarpingOptions = new WarpingOptions();

            // Respond to animation changes
            this.VisualManager.AnimationChanged += VisualManager_AnimationChanged;
        }

        #endregion

        #region Methods

        public override void Update(GameTime gameTime)
        {
            // Do not update inactive objects
            if (this.IsActive == false)
            {
                return;
            }

            // Record current height to determine whether we've hit the ground
            var previousPosition = this.Position;

            // The base update runs before the motion step below, which still starts from the
            // previous step's position.
            base.Update(gameTime);

            // Allow actor to recalculate draw info
            FindPosition();

            // Check if actor has fallen below visible area
            if (this.ExpireWhenBelowFloor == true &&
                Position.Z < -this.VisualManager.CurrentAnimation.CurrentFrame.SourceRectangle.Height
                && Momentum.Z < 0)
            {
                // Update returns at once, so an expiring object gets no gravity, movement or
                // landing on that step.
                OnExpired();

                return;
            }

            // Update the Z position if there is momentum or distance to fall
            if (this.Position.Z > this.Floor || Momentum.Z != 0)
            {
                // Add gravity
                Momentum -= Gravity * (float)gameTime.ElapsedGameTime.TotalSeconds;
            }

            // Handle Friction
            if (this.Friction != 0)
            {
                // Friction is a fixed amount per update, not scaled by elapsed time, taken along
                // the direction of motion. With Friction 5 and momentum (30, 40, 0), length 50,
                // the result is (27, 36, 0). Any momentum of length 5 or less becomes zero.
                if (Friction >= Momentum.Length())
                {
                    Momentum = Vector3.Zero;
                }
                else
                {
                    Vector3 normalized = Momentum;
                    normalized.Normalize();
                    normalized *= Friction;
                    Momentum -= normalized;
                }
            }

            // Updated position
            var movement = Momentum * (float)gameTime.ElapsedGameTime.TotalSeconds;
            // Momentum is in units per second, so at 60 updates per second a Z momentum of -300
            // moves the object down 5 units.
            Position = Position + movement;

            // If the object has hit the ground, raise the event
            if (previousPosition.Z > 0 && Position.Z < 0)
            {
                // This fires only when Z crosses strictly from above 0 to below 0; a step that
                // ends exactly at 0 does not count.
                this.OnGroundTouched();
            }

            // Check if Actor has hit the floor, and whether it should Bounce or Land
            if (Position.Z <= Floor)
            {
                // Set the actor to the floor
                Position = new Vector3(Position.X, Position.Y, Floor);

                // If actor had negative momentum, landing occured, and object should bounce or stop
                if (Momentum.Z < 0)
                {
                    // If still moving enough, bounce the sucker
                    if (IsBouncy == true && RenderUtilities.MomentumMeetsThreshhold(Momentum.Z))
                    {
                        // Basic bounce reverses the downward momentum into weaker upward momentum
                        Momentum = new Vector3(Momentum.X, Momentum.Y, -Momentum.Z) * RenderUtilities.BounceFriction;

                        // A bounce needs IsBouncy and a downward speed above 50. The whole vector,
                        // X and Y included, is scaled by BounceFriction (0.75), so (10, 0, -200)
                        // becomes (7.5, 0, 150).
                        this.OnBounced();
                    }
                    else
                    {
                        // Otherwise stop moving and have standard down force
                        Momentum = new Vector3(Momentum.X, Momentum.Y, 0);

                        // Only vertical momentum is cleared; horizontal motion continues under
                        // friction.
                        this.OnLanded();
                    }
                }
            }

            // Reset invalidated Destination Height
            Invalidate();

            // Alert subscribers (typically level map) that the sorting has changed
            if (previousPosition.Y != this.Position.Y)
            {
                // Y is the comparer's depth key, so only a Y change raises the event here; X or Z
                // changes alone do not.
                if (this.SortPositionChanged != null)
                {
                    this.SortPositionChanged(this, EventArgs.Empty);
                }
            }
        }

        public void Initialize()
        {
            this.OnInitialized();
        }

        public void Activate()
        {
            // An expired object stays inactive until Recycle clears IsExpired.
            if (!this.IsActive && !this.IsExpired)
            {
                OnActivated();
            }
        }

        public void Deactivate()
        {
            if (this.IsActive)
            {
                // This only clears the flag: unlike Expire it raises no event, and Activate can
                // turn the object on again.
                this.IsActive = false;
            }
        }

        public void Expire()
        {
            if (!this.IsExpired)
            {
                // The guard keeps Expired from being raised twice for one object.
                OnExpired();
            }
        }

        public void Recycle()
        {
            OnRecycled();
        }

        /// <summary>
        /// The animation is set before FindPosition and Invalidate because the destination
        /// rectangle reads the current animation frame's offsets.
        /// </summary>
        public virtual void OnInitialized()
        {
            // Set to idle animation
            this.VisualManager.SetToAnimation(new Cue(GameEvent.Idle), true);

            FindPosition();
            Invalidate();

            // Cue idle animation
            this.VisualManager.CueAnimation(new Cue(GameEvent.Idle), true);
        }

        public virtual void OnActivated()
        {
            // IsActive is set before the event, so handlers see the object as active.
            this.IsActive = true;

            if (this.SortPositionChanged != null)
            {
                this.SortPositionChanged(this, EventArgs.Empty);
            }

            if (this.VisualManager.VisualSource != null)
            {
                // Without a visual source, the previous SpriteEffects are kept.
                this.WarpingOptions.SpriteEffects = this.VisualManager.VisualSource.SpriteEffects;
            }
        }

        protected virtual void OnExpired()
        {
            // IsActive is cleared before Expired is raised, so from the next call Update does
            // nothing for this object.
            this.IsActive = false;
            this.IsExpired = true;
            
            if (this.Expired != null)
            {
                this.Expired(this, EventArgs.Empty);
            }
        }

        public virtual void OnRecycled()
        {
            this.IsExpired = false;
            this.IsActive = false;

            this.Position = Vector3.Zero;
            this.Momentum = Vector3.Zero;

            // Assigning through the property raises SortPositionChanged if the old modifier was
            // nonzero.
            this.SortModifier = 0;

            // Floor goes back to 0, undoing a Fall's int.MinValue. Gravity, IsBouncy and
            // ExpireWhenBelowFloor are not reset here, so their current values carry over to the
            // reused object.
            this.Friction = 0;
            this.Floor = 0;
            this.Tint = null;

            // Reset visual justification
            this.HorizontalJustification = HorizontalJustification.Center;
            this.VerticalJustification = VerticalJustification.Bottom;

            // Reset warping effects
            WarpingOptions.Reset();
        }

        public virtual void ResetTint()
        {
            this.Tint = null;
        }

        public void ActionCommand(GameAction action)
        {
            // Commands to inactive objects are ignored, Destroy included.
            if (!this.IsActive) { return; }

            switch (action)
            {
                case GameAction.Nothing: { break; }
                case GameAction.Destroy:
                    {
                        // Play destroyed cue
                        this.Cue(new Cue(GameEvent.Destroyed), true);

                        // Remove from visable scene
                        this.Expire();

                        break;
                    }
                case GameAction.Fall:
                    {
                        // Catch all for falling off a map
                        this.Floor = int.MinValue;

                        // With Floor at int.MinValue the floor clamp never triggers, so the object
                        // keeps dropping until the below-floor check expires it (when
                        // ExpireWhenBelowFloor is set). Gravity is restored if it had been set to
                        // zero.
                        if (this.Gravity == Vector3.Zero)
                        {
                            this.Gravity = RenderUtilities.Gravity;
                        }
                        
                        break;
                    }
            }
        }

        public void Invalidate()
        {
            // Recalculate the area to draw the paintable
            FindDestinationRectangle();

            // With no rotation the origin is the top-left corner; otherwise it is the centre of
            // the source rectangle, for example (24, 32) for a 48 by 64 frame.
            if (this.WarpingOptions.Rotation == 0)
            {
                this.Origin = Vector2.Zero;
            }
            else
            {
                this.Origin = new Vector2((float)VisualManager.VisualSource.SourceRectangle.Width / 2.0f, (float)VisualManager.VisualSource.SourceRectangle.Height / 2);
            }
        }

        protected virtual void FindPosition()
        {
        }

        protected virtual void OnGroundTouched()
        {
        }

        protected virtual void OnBounced()
        {
        }

        protected virtual void OnLanded()
        {
        }

        #region Utilities

        public virtual void FindDestinationRectangle()
        {
            // Subtracting Z moves the rectangle up on screen as the object rises;
            // GetDestinationHeight shrinks the height once Z goes negative.
            DestinationRectangle = new Rectangle(GetDestinationRectangleX(), GetDestinationRectangleY() - (int)Position.Z, this.Width, GetDestinationHeight());
        }

        public override void RaiseSortPositionChanged()
        {
            if (SortPositionChanged != null)
            {
                SortPositionChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Gets the x component of the DestinatioRectangle.
        /// </summary>
        protected int GetDestinationRectangleX()
        {
            int x = 0;

            if (HorizontalJustification == HorizontalJustification.Center)
            {
                // Width / 2 is integer division, so X 100 and Width 33 give 84 before the frame
                // offset is added.
                x = (int)Position.X - Width / 2;
            }
            else if (HorizontalJustification == HorizontalJustification.Left)
            {
                x = (int)Position.X;
            }
            else if (HorizontalJustification == HorizontalJustification.Right)
            {
                x = (int)Position.X - Width;
            }

            // Offset the drawing rectangle so it aligns correctly with image content
            x += this.VisualManager.CurrentAnimation.CurrentFrame.XOffSet;

            return x;
        }

        /// <summary>
        /// Gets the y component of the DestinatioRectangle.
        /// </summary>
        protected int GetDestinationRectangleY()
        {
            // This mirrors GetDestinationRectangleX, but adds the frame's ZOffSet as the vertical
            // offset.
            int y = 0;

            if (this.VerticalJustification == VerticalJustification.Center)
            {
                y = (int)Position.Y - Height / 2;
            }
            else if (this.VerticalJustification == VerticalJustification.Top)
            {
                y = (int)Position.Y;
            }
            else if (this.VerticalJustification == VerticalJustification.Bottom)
            {
                y = (int)Position.Y - Height;
            }

            // Offset the drawing rectangle so it aligns correctly with image content
            y += this.VisualManager.CurrentAnimation.CurrentFrame.ZOffSet;

            return y;
        }

        /// <summary>
        /// Gets the Rectangle height used for drawing and clipping (when falling or jumping offscreen) PaintingRectangles.
        /// </summary>
        protected int GetDestinationHeight()
        {
            // With Height 48 and Bottom justification, Z of 0 or more gives 48 and Z of -20 gives
            // 28, clipping the part below the floor. Top gives min(Z, 48), which is 0 at Z 0.
            // Center gives min(24 + Z, 48).
            if (this.VerticalJustification == VerticalJustification.Center)
            {
                return Math.Min(Height + (int)Position.Z - Height / 2, Height);
            }
            else if (this.VerticalJustification == VerticalJustification.Top)
            {
                return Math.Min((int)Position.Z, Height);
            }
            else if (this.VerticalJustification == VerticalJustification.Bottom)
            {
                return Math.Min(Height + (int)Position.Z, Height);
            }
            else
            {
                // Reached only for a justification value outside the three handled above.
                return 0;
            }
        }

        #endregion

        #endregion

        #region Event Handlers

        private void VisualManager_AnimationChanged(object sender, EventArgs e)
        {
            // The rectangle and origin read the current frame and source, so both are rebuilt
            // whenever the animation changes.
            this.WarpingOptions.SpriteEffects = this.VisualManager.VisualSource.SpriteEffects;

            Invalidate();
        }

        #endregion

        #region Overrides

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.VisualManager != null)
                {
                    this.VisualManager.AnimationChanged -= VisualManager_AnimationChanged;
                }
            }

            base.Dispose(disposing);
        }

        #endregion
    }
}
