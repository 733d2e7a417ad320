/*
 * Announces that a paintable joined a collection, first publishing a load request for it, and
 * reuses one static instance each time.
 */
using GalraLin.Events;

namespace VisualCore.Events
{
    public class PaintableCollectionObjectCreatedEventArgs
    {
        public PaintableBase Paintable { get; set; }
        public bool RecycleOnLevelRestart { get; set; }
        public bool AlreadyCreated { get; set; }
        static PaintableCollectionObjectCreatedEventArgs Instance { get; } = new PaintableCollectionObjectCreatedEventArgs();

        public static void Raise(PaintableObject paintable, bool recycleOnLevelRestart = true, string nameOverride = null, bool alreadyCreated = false)
        {
            // The load request is published before the creation notice, so subscribers to the
            // notice see a paintable that has already been asked to load.
            PaintableObjectRequestsLoadEventArgs.Raise(paintable, nameOverride);

            Instance.Paintable = paintable;
            Instance.RecycleOnLevelRestart = recycleOnLevelRestart;
            Instance.AlreadyCreated = alreadyCreated;

            EventAggregator.Publish(Instance);
        }
    }
}
