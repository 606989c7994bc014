// Stand-ins for Unity Ads (UnityEngine.Advertisements) and Google Mobile Ads (GoogleMobileAds.Api): no ad
// service is reached. An ad is always ready and, when shown, is reported finished; a banner says what it
// loads and shows, and where.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        public static bool IsReady() => true;

        public static void Show(string placementId, ShowOptions showOptions)
        {
            Debug.Log("ad shown: " + placementId);
            showOptions.resultCallback(ShowResult.Finished);
        }
    }
}

namespace GoogleMobileAds.Api
{
    public class AdSize
    {
        public static readonly AdSize SmartBanner = new AdSize();
        public override string ToString() => "smart-size";
    }

    public enum AdPosition { Bottom }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() => new AdRequest();
        }
    }

    public class BannerView
    {
        readonly string banner;
        public BannerView(string adUnitId, AdSize adSize, AdPosition position) { banner = $"{adSize} banner {adUnitId} at the {position}"; }
        public void LoadAd(AdRequest request) => Console.WriteLine("loaded " + banner);
        public void Show() => Console.WriteLine("shown " + banner);
    }
}
