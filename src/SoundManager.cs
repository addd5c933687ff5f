/*
 * Plays music and sound effects through AudioSources set on a prefab. The prefab is instantiated
 * once from Resources "Prefabs/SoundManager" on first access and kept across scene loads.
 * Background music starts in Awake, and each effect method plays one index of SoundAudioSources.
 */
using UnityEngine;
using UnityEngine.UI;


public class SoundManager : MonoBehaviour
{
	public AudioSource[] SoundAudioSources;
	public AudioSource[] MusicAudioSources;

	static SoundManager sharedManager;

	public static SoundManager SharedManager
	{
		get 
		{
			if (sharedManager == null)
			{
				GameObject soundManagerObject = Instantiate(Resources.Load("Prefabs/SoundManager", typeof(GameObject))) as GameObject;
				soundManagerObject.name = "SoundManager";
				sharedManager = soundManagerObject.GetComponent<SoundManager> ();
				DontDestroyOnLoad(soundManagerObject);
			}
			return sharedManager;
		}
	}

	bool muted;

	public bool Muted
	{
		get
		{
			return muted;
		}
		set
		{
			// Only the first music source is muted directly. While the flag is set, PlaySound
			// skips effects and PlayMusic starts nothing.
			muted = value;
			MusicAudioSources [0].mute = muted;
		}
	}

	void Start()
	{
		
	}

	void Awake()
	{
		this.playBackground ();
	}

	void Update() {
	
	}


	public void playBackground()
	{
		PlayMusic (0);
	}

	public void playClick() {
	}


	public void playEnemyMove() {
		PlaySound (2);
	}

	public void playOrangeEat() {
		PlaySound (1);
	}

	public void playDie() {
		PlaySound (0);
	}


	//---- Methods ----//

	void PlaySound(int index)
	{
		// An effect that is already playing isn't restarted, so quick repeats don't overlap.
		if (muted || SoundAudioSources[index].isPlaying)
			return;
		SoundAudioSources [index].Play ();
	}

	void StopSound(int index) {
		SoundAudioSources [index].Stop ();
	}

	void PlayMusic(int index)
	{
		if (muted)
			return;

		MusicAudioSources[index].loop = true;
		MusicAudioSources[index].Play();
	}
}
