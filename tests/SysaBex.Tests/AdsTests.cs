/*
 * Checks that asking an AndroidAdController to disable ads raises AdsPurchasingFinished before
 * TryDisableAds returns, and that the ads status stays Active.
 */
using GalraLin;
using Xunit;

namespace SysaBex.Tests
{
    public class AdsTests
    {
        [Fact]
        public void RemoveAdsPurchaseAnsweredUnpaidLeavesAdsOn()
        {
            using AndroidAdController adController = new AndroidAdController(new Activity1());
            bool purchasingFinished = false;
            adController.AdsPurchasingFinished += (sender, e) => purchasingFinished = true;

            adController.TryDisableAds();

            Assert.True(purchasingFinished);
            Assert.Equal(AdsStatus.Active, adController.AdsStatus);
        }
    }
}
