/*
 * A single shared source of player moves. Each call to NextMove first checks that the asking
 * character has input and that the move cooldown has expired. It then returns queued autopilot
 * moves until the queue runs out, and after that asks MoveRequested subscribers for a direction.
 * Update counts the cooldown down toward zero, and SwitchCharacters swaps which character gets
 * input.
 */
namespace World.Elements.Player
{
    using System;
    using System.Collections.Generic;
    using GalraLin;
    using Microsoft.Xna.Framework;
    using World.Elements.Events;

    public class PlayerController
    {
        /// <summary>
        /// Because the constructor is private, this instance is the only controller.
        /// </summary>
        public static PlayerController Instance { get; private set; } =
            new PlayerController();

        public bool IsInputEnabled { get; set; } = true;
        /// <summary>
        /// No move is handed out while this cooldown is above zero. Callers set it, and Update
        /// counts it down.
        /// </summary>
        public TimeSpan CooldownToNextMove { get; set; } = TimeSpan.Zero;
        public bool IsAutoPilotEnabled { get; private set; }

        public event EventHandler AutoPilotCompleted;

        public event EventHandler<PlayerMoveRequestedEventArgs> MoveRequested;

        public event EventHandler InputCharacterChanged;

        private readonly Queue<Direction> _autoPilotMoves = new Queue<Direction>();
        /// <summary>
        /// The same event args object is reused for every request, so handlers should not keep it.
        /// </summary>
        private readonly PlayerMoveRequestedEventArgs _playerMoveRequestedEventArgs;
        private PreferredCharacter _inputCharacter;

        private PlayerController()
        {
            _playerMoveRequestedEventArgs = new PlayerMoveRequestedEventArgs();
        }

        public PreferredCharacter InputCharacter
        {
            get => _inputCharacter;
            set
            {
                if (_inputCharacter != value)
                {
                    _inputCharacter = value;
                    InputCharacterChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public bool CanSwitchCharacters { get; set; }

        public void Update(GameTime gameTime)
        {
            if (CooldownToNextMove > TimeSpan.Zero)
            {
                // Counts down by frame time and clamps at zero. For example, 10 ms left with a 16
                // ms frame ends at zero, not -6 ms.
                CooldownToNextMove -= gameTime.ElapsedGameTime;
                if (CooldownToNextMove < TimeSpan.Zero)
                {
                    CooldownToNextMove = TimeSpan.Zero;
                }
            }
        }

        public void AddAutoPilotMove(Direction direction)
        {
            _autoPilotMoves.Enqueue(direction);
            // Adding any move turns autopilot on until the queue is drained.
            IsAutoPilotEnabled = true;
        }

        public Direction NextMove(PreferredCharacter character)
        {
            // If it is not Veltatia's turn, return
            if (InputCharacter != character)
            {
                return Direction.None;
            }

            // If the player is to sucession quickly, stop them.
            if (CooldownToNextMove > TimeSpan.Zero)
            {
                return Direction.None;
            }

            // If autopilot is enabled, always use autopiloted moves
            if (IsAutoPilotEnabled)
            {
                if (_autoPilotMoves.Count > 0)
                {
                    return _autoPilotMoves.Dequeue();
                }

                // When the queue empties, autopilot turns off and the completion event fires. The
                // same call then falls through to ask for player input.
                IsAutoPilotEnabled = false;
                AutoPilotCompleted?.Invoke(this, EventArgs.Empty);
            }

            // If all moves are exhausted and autopilot is disabled, try and get move 
            // from the player.
            if (IsInputEnabled)
            {
                // IsHandled is reset before raising, so a stale value from the last request cannot
                // return an old direction.
                _playerMoveRequestedEventArgs.IsHandled = false;
                MoveRequested?.Invoke(this, _playerMoveRequestedEventArgs);
                if (_playerMoveRequestedEventArgs.IsHandled)
                {
                    return _playerMoveRequestedEventArgs.MoveDirection;
                }
            }

            return Direction.None;
        }

        public void SwitchCharacters()
        {
            if (CanSwitchCharacters)
            {
                // The opposite character gets input first, and then the switch is published
                // through the aggregator.
                InputCharacter = PlayerCharacterUtilities.GetOppositeCharacter(InputCharacter);
                CharacterSwitchedEventArgs.Raise(InputCharacter);
            }
        }
    }

    public class PlayerMoveRequestedEventArgs
    {
        private bool ishandled;

        public bool IsHandled
        {
            get => ishandled;
            set => ishandled = value;
        }

        public Direction MoveDirection { get; set; }
    }
}
