/*
 * Value type pairing a GameEvent with a GameEventSource, with field-by-field equality and a
 * matching hash so it can serve as a dictionary or set key.
 */
namespace GalraLin
{
  public struct SourcedGameEvent
  {
    public SourcedGameEvent(GameEvent gameEvent, GameEventSource source)
    {
      this.GameEvent = gameEvent;
      this.GameEventSource = source;
    }

    public GameEvent GameEvent { get; set; }
    public GameEventSource GameEventSource { get; set; }

    public override bool Equals(object obj)
    {
      if (obj is SourcedGameEvent other)
      {
        return this.GameEvent == other.GameEvent
         && this.GameEventSource == other.GameEventSource;
      }
      else
      {
        return false;
      }
    }

    public override int GetHashCode()
    {
      // Both fields feed the hash, so values that are Equal always hash alike.
      return this.GameEvent.GetHashCode() * 23 + this.GameEventSource.GetHashCode();
    }
  }
}
