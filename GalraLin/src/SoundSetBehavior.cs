/*
 * Playback modes for a sound set: Singleton, SingletonRestart, MultipleUnique and Multiple.
 */
namespace GalraLin
{
    public enum SoundSetBehavior
    {
        Singleton,
        SingletonRestart,
        MultipleUnique,
        Multiple
    }
}
