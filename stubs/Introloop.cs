// Stand-in for the E7.Introloop music player asset: the clips are named placeholders, and what
// would be heard is printed (`music <clip> ...`, `music stop`).
using System.Globalization;
using UnityEngine;

namespace E7.Introloop
{
	/// <summary>A named placeholder for a looping piece of music.</summary>
	public class IntroloopAudio : Object
	{
		public IntroloopAudio(string name) { this.name = name; }
	}

	public class IntroloopPlayer : MonoBehaviour
	{
		AudioSource _source;

		public IntroloopAudio DefaultIntroloopAudio { get; set; }

		public void ApplyAudioSource(AudioSource source) => _source = source;

		public void Play() => Play(DefaultIntroloopAudio, 0f, 0f);

		public void Play(float fadeInSeconds, float startTime) => Play(DefaultIntroloopAudio, fadeInSeconds, startTime);

		public void Play(IntroloopAudio audio, float fadeInSeconds, float startTime)
			=> Engine.Print(string.Format(CultureInfo.InvariantCulture, "music {0} fade {1} from {2}", audio?.name, fadeInSeconds, startTime));

		public void Stop() => Stop(0f);

		public void Stop(float fadeOutSeconds) => Engine.Print("music stop");
	}
}
