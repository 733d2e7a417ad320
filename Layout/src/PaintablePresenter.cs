/*
 * Shows a single paintable sprite as a layout element and tracks whether this presenter owns that
 * paintable. A paintable created here from a name is owned and is disposed when replaced or when
 * the presenter is disposed. One assigned through the Paintable property is not owned and is only
 * let go. Every change of paintable invalidates layout. Measure takes its size from the sprite's
 * source rectangle, Arrange copies the layout rectangle onto the paintable and sets its position,
 * and Draw submits it with its own tint.
 */
using GalraLin;
using Microsoft.Xna.Framework;
using VisualCore;
using static VisualCore.RenderUtilities;

namespace Layout
{
    public class PaintablePresenter : LayoutElement
    {
        /// <summary>
        /// True only for paintables this class created in LoadPaintable(string); decides whether
        /// UnloadPaintable disposes the old paintable or only drops it.
        /// </summary>
        private bool _disposePaintableOnUnload;
        private PaintableBase _paintable;

        public PaintableBase Paintable
        {
            get { return _paintable; }
            set
            {
                // Setting the same instance again does nothing, so the paintable is not unloaded,
                // disposed or invalidated.
                if (_paintable != value)
                {
                    UnloadPaintable();
                    // Assigning from outside marks the new paintable as not owned;
                    // LoadPaintable(string) sets the flag back to true after this setter returns.
                    _disposePaintableOnUnload = false;
                    _paintable = value;
                    LoadPaintable();
                }
            }
        }

        public PaintablePresenter()
        {
        }

        public PaintablePresenter(string paintableName)
        {
            LoadPaintable(paintableName);
        }

        public void LoadPaintable(string paintableName)
        {
            // Creates a new UI-layer paintable. Because this presenter made it, the presenter also
            // disposes it.
            var paintable = new BasicPaintable(paintableName, VisualLayer.UI);
            Paintable = paintable;
            // Must come after the assignment above, because the setter resets the flag to false.
            _disposePaintableOnUnload = true;
        }
        
        public override void Measure()
        {
            int width = 0;
            int height = 0;

            if(Width != int.MinValue)
            {
                width = Width;
            }
            else if(Paintable != null)
            {
                // Uses the sprite's source rectangle plus padding on both sides. If there is no
                // explicit size and no paintable, the size stays 0.
                width =  Paintable.VisualManager.VisualSource.SourceRectangle.Width + Padding * 2; 
            }

            if (Height != int.MinValue)
            {
                height = Height;
            }
            else if (Paintable != null)
            {
                height = Paintable.VisualManager.VisualSource.SourceRectangle.Height + Padding * 2;             
            }

            DestinationRectangle = new Rectangle(0, 0, width, height);
        }

        public override void Arrange(Rectangle availableSpace)
        {
            DestinationRectangle = availableSpace;

            if (Paintable != null)
            {
                Paintable.DestinationRectangle = DestinationRectangle;
                // X is the horizontal centre of the rectangle, Y is the scene height, and Z is the
                // scene height minus the rectangle's bottom. For example, rectangle (10,20,40,30)
                // with scene height 480 gives (30, 480, 430).
                Paintable.Position = new Microsoft.Xna.Framework.Vector3((DestinationRectangle.Left + DestinationRectangle.Width / 2), CurrentEnvironment.SceneHeight, CurrentEnvironment.SceneHeight - DestinationRectangle.Top - DestinationRectangle.Height);
            }
        }

        public override void Update(GameTime gameTime)
        {
            if (Paintable != null)
            {
                Paintable.Update(gameTime);
            }
        }

        public override void Cue(Cue cue)
        {
            Paintable?.Cue(cue, true);
        }

        public override void Draw()
        {
            if (!IsVisible || Paintable == null)
            {
                return;
            }
            // The base draws before the sprite, and only when the presenter is visible and has a
            // paintable.
            base.Draw();
            var destinationRectangle = Paintable.DestinationRectangle;
            destinationRectangle.Offset(Translation);

            SpriteBatch.Draw(
                Paintable.VisualManager.VisualSource.GetTexture(),
                destinationRectangle,
                Paintable.VisualManager.VisualSource.SourceRectangle,
                Paintable.GetTint(),
                0,
                Vector2.Zero,
                Paintable.VisualManager.CurrentAnimation.CurrentFrame.SpriteEffects,
                0.0f);
        }

        private void LoadPaintable()
        {
            Invalidate();
        }

        private void UnloadPaintable()
        {
            // Also runs through Dispose, so an owned paintable is disposed exactly when it is let
            // go. Invalidate runs even if there was nothing to unload.
            if (Paintable != null)
            {
                if (_disposePaintableOnUnload)
                {
                    Paintable.Dispose();
                }
                _paintable = null;
            }
            Invalidate();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                UnloadPaintable();
            }

            base.Dispose(disposing);
        }
    }
}
