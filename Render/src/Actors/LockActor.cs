/*
 * Shows a lock objective as a flat, non-bouncing objective actor.
 */
using World.Elements.Blocks;

namespace Render.Actors
{
    public class LockActor : ObjectiveActor
    {
        public LockActor(LockBase lockBase, string name)
            : base(lockBase, name)
        {
            base.IsFlat = true;
            base.IsBouncy = false;
        }
    }
}
