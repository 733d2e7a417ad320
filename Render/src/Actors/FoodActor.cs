/*
 * Shows a food item that hops when it starts being eaten or when the player tries to finish the
 * level. Eating events from the food cue animations and particles, and the level-finish attempt
 * arrives through the event aggregator. Hop works only on the ground, and Dispose removes all
 * three subscriptions once.
 */
using GalraLin;
using GalraLin.Events;
using World.Elements.Events;
using World.Elements.Player;

namespace Render.Actors
{
    public class FoodActor : Actor
    {
        #region Food

        public Food Food { get; private set; }

        #endregion

        #region Constructor and Destructor

        public FoodActor(Food food, string name) :
            base(food, name)
        {
            Food = food;
            Food.EatingStarted += Food_EatingStarted;
            Food.Eaten += Food_Eaten;
            EventAggregator.Subscribe<PlayerAttemptingToFinishLevel>(PlayerAttemptingToFinishLevel);
            this.IsBouncy = false;
        }

        #endregion

        #region Overrides

        public override void OnInitialized()
        {
            // Set before base initialization, so the base already sees the food at -1.
            SortModifier = -1;

            base.OnInitialized();
        }

        public override void Hop(Direction direction = Direction.None)
        {
            // Hops only from the ground (Z at or below zero), so a hop request while airborne is
            // dropped.
            if (Position.Z <= 0)
            {
                base.Hop(direction);
            }
        }

        #endregion

        #region Events

        void Food_EatingStarted(object sender, Food e)
        {
            // Hops first, then plays the being-eaten start animation and particle.
            Hop();
            VisualManager.CueAnimation(new Cue(GameEvent.BeingEatenStarted), true);
            VisualManager.CueParticle(GameEvent.BeingEatenStarted, this);
        }

        void Food_Eaten(object sender, Food e)
        {
            VisualManager.CueAnimation(new Cue(GameEvent.BeingEatenEnded), true);
            VisualManager.CueParticle(GameEvent.BeingEatenEnded, this);
        }

        void PlayerAttemptingToFinishLevel(PlayerAttemptingToFinishLevel e)
        {
            Hop();
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                // A non-null Food marks live subscriptions; clearing it means a second dispose
                // does nothing.
                if (Food != null)
                {
                    EventAggregator.Unsubscribe<PlayerAttemptingToFinishLevel>(PlayerAttemptingToFinishLevel);
                    Food.EatingStarted -= Food_EatingStarted;
                    Food.Eaten -= Food_Eaten;
                    Food = null;
                }
            }
        }
    }
}
