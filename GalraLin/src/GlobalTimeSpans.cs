/*
 * Shared fixed durations held as static readonly fields, since TimeSpan values cannot be declared
 * const.
 */
namespace GalraLin
{
  using System;

  public static class GlobalTimeSpans
  {
    /// <summary>
    /// The five-argument TimeSpan constructor takes days, hours, minutes, seconds and milliseconds,
    /// so this is 500 ms; the three-argument form takes hours, minutes and seconds, making
    /// ImpatientTime 20 s.
    /// </summary>
    public static readonly TimeSpan WakeupTime = new TimeSpan(0, 0, 0, 0, 500);
    public static readonly TimeSpan ImpatientTime = new TimeSpan(0, 0, 20);
    public static readonly TimeSpan DrippingTime = new TimeSpan(0, 0, 5);
    public static readonly TimeSpan DrippingInterval = new TimeSpan(0, 0, 0, 0, 350);
    public static readonly TimeSpan NormalMoveTime = new TimeSpan(0, 0, 0, 0, 400);
    public static readonly TimeSpan FastMoveTime = new TimeSpan(0, 0, 0, 0, 320);
    public static readonly TimeSpan SlowMoveTime = new TimeSpan(0, 0, 0, 0, 650);
    public static readonly TimeSpan MusicFadeOutTime = new TimeSpan(0, 0, 2);
    public static readonly TimeSpan ToNextLevelTransitionTime = new TimeSpan(0, 0, 0, 0, 500);
    public static readonly TimeSpan SwipeTransitionTime = new TimeSpan(0, 0, 0, 0, 550);
  }
}
