/*
 * Runs a queue of scripted commands for one element, each after its own delay counted from when it
 * reached the head of the queue. Update counts the head command's delay down only while the
 * element is not moving, and the element's MovingFinished event tries the next command at once, so
 * zero-delay moves chain back to back. Each command that runs sets facing, moves or destroys the
 * element, then calls its action and is broadcast through the element.
 */
using System;
using System.Collections.Generic;
using GalraLin;
using World.Elements;

namespace World.Scripting
{
    public class ElementCommander : IDisposable
    {
        private EventHandler<ScriptedCommand> CommandProcessed;

        public TimeSpan TimeTilNextCommand { get; private set; }

        public Element Element { get; private set; }

        private Queue<ScriptedCommand> _commands = new Queue<ScriptedCommand>();

        public ElementCommander(Element element)
        {
            Element = element;
            Element.MovingFinished += Element_MovingFinished;
        }

        private void Element_MovingFinished(object sender, ElementMovingFinishedEventArgs e)
        {
            TryProcessCommand();
        }

        public void Wait(TimeSpan timeSpan, Action action = null)
        {
            Add(new ScriptedCommand(timeSpan, default(Direction), CommandKind.Wait, action));
        }

        public void Slide(Direction direction, Action action = null)
        {
            // Queued as a separate command that only turns the element to face the direction,
            // since SlideMove falls to the default case, followed by the Move that carries the
            // action.
            Add(new ScriptedCommand(TimeSpan.Zero, direction, CommandKind.SlideMove, null));
            Add(new ScriptedCommand(TimeSpan.Zero, direction, CommandKind.Move, action));
        }

        public void Walk(Direction direction, Action action = null)
        {
            Add(new ScriptedCommand(TimeSpan.Zero, direction, CommandKind.WalkMove, null));
            Add(new ScriptedCommand(TimeSpan.Zero, direction, CommandKind.Move, action));
        }

        public void Move(Direction direction, Action action = null)
        {
            Add(new ScriptedCommand(TimeSpan.Zero, direction, CommandKind.Move, action));
        }

        public void Add(ScriptedCommand command)
        {
            _commands.Enqueue(command);
            // Only a command that becomes the head sets the countdown; later ones take their delay
            // when they reach the head.
            if (_commands.Count == 1)
            {
                SetTimeForNextCommand();
            }
        }

        public void Update(TimeSpan elapsedTime)
        {
            if (_commands.Count <= 0 || Element.IsMoving) return;
            // For example, Wait(500 ms) at 16 ms frames: after 32 updates the countdown is -12 ms,
            // the wait runs, and the next command's delay becomes the countdown.
            if (TimeTilNextCommand >= TimeSpan.Zero)
            {
                TimeTilNextCommand -= elapsedTime;
                TryProcessCommand();
            }
        }

        private void TryProcessCommand()
        {
            if (_commands.Count <= 0) return;
            if (TimeTilNextCommand <= TimeSpan.Zero)
            {
                // Dequeued before running, so an action that adds commands sees the queue without
                // this one.
                var command = _commands.Dequeue();
                ProcessCommand(command);
                CommandProcessed?.Invoke(this, command);
                SetTimeForNextCommand();
            }
        }

        private void ProcessCommand(ScriptedCommand command)
        {
            switch (command.CommandKind)
            {
                case CommandKind.Move:
                case CommandKind.HappyMove:
                case CommandKind.EatMove:
                case CommandKind.ScreamMove:
                    Element.Facing = command.Direction;
                    Element.Move(command.Direction, MovementType.Scripted);
                    break;
                case CommandKind.Remove:
                    Element.Destroy(default(DestroyReason));
                    break;
                case CommandKind.Wait:
                    break;
                default:
                    Element.Facing = command.Direction;
                    break;
            }

            if (command.OnExecutedAction != null)
            {
                command.OnExecutedAction();
            }

            // Broadcast for every kind, Wait included.
            Element.BroadcastCommand(command);
        }

        private void SetTimeForNextCommand()
        {
            if (_commands.Count > 0)
            {
                TimeTilNextCommand = _commands.Peek().TimeToOccurance;
            }
        }

        #region IDisposable implementation

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Unhooks from the element so MovingFinished no longer reaches this commander; the
            // null check makes a second call harmless.
            if (disposing && Element != null)
            {
                Element.MovingFinished -= Element_MovingFinished;
                Element = null;
            }
        }

        #endregion
    }
}
