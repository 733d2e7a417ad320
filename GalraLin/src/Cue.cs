/*
 * Value type pairing a GameEvent category with a Direction, compared field by field so equal cues
 * match as dictionary or set keys.
 */
namespace GalraLin
{
  public struct Cue
  {
    /// <summary>
    /// The single-argument form leaves Direction at Direction.None.
    /// </summary>
    public Cue(GameEvent category)
    {
      Category = category;
      Direction = Direction.None;
    }

    public Cue(GameEvent category, Direction direction)
    {
      Category = category;
      Direction = direction;
    }

    public GameEvent Category { get; set; }
    public Direction Direction { get; set; }

    public override bool Equals(object obj)
    {
      if (obj is Cue other)
      {
        return this.Category == other.Category
          && this.Direction == other.Direction;
      }
      else
      {
        return false;
      }
    }

    public override int GetHashCode()
    {
      // Both fields feed the hash, so cues that are Equal always hash alike.
      return this.Category.GetHashCode() * 23
        + this.Direction.GetHashCode();
    }
  }
}
