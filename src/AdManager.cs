/*
 * Wraps the Appodeal ad SDK behind one lazily created shared instance whose constructor configures
 * and initializes the SDK and registers itself for rewarded-video and interstitial callbacks.
 * Interstitials and banners are skipped when User.noAds is set. A rewarded video's result reaches
 * the caller through a stored action that the load-failure or close callback invokes. Interstitial
 * callbacks mute sound while the ad shows and restore the earlier mute state afterwards.
 */
using System;
using UnityEngine;
using System.Diagnostics;
using AppodealAds.Unity.Api;
using AppodealAds.Unity.Common;

public class AdManager : IRewardedVideoAdListener, IBannerAdListener, IInterstitialAdListener {
  static AdManager sharedManager;
  /// <summary>
  /// Pending caller for the current rewarded video; set by showAdForPurchase and invoked by the SDK
  /// callbacks below.
  /// </summary>
  System.Action<bool> lastCompleteAction;
  bool lastMuted;
  public AdManager() {
    string appId = "YOUR_APPODEAL_APP_KEY";
    Appodeal.disableWriteExternalStoragePermissionCheck();
    Appodeal.disableLocationPermissionCheck();
    Appodeal.setTabletBanners(false);
		Appodeal.setSmartBanners(false);
		Appodeal.disableNetwork("amazon_ads");
    Appodeal.initialize(appId, Appodeal.REWARDED_VIDEO | Appodeal.INTERSTITIAL | 64);
    Appodeal.setRewardedVideoCallbacks(this);
    Appodeal.setInterstitialCallbacks(this);
  }

  /// <summary>
  /// The first access runs the constructor, so the SDK is initialized on first use rather than at
  /// startup.
  /// </summary>
  public static AdManager SharedManager { 
    get { 
      if (sharedManager == null) {
        sharedManager = new AdManager();
      }
      return sharedManager; 
    }
  }

  public void setup() {
  }

  public void showInterstitial() {
    if (!User.noAds) {
        Appodeal.show (Appodeal.INTERSTITIAL);
		}
  }

  public void showBanner() {
		if (!User.noAds) {
			Appodeal.show (Appodeal.BANNER_BOTTOM);
		}
  }

  public void hideBanner() {
		Appodeal.hide (Appodeal.BANNER_BOTTOM);
  }


  /// <summary>
  /// Replaces any earlier pending action, so a previous caller is not notified. Unlike the other
  /// show methods, this ignores User.noAds.
  /// </summary>
  public void showAdForPurchase(System.Action<bool> completeAction) {
    lastCompleteAction = completeAction;
    Appodeal.show(Appodeal.REWARDED_VIDEO);
  }

  #region IRewardedVideoAdListener implementation

  public void onRewardedVideoLoaded (bool res) {
    UnityEngine.Debug.Log ("Video loaded " + res);
  }

  public void onRewardedVideoFailedToLoad () {
    UnityEngine.Debug.Log ("Failed video");
    if (lastCompleteAction != null) {
      lastCompleteAction (false);
    }
  }

  public void onRewardedVideoShown () {
  }

  public void onRewardedVideoClosed (bool finished) {
    if (lastCompleteAction != null) {
      // Passes the SDK's finished flag straight to the caller; clearing afterwards keeps a later
      // close from reusing this action.
      lastCompleteAction (finished);
    }
    lastCompleteAction = null;
  }

  public void onRewardedVideoExpired () {
  }

  public void onRewardedVideoFinished (double amount, string name) {
  }

  #endregion

  #region IBannerAdListener implementation

  public void onBannerLoaded (bool isPrecache) {
  }

  public void onBannerFailedToLoad () {
  }

  public void onBannerShown () {
  }

  public void onBannerClicked () {
  }

  public void onBannerExpired () {
  }

  #endregion

  #region IInterstitialAdListener implementation

  public void onInterstitialExpired () {
  }

  public void onInterstitialLoaded (bool isPrecache) {
  }

  public void onInterstitialFailedToLoad () {
  }

  public void onInterstitialShown () {
    // Saving the state first lets onInterstitialClosed restore the player's own setting; for
    // example, if sound was already muted, it stays muted.
    lastMuted = SoundManager.SharedManager.Muted;
    SoundManager.SharedManager.Muted = true;
  }

  public void onInterstitialClosed () {
    SoundManager.SharedManager.Muted = lastMuted;
  }

  public void onInterstitialClicked () {
  }

  #endregion
}
