// Stand-in for the ad network (AppodealAds.Unity). No ad is fetched: a rewarded video is "played"
// at once and reports shown, finished and closed(true); an interstitial reports shown, and closed
// after the next frame; the bottom banner only keeps whether it is on view.
using System;
using AppodealAds.Unity.Common;
using UnityEngine;

namespace AppodealAds.Unity.Common
{
    public interface IRewardedVideoAdListener
    {
        void onRewardedVideoLoaded(bool precache);
        void onRewardedVideoFailedToLoad();
        void onRewardedVideoShown();
        void onRewardedVideoFinished(double amount, string name);
        void onRewardedVideoClosed(bool finished);
        void onRewardedVideoExpired();
    }

    public interface IInterstitialAdListener
    {
        void onInterstitialLoaded(bool isPrecache);
        void onInterstitialFailedToLoad();
        void onInterstitialShown();
        void onInterstitialClosed();
        void onInterstitialClicked();
        void onInterstitialExpired();
    }

    public interface IBannerAdListener
    {
        void onBannerLoaded(bool isPrecache);
        void onBannerFailedToLoad();
        void onBannerShown();
        void onBannerClicked();
        void onBannerExpired();
    }
}

namespace AppodealAds.Unity.Api
{
    public static class Appodeal
    {
        public const int INTERSTITIAL = 1;
        public const int BANNER_BOTTOM = 8;
        public const int REWARDED_VIDEO = 128;

        static IRewardedVideoAdListener rewardedVideoListener;
        static IInterstitialAdListener interstitialListener;

        public static bool bannerOnView { get; private set; }
        public static bool interstitialOnView { get; private set; }

        public static void initialize(string appKey, int adTypes) { }
        public static void disableWriteExternalStoragePermissionCheck() { }
        public static void disableLocationPermissionCheck() { }
        public static void setTabletBanners(bool value) { }
        public static void setSmartBanners(bool value) { }
        public static void disableNetwork(string network) { }
        public static void setRewardedVideoCallbacks(IRewardedVideoAdListener listener) { rewardedVideoListener = listener; }
        public static void setInterstitialCallbacks(IInterstitialAdListener listener) { interstitialListener = listener; }

        public static bool show(int adTypes)
        {
            if (adTypes == BANNER_BOTTOM) bannerOnView = true;
            if (adTypes == REWARDED_VIDEO && rewardedVideoListener != null)
            {
                Console.WriteLine("ad: rewarded video");
                rewardedVideoListener.onRewardedVideoShown();
                rewardedVideoListener.onRewardedVideoFinished(1, "continue");
                rewardedVideoListener.onRewardedVideoClosed(true);
            }
            if (adTypes == INTERSTITIAL && interstitialListener != null)
            {
                Console.WriteLine("ad: interstitial");
                interstitialOnView = true;
                interstitialListener.onInterstitialShown();
                Engine.afterFrame += closeInterstitial;
            }
            return true;
        }

        static void closeInterstitial()
        {
            Engine.afterFrame -= closeInterstitial;
            interstitialOnView = false;
            interstitialListener.onInterstitialClosed();
        }

        public static void hide(int adTypes)
        {
            if (adTypes == BANNER_BOTTOM) bannerOnView = false;
        }

        internal static void reset()
        {
            bannerOnView = interstitialOnView = false;
            rewardedVideoListener = null;
            interstitialListener = null;
        }
    }
}
