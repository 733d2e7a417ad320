/*
 * A record of one scripted step whose properties are set only by the constructor: when it occurs,
 * its direction, its CommandKind and an optional callback.
 */
namespace World.Scripting
{
    using System;
    using GalraLin;

    /// <summary>
    /// Represents a command in a script. Contains information about the direction of the command
    /// </summary>
    public class ScriptedCommand
    {
        #region Properties

        public CommandKind CommandKind { get; private set; }

        public TimeSpan TimeToOccurance { get; private set; }

        public Direction Direction { get; private set; }

        /// <summary>
        /// Null unless a callback is passed to the constructor.
        /// </summary>
        public Action OnExecutedAction { get; private set; }
        #endregion

        #region Constructors
        public ScriptedCommand(TimeSpan timeToOccurance, Direction direction, CommandKind commandKind, Action onExecutedAction = null)
        {
            TimeToOccurance = timeToOccurance;
            Direction = direction;
            CommandKind = commandKind;
            OnExecutedAction = onExecutedAction;
        }
        #endregion


    }
}
