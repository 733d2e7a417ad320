/*
 * Point form of ValueOverTime: the distance is end minus start per axis, and each axis is scaled
 * by progress and truncated by the int cast before the start is added back.
 */
using Microsoft.Xna.Framework;
using GalraLin;
using VisualCore;

namespace Render.Scenes.Transitions
{
    public class PointToPointOverTime : ValueOverTime<Point>
    {
        protected override Point FindDistance(Point start, Point end) => end - start;
        protected override Point GetParabolic(double progress, Point distance) => new Point((int)(progress * distance.X), (int)(progress * distance.Y));

        protected override Point Offset(Point curret, Point offset)
        {
            return curret + offset;
        }
    }
}
