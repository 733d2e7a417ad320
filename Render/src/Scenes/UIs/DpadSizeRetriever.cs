using Render.Settings;

namespace Render.Scenes.UIs
{
    public static class DpadSizeRetriever
    {
        /// <summary>
        /// Gets size in pixels for both width and height (square).
        /// </summary>
        public static int GetSize(TouchControl controlType)
        {
            // Both None and the enum's zero value mean no pad, so either gives size 0.
            if (controlType == TouchControl.None || controlType == default(TouchControl))
                return 0;

            if (controlType == TouchControl.Dpad)
                return VisualCore.RenderUtilities.GetXPixelLengthFromInches(1F);

            // Every other value, such as DpadPlus, gets the larger one-and-a-half-inch square.
            return VisualCore.RenderUtilities.GetXPixelLengthFromInches(1.5F);
        }
    }
}
