/*
 * Float form of ValueOverTime: the distance is end minus start, the eased value is distance times
 * progress, and Offset adds the start back on.
 */
namespace Render.Scenes.Transitions
{
    public class FloatOverTime : ValueOverTime<float>
    {
        public FloatOverTime(float currentValue) : base(currentValue)
        {
        }

        protected override float FindDistance(float start, float end) => end - start;
        protected override float GetParabolic(double progress, float distance) => (float)(distance * progress);

        protected override float Offset(float curret, float offset)
        {
            return curret + offset;
        }
    }
}
