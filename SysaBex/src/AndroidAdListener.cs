/*
 * Raises Closed both when an ad is dismissed and when it fails to load, so a listener resumes in
 * either case.
 */
using System;
using Android.Gms.Ads;

namespace SysaBex
{
    public class AndroidAdListener : AdListener
    {
        public event EventHandler Closed;

        public override void OnAdClosed()
        {
            base.OnAdClosed();
            Closed?.Invoke(this, EventArgs.Empty);
        }

        public override void OnAdFailedToLoad(int p0)
        {
            base.OnAdFailedToLoad(p0);
            Closed?.Invoke(this, EventArgs.Empty);
        }
    }
}
