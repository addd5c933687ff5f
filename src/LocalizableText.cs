/*
 * Fills the attached UI Text with the localized string for its key. It refreshes on Start, on each
 * enable, and whenever LocalizationManager raises changeLanguage while the component is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocalizableText : MonoBehaviour {
	public string key;
	public bool isUppercased;
	public string prefix = string.Empty;
	
	// Use this for initialization
	void Start () {
		updateText ();
	}

	public void updateText() {
		string textKey = GetComponent<Text> ().text;
		if (!string.IsNullOrEmpty (key)) {
			textKey = key;
		}
		// When key is empty, the Text's initial contents become the key and are stored here, so
		// later updates still find it after the text has been replaced by the translation.
		key = textKey;
		string text = LocalizationManager.SharedManager.getLocalizeStringByKey (textKey);
		if (isUppercased) {
			text = text.ToUpper ();
		}
		GetComponent<Text> ().text = prefix + text;
	}

	void OnEnable () {
		LocalizationManager.SharedManager.changeLanguage += this.updateText;
		updateText ();
	}

	void OnDisable () {
		LocalizationManager.SharedManager.changeLanguage -= this.updateText;
	}
}
