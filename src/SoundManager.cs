/*
 * Plays looping music through one shared IntroloopPlayer and sound effects through MMSoundManager,
 * using volumes from SaveDataHolder. Initialize must run before PlayMusic or IsMusicPlaying. The
 * first call creates the shared player on a new object kept across scene loads and routes its
 * AudioSource to the mixer group; later calls on any instance reuse that player. Unload clears the
 * static field at startup, so a fresh run builds a new player.
 */
using E7.Introloop;
using MoreMountains.Tools;
using Sirenix.OdinInspector;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using static MoreMountains.Tools.MMSoundManager;

public class SoundManager : SerializedMonoBehaviour
{
    [SerializeField]
    private List<IntroloopAudio> _musicClips;
    [SerializeField]
    private IntroloopPlayer _musicPlayer;
    [SerializeField]
    private AudioMixerGroup _audioMixer;
    // メインLoader と Stageなどで別のSoundManager が必要
    static IntroloopPlayer _singleIntroloopPlayer;
    private int _musicVolumePercent;
    private int _seVolumePercent;

    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
    static void Unload()
    {
        _singleIntroloopPlayer = null;
    }

    public void Initialize()
    {
        if (_singleIntroloopPlayer == null)
        {
            _singleIntroloopPlayer = new GameObject("MusicPlayer").AddComponent<IntroloopPlayer>();
            AudioSource audioSource = _singleIntroloopPlayer.gameObject.AddComponent<AudioSource>();
            audioSource.outputAudioMixerGroup = _audioMixer;
            _singleIntroloopPlayer.ApplyAudioSource(audioSource);
            // なぜかPrefab化できない。
            DontDestroyOnLoad(_singleIntroloopPlayer.gameObject);
        }
        // Restores the master volume to 1; SceneFader.FadeOut ends with it at 0.
        MMSoundManager.Instance.SetVolumeMaster(1f);
        // A saved music level of 3 gives 100 * 3 / 10 * 0.2 = 6 percent, which the setter passes
        // on as 0.06; the same level gives 3 percent for sound effects.
        MusicVolumePercent = (int)(100f * SaveDataHolder.MusicVolume / 10f * Constant.AdjustMusicVolumeRatio);
        SeVolumePercent = (int)(100f * SaveDataHolder.SoundEffectsVolume / 10f * Constant.AdjustSeVolumeRatio);
    }

    public int MusicVolumePercent
    {
        get
        {
            return _musicVolumePercent;
        }
        set
        {
           _musicVolumePercent = value;
            // Converts percent to the 0 to 1 fraction MMSoundManager takes.
            MMSoundManager.Instance.SetVolumeMusic(_musicVolumePercent / 100f);

        }
    }

    public int SeVolumePercent
    {
        get
        {
            return _seVolumePercent;
        }
        set
        {
            _seVolumePercent = value;
            MMSoundManager.Instance.SetVolumeSfx(_seVolumePercent / 100f);
        }
    }

    // メソッドの戻り値をvoid型に設定しています
    //戻り値とは、戻すデータのことです。 void型にすると 何も戻しません。

    public void PlayMusic(int index=0, float fadeInSeconds=0)
    {
        // Stores the clip as DefaultIntroloopAudio, which FadeOutMusic and IsMusicPlaying check,
        // before playing it; an index outside _musicClips throws.
        IntroloopAudio introloopAudio = _singleIntroloopPlayer.DefaultIntroloopAudio = _musicClips[index];
        _singleIntroloopPlayer.Play(introloopAudio, fadeInSeconds, 0f);
    }

    public void FadeOutMusic(float seconds)
    {
        // Does nothing when no shared player exists yet or it has no default audio set.
        if (_singleIntroloopPlayer != null && _singleIntroloopPlayer.DefaultIntroloopAudio != null)
        {
            _singleIntroloopPlayer.Stop(seconds);
        }
    }

    public void StopMusic()
    {
        FadeOutMusic(0);
    }

    public bool IsMusicPlaying
    {
        get
        {
            // Needs the shared player created by Initialize.
            return _singleIntroloopPlayer.DefaultIntroloopAudio != null;
        }
    }

    public void PlaySE(AudioClip clip, float volumeRatio=1)
    {
        // The volume is volumeRatio times SeVolumePercent divided by 10, so SeVolumePercent 3 with
        // ratio 1 gives 0.3.
        float volume = volumeRatio * SeVolumePercent / 10;
        MMSoundManager.Instance.PlaySound(clip, MMSoundManagerTracks.Sfx, Vector3.zero, false, volume, 0, false, 0f, 1f, null, false, null, null, 1f, 0f, 0f, false, false, false, false, false, false, 128, 1f, 1f, 0, AudioRolloffMode.Logarithmic, 1f, 500f, false, 0f);
    }
}
