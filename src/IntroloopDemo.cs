/*
 * Demonstrates Introloop playback. Start loads saved settings, initializes sound and immediately
 * starts the configured music through the play-before-end handler. UI handlers play, stop or
 * change the music volume.
 */
using E7.Introloop;
using UnityEngine;

public class IntroloopDemo : MonoBehaviour
{
	[SerializeField]
	IntroloopAudio _music;

	[SerializeField]
	IntroloopPlayer _player;

	[SerializeField]
	SoundManager _soundManager;

	[SerializeField]
	float _playBeforeTheEndSeconds;

	void Start()
	{
		SaveDataHolder.Load();
		_soundManager.Initialize();

		_player.DefaultIntroloopAudio = _music;
		PlayBeforeEndButtonClicked();
	}

	void Update()
	{

	}

	public void PlayButtonClicked()
	{
		_player.Play();
	}

	public void StopButtonClicked()
	{
		_player.Stop();
	}

	public void PlayBeforeEndButtonClicked()
	{
		_player.Play(0f, _playBeforeTheEndSeconds);
	}

	public void VolumeValueChanged(float value)
	{
		// Scales the value by 100 and truncates it, so 0.425 becomes 42 percent.
		_soundManager.MusicVolumePercent = (int)(100 * value);
	}
}
