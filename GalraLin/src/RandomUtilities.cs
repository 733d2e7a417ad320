/*
 * Range helpers drawing from one shared Random instance.
 */
namespace GalraLin
{
  using System;

  public static class RandomUtilities
  {
    public static Random Random
    {
      get
      {
        return _random;
      }
    }

    /// <summary>
    /// The result runs from lowerBound up to but not including upperBound, since NextDouble stays
    /// below 1.
    /// </summary>
    public static float GetRandom(float lowerBound, float upperBound)
    {
      return lowerBound
        + ((float)Random.NextDouble() * (upperBound - lowerBound));
    }

    public static int GetRandom(int lowerBound, int upperBound)
    {
      // Adding 1 makes upperBound inclusive: GetRandom(0, 3) can return 0, 1, 2 or 3.
      return Random.Next(lowerBound, upperBound + 1);
    }

    public static TimeSpan GetRandom(TimeSpan lowerBound, TimeSpan upperBound)
    {
      return TimeSpan.FromSeconds(
        lowerBound.TotalSeconds + Random.NextDouble()
        * (upperBound.TotalSeconds - lowerBound.TotalSeconds));
    }

    public static bool GetRandom()
    {
      // Next(0, 2) yields 0 or 1, so each outcome is about equally likely.
      return Random.Next(0, 2) == 0;
    }

    private static Random _random = new Random();
  }
}
