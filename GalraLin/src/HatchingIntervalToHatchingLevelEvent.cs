/*
 * Converts a zero-based hatching interval 0 to 3 into the one-based events Hatching1 to Hatching4;
 * any other interval yields GameEvent.Nothing.
 */
namespace GalraLin
{
  public static class HatchingIntervalToHatchingLevelEvent
  {
    public static GameEvent HatchingEventFromHatchingInterval(int interval)
    {
      switch (interval)
      {
        case 0:
          return GameEvent.Hatching1;
        case 1:
          return GameEvent.Hatching2;
        case 2:
          return GameEvent.Hatching3;
        case 3:
          return GameEvent.Hatching4;
      }

      return GameEvent.Nothing;
    }
  }
}
