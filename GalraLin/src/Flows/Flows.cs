/*
 * Flow orientations None, Bi and Quad, and the flow materials None, Mud, Water, Ice and Lava.
 */
namespace GalraLin.Flows
{
    public enum FlowOrientation
    {
        None,
        Bi,
        Quad
    }

    public enum FlowType
    {
        None,
        Mud,
        Water,
        Ice,
        Lava
    }
}
