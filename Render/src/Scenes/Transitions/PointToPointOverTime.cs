using Microsoft.Xna.Framework;
using GalraLin;
using VisualCore;

namespace Render.Scenes.Transitions
{
    /// <summary>
    /// Integer points are truncated per axis after scaling, so small moves advance in whole-pixel
    /// steps.
    /// </summary>
    public class PointToPointOverTime : ValueOverTime<Point>
    {
        protected override Point FindDistance(Point start, Point end) => end - start;
        protected override Point GetParabolic(double piRatio, Point distance) => new Point((int)(piRatio * distance.X), (int)(piRatio * distance.Y));

        protected override Point Offset(Point curret, Point offset)
        {
            return curret + offset;
        }
    }
}
