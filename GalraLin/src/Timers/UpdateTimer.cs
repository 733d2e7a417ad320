/*
 * Countdown timer advanced by calls to Update with the elapsed time. Start loads TimeRemaining
 * from Interval when none is left, Update counts it down and raises Elapsed once it reaches zero,
 * then either stops or reloads, depending on AutoReset.
 */
namespace GalraLin.Timers
{
  using System;

  public class UpdateTimer
  {
    public event EventHandler Elapsed;

    public UpdateTimer(TimeSpan interval, bool autoStart = false, bool autoReset = false)
    {
      this.Interval = interval;
      this.AutoReset = autoReset;
      if (autoStart)
      {
        Start();
      }
    }

    public bool IsEnabled
    {
      get
      {
        return _isEnabled;
      }
      set
      {
        // Enabling with a zero or negative Interval is undone at once by ValidateTime; its nested
        // set to false finds the value unchanged and stops there.
        if (_isEnabled != value)
        {
          _isEnabled = value;
          ValidateTime();
        }
      }
    }

    public TimeSpan Interval
    {
      get
      {
        return _interval;
      }
      set
      {
        // Shrinking the Interval clips TimeRemaining to it, e.g. 300 ms left and a new 200 ms
        // Interval leaves 200 ms.
        if (_interval == value)
        {
          return;
        }

        _interval = value;
        ConstrainTimeRemaining();
      }
    }

    public bool HasTimeRemaining { get { return this.TimeRemaining > TimeSpan.Zero; } }
    public TimeSpan TimeRemaining { get; private set; }
    public bool AutoReset { get; set; }

    public void Start()
    {
      // Leftover time is kept, so Stop followed by Start resumes rather than restarts.
      if (this.TimeRemaining <= TimeSpan.Zero)
      {
        this.TimeRemaining = this.Interval;
      }

      this.IsEnabled = true;
    }

    public void Stop()
    {
      this.IsEnabled = false;
    }

    public void Reset()
    {
      this.TimeRemaining = this.Interval;
    }

    /// <summary>
    /// A positive value runs from that point, because Start leaves non-zero time alone; zero or
    /// less stops the timer.
    /// </summary>
    public void Restore(TimeSpan timeRemaining)
    {
      this.TimeRemaining = timeRemaining;
      if (this.TimeRemaining > TimeSpan.Zero)
      {
        this.Start();
      }
      else
      {
        this.Stop();
      }
    }

    public void Update(TimeSpan elapsedTime)
    {
      if (this.IsEnabled)
      {
        this.TimeRemaining -= elapsedTime;
        // Overshoot is dropped: 100 ms left and a 150 ms update clamps to 0, then AutoReset
        // reloads the full Interval. Elapsed fires at most once per Update, after the state
        // change, so handlers see the new state and may restart.
        if (this.TimeRemaining <= TimeSpan.Zero)
        {
          this.TimeRemaining = TimeSpan.Zero;
          if (!this.AutoReset)
          {
            this.Stop();
          }
          else
          {
            this.Reset();
          }

          Elapsed?.Invoke(this, EventArgs.Empty);
        }
      }
    }

    private void ValidateTime()
    {
      if (this.Interval <= TimeSpan.Zero)
      {
        this.IsEnabled = false;
      }
    }

    private void ConstrainTimeRemaining()
    {
      if (this.TimeRemaining > this.Interval)
      {
        this.TimeRemaining = this.Interval;
      }
    }

    private bool _isEnabled;
    private TimeSpan _interval;
  }
}
