/*
 * Event arguments shared through a single static instance, carrying the requested scene type and a
 * previous render target that can only be set.
 */
using Microsoft.Xna.Framework.Graphics;
using System;

namespace Render.Scenes
{
    public class NewSceneRequestedArgs : EventArgs
    {
        public static NewSceneRequestedArgs Instance => _instance;
        private static NewSceneRequestedArgs _instance = new NewSceneRequestedArgs();

        public SceneType SceneType { get; set; }
        public RenderTarget2D OldRenderTarget { set => _oldRenderTarget = value; }
        private RenderTarget2D _oldRenderTarget;
    }
}
