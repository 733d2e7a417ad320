/*
 * Playback instance for a tiled animation that copies the definition's transparent-pixel flag at
 * construction for callers to read.
 */
namespace VisualCore.Animation
{
    public class TiledAnimationInstance : AnimationInstance
    {
        public bool HasTransparentPixels { get; private set; }

        public TiledAnimationInstance(TiledAnimationDefinition definition) : base(definition)
        {
            HasTransparentPixels = definition.HasTransparentPixels;
        }
    }
}
