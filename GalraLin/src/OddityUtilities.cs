/*
 * Extension on int testing the parity of x + y through the remainder modulo 2.
 */
namespace GalraLin
{
  public static class OddityUtilities
  {
    public static bool IsOdd(this int x, int y)
    {
      if (((x + y) % 2) == 0)
      {
        return true;
      }
      else
      {
        return false;
      }
    }
  }
}
