/*
 * Event payload types for the event aggregator. Most keep a single static instance, which their
 * Raise method overwrites and publishes, so subscribers must copy any values they keep, because
 * the next Raise changes them in place.
 */
namespace World.Elements.Events
{
    using System;
    using GalraLin;
    using GalraLin.Events;
    using Maps;
    using Microsoft.Xna.Framework;

    #region Character switched event args

    /// <summary>
    /// Carries the character that input was switched to.
    /// </summary>
    public class CharacterSwitchedEventArgs
    {
        public static CharacterSwitchedEventArgs Instance = new CharacterSwitchedEventArgs();

        public PreferredCharacter Character { get; set; }

        public static void Raise(PreferredCharacter character)
        {
            Instance.Character = character;
            EventAggregator.Publish(Instance);
        }
    }

    #endregion

    #region Player destroyed event args

    public class PlayerDestroyedEventArgs
    {
        public static PlayerDestroyedEventArgs Instance = new PlayerDestroyedEventArgs();

        public DestroyReason Reason { get; set; }
        /// <summary>
        /// Carries the player that was destroyed together with the reason.
        /// </summary>
        public Player.Veltatia Player { get; set; }

        public static void Raise(Player.Veltatia player, DestroyReason reason)
        {
            Instance.Player = player;
            Instance.Reason = reason;
            EventAggregator.Publish(Instance);
        }
    }

    #endregion

    #region Level loaded event args

    /// <summary>
    /// Carries no data, and signals that elements may now wire up references to the loaded level.
    /// </summary>
    public class LevelLoadedEventArgs
    {
        public static LevelLoadedEventArgs Instance = new LevelLoadedEventArgs();

        public static void Raise()
        {
            EventAggregator.Publish(Instance);
        }
    }

    #endregion

    public class LevelCompletedEventArgs
    {
        public static LevelCompletedEventArgs Instance = new LevelCompletedEventArgs();

        Level level;

        /// <summary>
        /// Level is write-only, so subscribers cannot read the level back from this payload.
        /// </summary>
        public Level Level { set => level = value; }

        public static void Raise(Level level)
        {
            Instance.Level = level;
            EventAggregator.Publish(Instance);
        }
    }

    public class ObjectiveFailedEventArgs
    {
        public static ObjectiveFailedEventArgs Instance = new ObjectiveFailedEventArgs();

        public IObjective Objective { get; set; }
        public DestroyReason Reason { get; set; }

        /// <summary>
        /// Carries the failed objective together with the reason it failed.
        /// </summary>
        public static void Raise(IObjective objective, DestroyReason reason)
        {
            Instance.Objective = objective;
            Instance.Reason = reason;
            EventAggregator.Publish(Instance);
        }
    }

    public class ObjectiveFailingEventArgs
    {
        public static ObjectiveFailingEventArgs Instance =
            new ObjectiveFailingEventArgs();

        public IObjective Objective { get; set; }

        public static void Raise(IObjective objective)
        {
            Instance.Objective = objective;
            EventAggregator.Publish(Instance);
        }
    }

    public class PlayerAttemptingToFinishLevel
    {
        public static PlayerAttemptingToFinishLevel Instance =
            new PlayerAttemptingToFinishLevel();

        public static void Raise()
        {
            EventAggregator.Publish(Instance);
        }
    }

    public class UpdateCycleCompletedEventArgs
    {
        /// <summary>
        /// The instance is private here, so this event can be published only through Raise.
        /// </summary>
        private static UpdateCycleCompletedEventArgs Instance =
            new UpdateCycleCompletedEventArgs();

        public static void Raise()
        {
            EventAggregator.Publish(Instance);
        }
    }

    /// <summary>
    /// UpdatingEventArgs has no shared instance, so each caller creates its own.
    /// </summary>
    public class UpdatingEventArgs
    {
        public bool IsIdle { get; set; }
        public GameTime GameTime { get; set; }
    }

    /// <summary>
    /// Unlike the aggregator payloads, this one derives from EventArgs, for use with standard event
    /// handlers.
    /// </summary>
    public class DestroyedEventArgs : EventArgs
    {
        public Element DestroyedElement { get; set; }
        public DestroyReason Reason { get; set; }
    }
}
