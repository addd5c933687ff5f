/*
 * Loads every supported language's strings from Resources when the shared instance is first used,
 * picks the active language, and answers lookups against it. The choice comes from the saved
 * "lang" preference, else the device language, else English. Each change through changeLangTo is
 * saved to PlayerPrefs and then broadcast through changeLanguage.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class LocalizationManager
{
	static LocalizationManager sharedManager;
	public static LocalizationManager SharedManager
	{
		get
		{
			if (sharedManager == null)
			{
				sharedManager = new LocalizationManager();
			}
			return sharedManager;
		}
	}

	public ChangeLanguageDelegate changeLanguage;
	public string selectedLanguage = "en";

	Dictionary<string, Dictionary<string,string>> dictionary = new Dictionary<string, Dictionary<string, string>> ();

	/// <summary>
	/// These two arrays are parallel: the same index gives a language code and its SystemLanguage.
	/// </summary>
	private string[] availableLanguages = { "ru", "en" }; 
	private SystemLanguage[] availableSystemLanguages = { SystemLanguage.Russian, SystemLanguage.English };

	public LocalizationManager() {
		foreach (var l in availableLanguages) {
			loadLanguage(l);
		}

		if (PlayerPrefs.HasKey ("lang")) {
			selectedLanguage = PlayerPrefs.GetString ("lang");
		} else if (availableSystemLanguages.Contains(Application.systemLanguage)) {
			// E.g. a Russian device matches index 0 of availableSystemLanguages, which selects
			// "ru".
			selectedLanguage = this.availableLanguages [System.Array.IndexOf (availableSystemLanguages, Application.systemLanguage)];
		} else {
			selectedLanguage = "en";
		}
		changeLangTo (selectedLanguage);
	}

	public void changeLangTo(string lang) {
		selectedLanguage = lang;
		PlayerPrefs.SetString ("lang", lang);
		PlayerPrefs.Save ();
		if (changeLanguage != null) {
			this.changeLanguage();
		}
	}

	/// <summary>
	/// Returns the language after the current one without switching to it, wrapping from the last
	/// back to the first: with "ru","en", "en" gives "ru". A selected code that isn't in the list
	/// gives -1 + 1 = 0, the first language.
	/// </summary>
	public string nextLang() {
		int currentLangIndex = System.Array.IndexOf (availableLanguages, selectedLanguage);
		int index = currentLangIndex + 1;
		if (currentLangIndex == availableLanguages.Length - 1) {
			index = 0;
		}
		return this.availableLanguages [index];
	}

	/// <summary>
	/// A missing key comes back unchanged, so untranslated text shows its key.
	/// </summary>
	public string getLocalizeStringByKey(string key) {
		if (this.dictionary [selectedLanguage].ContainsKey (key)) {
			return this.dictionary [selectedLanguage] [key];
		} else {
			return key;
		}
	}

	void loadLanguage(string lang) {
		
		if (dictionary.ContainsKey(lang)) {
			dictionary[lang].Clear();
		} else {
			dictionary.Add(lang, new Dictionary<string, string>());
		}

		var textAsset = Resources.Load<TextAsset>("Localization/strings/" + lang); 

		if (textAsset == null) {
			// A missing file for any listed language throws out of the constructor.
			throw new System.Exception("Localization file with name " + lang + ".txt not found");
		}

		string text = textAsset.text;

		this.parseTextInsideLangDict (text, lang);
	}

	void parseTextInsideLangDict(string text, string lang) {
		// A line that contains "=" and doesn't start with "//" is an entry. E.g. "greeting" =
		// "Hi\nthere"; gives key greeting and a value with a newline between Hi and there. The
		// value is cut between the first "=" and the last ";". A repeated key throws.
		string[] lines = text.Split (new string[]{ "\r\n", "\n" }, System.StringSplitOptions.None);
		for (int i = 0; i < lines.Length; i++) {
			if ((lines [i].IndexOf ("=")) >= 0 && !lines [i].StartsWith("//")) {
				int indexEq = lines [i].IndexOf ("=");
				string key = this.contentInsideQuotes (lines [i].Substring (0, indexEq));
				string value = this.contentInsideQuotes (lines [i].Substring (indexEq + 1, lines [i].LastIndexOf (";") - indexEq - 1));
				if (dictionary[lang].ContainsKey(key)) {
					throw new System.Exception("Key " + key + " already exist in dictionary");
				} else {
					dictionary [lang].Add (key, value);
				}
			}
		}
	}

	string contentInsideQuotes (string str) {
		// Takes the text between the first and last double quote, then turns each backslash-n pair
		// into a real newline.
		string content = str.Substring(str.IndexOf("\"") + 1, str.LastIndexOf("\"") - (str.IndexOf("\"") + 1));
		content = content.Replace ("\\n", "\n");
		return content;
	}

}
