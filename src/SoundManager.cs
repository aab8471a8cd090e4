using UnityEngine;
using System.Collections;

public enum soundFX {
	fx_positive_sound,
	fx_negative_sound,
	fx_woosh
}

/// <summary>
/// Plays the music and the sound effects through its two audio sources.
/// </summary>
public class SoundManager : PrefabSingleton<SoundManager> {

	private const float fadeStep = 0.05f;

	public AudioSource music;
	public AudioSource effects;

	protected override void Awake() {
		base.Awake();
		music = gameObject.AddComponent<AudioSource>();
		effects = gameObject.AddComponent<AudioSource>();
	}

	/// <summary>
	/// Moves the music volume to the value, a step each frame.
	/// </summary>
	public void FadeMusicVolTo(float volume) {
		StopAllCoroutines();
		StartCoroutine(fadeMusic(volume));
	}

	private IEnumerator fadeMusic(float volume) {
		while (Mathf.Abs(music.volume - volume) > fadeStep) {
			music.volume += music.volume < volume ? fadeStep : -fadeStep;
			yield return null;
		}
		music.volume = volume;
	}

	public static void playFX(soundFX fx) {
		AudioClip clip = new AudioClip();
		clip.name = fx.ToString();
		Instance.effects.PlayOneShot(clip);
	}
}
