/*
 * Undo button that calls UndoMachine.Undo as its command, with a 0.2 s RepeatInterval, and
 * re-reads UndoMachine.IsUndoable every frame to enable or disable itself.
 */
using System;
using Layout;
using World.Undo;
using Microsoft.Xna.Framework;

namespace Render.Scenes.UIs
{
        public class UndoButton : RepeatButton
        {
            public UndoButton() : base("MiniCircleButton", "ArrowLeft")
            {
                RepeatInterval = TimeSpan.FromSeconds(.2);
                Command = Undo;
            }

            public override void Update(GameTime gameTime)
            {
                base.Update(gameTime);
                IsEnabled = UndoMachine.IsUndoable;
            }

            private void Undo()
            {
                UndoMachine.Undo();
            }
        }
}
