using System.Collections.Generic;
using UnityEngine.Analytics;

public class AnalyticsManager
{
	static AnalyticsManager sharedManager;
	public static AnalyticsManager SharedManager
	{
		get
		{
			if (sharedManager == null)
			{
				sharedManager = new AnalyticsManager ();
			}
			return sharedManager;
		}
	}

	public void didLoseGame(int time, int countSwipes, bool showVideoAd, bool isNewResult) {
		Analytics.CustomEvent ("loseGame", new Dictionary<string, object> {
			{ "time", time },
			{ "countSwipes", countSwipes },
			{ "showVideoAd", showVideoAd },
			{ "isNewResult", isNewResult }
		});
	}

	public void didBuyPurchase(string productId) {
		Analytics.CustomEvent ("buyPurchase", new Dictionary<string, object> {
			{ "productId", productId }
		});
	}
}
