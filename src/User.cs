/*
 * Static properties keep player data in PlayerPrefs under fixed keys, and each read falls back to
 * a default when its key is unset. Booleans are stored as 1 or 0, and any positive stored value
 * reads as true.
 */
using UnityEngine;

public class User {
	public static float countMoney {
		get {
			return PlayerPrefs.GetFloat ("CountMoneyKey", 0f);
		}
		set {
			PlayerPrefs.SetFloat ("CountMoneyKey", value);
		}
	}

	public static bool enableSound {
		get {
			return PlayerPrefs.GetInt ("SoundsKey", 1) > 0;
		}
		set {
			PlayerPrefs.SetInt ("SoundsKey", (value ? 1 : 0));
		}
	}

	public static bool noAds {
		get {
			return PlayerPrefs.GetInt ("NoAdsKey", 0) > 0;
		}
		set {
			PlayerPrefs.SetInt ("NoAdsKey", (value ? 1 : 0));
		}
	}

	public static int bestResult {
		get {
			return PlayerPrefs.GetInt ("BestRecordsKey", 0);
		}

		set {
			PlayerPrefs.SetInt ("BestRecordsKey", value);
		}
	}

	public static string skinsIdsBought {
		get {
			// The default "1" means the skin with id 1 counts as bought before any purchase is
			// saved.
			return PlayerPrefs.GetString ("SkinsKey", "1");
		}
		set {
			PlayerPrefs.SetString ("SkinsKey", value);
		}
	}

	public static string currentSkinImagePath {
		get {
			// The default image and prefab paths both point at the Ball_1 skin, matching the
			// default owned id.
			return PlayerPrefs.GetString ("SkinImageKey", "Images/Balls/Icons/Ball_1");
		}
		set {
			PlayerPrefs.SetString ("SkinImageKey", value);
		}
	}

	public static string currentSkinPrefabPath {
		get {
			return PlayerPrefs.GetString ("SkinPrefabKey", "Prefabs/Skins/Ball_1");
		}
		set {
			PlayerPrefs.SetString ("SkinPrefabKey", value);
		}
	}

	public static bool didShowTutorial {
		get {
			return PlayerPrefs.GetInt ("DidShowTutorialKey", 0) > 0;
		}
		set {
			PlayerPrefs.SetInt ("DidShowTutorialKey", (value ? 1 : 0));
		}
	}

}
