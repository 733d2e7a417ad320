/*
 * Maps a digit 1 to 9 to its GameEvent, with 1 to 3 switching to the letters A, B and C when
 * useAlpha is set.
 */
namespace GalraLin
{
  public static class DigitToCueUtilities
  {
    public static GameEvent FindDigit(int digit, bool useAlpha = false)
    {
      // Only 1 to 3 honour useAlpha; 4 to 9 return number events either way, and 0, negatives or
      // values above 9 return Dash.
      switch (digit)
      {
        case 1:
          return useAlpha ? GameEvent.A : GameEvent.One;
        case 2:
          return useAlpha ? GameEvent.B : GameEvent.Two;
        case 3:
          return useAlpha ? GameEvent.C : GameEvent.Three;
        case 4:
          return GameEvent.Four;
        case 5:
          return GameEvent.Five;
        case 6:
          return GameEvent.Six;
        case 7:
          return GameEvent.Seven;
        case 8:
          return GameEvent.Eight;
        case 9:
          return GameEvent.Nine;
        default:
          return GameEvent.Dash;
      }
    }
  }
}
