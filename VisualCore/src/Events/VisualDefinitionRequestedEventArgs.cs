/*
 * Asks subscribers to supply a visual definition by name, and returns whatever they placed on the
 * shared instance.
 */
using GalraLin.Events;
using VisualCore.Definitions;

namespace VisualCore.Events
{
    public class VisualDefinitionRequestedEventArgs
    {
        public string Name { get; set; }
        public VisualDefinition VisualDefinition { get; set; }

        static VisualDefinitionRequestedEventArgs Instance { get; } = new VisualDefinitionRequestedEventArgs();

        public static VisualDefinition Raise(string name)
        {
            // Cleared first, so a name that no subscriber answers returns null rather than the
            // previous request's result.
            Instance.VisualDefinition = null;
            Instance.Name = name;
            EventAggregator.Publish(Instance);
            return Instance.VisualDefinition;
        }
    }
}
