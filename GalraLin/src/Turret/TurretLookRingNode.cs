/*
 * One position in the turret look ring, carrying its compass Direction, GameEvent and zero-based
 * ring Index; TurretLookRing links Previous and Next into a closed cycle.
 */
namespace GalraLin.Turret
{
  public class TurretLookRingNode
  {
    public TurretLookRingDirection TurretLookRingDirection
    {
      set
      {
        this._turretLookRingDirection = value;
      }
    }

    public Direction Direction { get; set; }
    public GameEvent GameEvent { get; set; }
    public int Index { get; set; }
    public TurretLookRingNode Previous { get; set; }
    public TurretLookRingNode Next { get; set; }

    private TurretLookRingDirection _turretLookRingDirection;
  }
}
