/*
 * Resolves a named resource by publishing a request event and reading back whatever a subscriber
 * stored in Resource during publication. One static instance is reused for every request.
 */
using GalraLin.Events;

namespace Render.ContentManagement
{
    public class ResourceRequestedEventArgs
    {
        static ResourceRequestedEventArgs _instance = new ResourceRequestedEventArgs();
        public static ResourceRequestedEventArgs Instance
        {
            get
            {
                return _instance;
            }
        }

        public string Name { get; set; }
        public object Resource { get; set; }

        public static T Raise<T>(string name)
        {
            Instance.Name = name;
            Instance.Resource = null;
            EventAggregator.Publish(Instance);
            // Resource is cleared before publishing, so only a value set for this request is returned.
            if (Instance.Resource is T)
                return (T)Instance.Resource;

            // No subscriber, a null Resource or a value of another type all yield default(T).
            return default(T);
        }
    }
}
