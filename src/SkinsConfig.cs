/*
 * Holds the skins and rewards lists parsed with JsonUtility from the Resources text asset
 * "Config/skins". The shared copy is loaded on first access and reused after that.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.Serialization;

[Serializable]
public class SkinsConfig {
	public List<Skin> skins;
	public List<SkinReward> rewards;

	private static SkinsConfig sharedConfig;
	public static SkinsConfig SharedConfig { 
		get {
			if (sharedConfig == null) {	
				string path = "Config/skins";
				var configFile = Resources.Load<TextAsset>(path);
				sharedConfig = JsonUtility.FromJson<SkinsConfig>(configFile.text);
			}
			return sharedConfig;
		}
	}
}
