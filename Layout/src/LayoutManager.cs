using Microsoft.Xna.Framework;

namespace Layout
{
    public static class LayoutManager
    {
        internal static bool IsDirty { get; private set; }

        public static CorePanel CorePanel { get; private set; }

        /// <summary>
        /// Initializes the Layout Manager with the specified Core Panel.
        /// </summary>
        /// <param name="corePanel"></param>
        public static void Initialize(CorePanel corePanel)
        {
            CorePanel = corePanel;
        }

        /// <summary>
        /// Marks the content in the core panel as dirty so that it may be
        /// arranged before the next update cycle.
        /// </summary>
        public static void Invalidate()
        {
            IsDirty = true;
        }

        /// <summary>
        /// Updates the core panel and arranges the content if it has been invalidated.
        /// </summary>
        /// <param name="gameTime">The frame's time elapsed.</param>
        public static void Update(GameTime gameTime)
        {
            // Layout runs at most once per frame and only after something was invalidated, before
            // the update pass.
            if (IsDirty)
                Arrange();

            CorePanel.Update(gameTime);
        }

        /// <summary>
        /// Arranges the Core Panel and all contained elements.
        /// </summary>
        public static void Arrange()
        {
            CorePanel.Measure();
            // The root is arranged at its measured size, anchored at the origin.
            CorePanel.Arrange(new Rectangle(0, 0, CorePanel.ActualWidth, CorePanel.ActualHeight));
            IsDirty = false;
        }

        /// <summary>
        /// Invokes Draw on the Core Panel and all contained elements.
        /// </summary>
        public static void Draw()
        {
            CorePanel.Draw();
        }

        /// <summary>
        /// Resets the core panel.
        /// </summary>
        public static void Reset()
        {
            // Also switches the root back to clickable, enabled and visible.
            CorePanel.ClearChildren();
            CorePanel.IsClickable = true;
            CorePanel.IsEnabled = true;
            CorePanel.IsVisible = true;
        }

        /// <summary>
        /// Releases unmanaged resources.
        /// </summary>
        public static void Dispose()
        {
            if(CorePanel != null)
            {
                CorePanel.Dispose();
                CorePanel = null;
            }
        }
    }
}
