/*
 * Publishes the type of scene that is starting, through one static instance whose scene type is
 * overwritten on each Raise.
 */
using GalraLin.Events;

namespace Render.Scenes.Events
{
    public class SceneStartingEventArgs
    {
        private static SceneStartingEventArgs _instance = new SceneStartingEventArgs();

        private SceneType _sceneType;

        public SceneType SceneType { set { _sceneType = value; } }

        public static void Raise(SceneType sceneType)
        {
            _instance.SceneType = sceneType;

            EventAggregator.Publish(_instance);
        }
    }
}
