/*
 * Publishes a request to load a paintable, optionally under another name, through one static
 * instance whose fields are overwritten on each raise.
 */
using GalraLin.Events;

namespace VisualCore.Events
{
    public class PaintableObjectRequestsLoadEventArgs
    {
        public PaintableBase Paintable { get; set; }
        public string NameOverride { get; set; }
        static PaintableObjectRequestsLoadEventArgs Instance { get; } = new PaintableObjectRequestsLoadEventArgs();

        public static void Raise(PaintableBase paintableBase, string nameOverride = null)
        {
            Instance.Paintable = paintableBase;
            Instance.NameOverride = nameOverride;

            EventAggregator.Publish(Instance);
        }
    }
}
