/*
 * Animates a "PromptArrow" sprite back and forth along X by changing only its draw Translation.
 * Each update, gravity pushes the momentum rightward, the momentum moves the position, and
 * crossing back past zero snaps the position to zero and restarts with a smaller leftward push.
 * The first swing starts at -2 tiles per second against a pull of 2 tiles per second squared,
 * reaching one tile left. Later swings start at -1 tile per second and reach a quarter tile.
 */
using Microsoft.Xna.Framework;
using static VisualCore.RenderUtilities;

namespace Layout
{
    public class PromptArrow : PaintablePresenter
    {
        private Vector2 _gravity = new Vector2(TileSize * 2, 0);
        private Vector2 _momentum = new Vector2(-TileSize * 2, 0);
        private Vector2 _position = Vector2.Zero;

        public PromptArrow() : base("PromptArrow")
        {
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            
            // Gravity is applied while _position is at or left of zero; _position
            // itself only ever goes to zero or below.
            if (_position.X <= 0)
            {
                _momentum += _gravity * (float)gameTime.ElapsedGameTime.TotalSeconds;
            }

            var trajectory = _momentum * (float)gameTime.ElapsedGameTime.TotalSeconds;

            _position += trajectory;

            if(_position.X > 0)
            {
                _position = Vector2.Zero;
                // The restart speed is half the starting momentum, so every swing after the first
                // is shorter than the first.
                _momentum = new Vector2(-TileSize, 0);
            }

            // ToPoint turns the fractional position into whole pixels for Translation; the layout
            // rectangle is unchanged.
            Translation = _position.ToPoint();
        }
    }
}
