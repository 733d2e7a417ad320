/*
 * Shows a power button using the shared button actor behaviour under the name PowerButton.
 */
using World.Elements.Enemies;

namespace Render.Actors
{
    public class PowerButtonActor : ButtonBaseActor
    {
        public PowerButtonActor(PowerButton powerButton) : base(powerButton, "PowerButton")
        {
        }
    }
}
