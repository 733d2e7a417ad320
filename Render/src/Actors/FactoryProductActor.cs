/*
 * Shows a factory product; both undo overrides are empty, so the base undo save and restore never
 * run for it.
 */
using World.Elements.Enemies;

namespace Render.Actors
{
    public class FactoryProductActor : Actor
    {
        public FactoryProductActor(FactoryProduct factoryProduct, string name) :
            base(factoryProduct, name)
        {
        }

        protected override void OnUndoStateRequested()
        {
        }

        protected override void OnUndoing()
        {
        }
    }
}
