/*
 * Lookup table from a sourced game event to a game action.
 */
using GalraLin;
using System.Collections.Generic;

namespace VisualCore.Events
{
    public class GameEventToGameActionMap
    {
        Dictionary<SourcedGameEvent, GameAction> _map;

        public GameEventToGameActionMap()
        {
            _map = new Dictionary<SourcedGameEvent, GameAction>();
        }

        public void AddEvent(SourcedGameEvent gameEvent, GameAction gameAction)
        {
            // Assigning through the indexer replaces an existing mapping instead of throwing on a
            // duplicate.
            _map[gameEvent] = gameAction;
        }

        /// <summary>
        /// An unmapped event yields the default GameAction value instead of throwing.
        /// </summary>
        public GameAction GetActionFromEvent(SourcedGameEvent gameEvent)
        {
            GameAction gameAction;
            _map.TryGetValue(gameEvent, out gameAction);
            return gameAction;
        }
    }
}
