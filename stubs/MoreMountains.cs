// Stand-in for the MoreMountains assets: the sound manager of MoreMountains.Tools (track volumes
// kept; a played sound is printed, the speaker being stood in), the AI brain, and the plain parts of
// the Corgi platformer engine (MoreMountains.CorgiEngine) that the scripts call. No physics: the
// host's engine events stand in for collisions.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

namespace MoreMountains.Tools
{
	public class MMSoundManager : MonoBehaviour
	{
		public enum MMSoundManagerTracks { Sfx, Music, UI, Master, Other }

		static MMSoundManager _instance;
		readonly Dictionary<MMSoundManagerTracks, float> _volumes = new Dictionary<MMSoundManagerTracks, float>();

		/// <summary>The one sound manager, made on first use and kept across scenes.</summary>
		public static MMSoundManager Instance
		{
			get
			{
				if (!_instance)
				{
					var go = new GameObject("MMSoundManager");
					DontDestroyOnLoad(go);
					_instance = go.AddComponent<MMSoundManager>();
				}
				return _instance;
			}
		}

		public void SetVolumeMaster(float volume) => _volumes[MMSoundManagerTracks.Master] = volume;
		public void SetVolumeMusic(float volume) => _volumes[MMSoundManagerTracks.Music] = volume;
		public void SetVolumeSfx(float volume) => _volumes[MMSoundManagerTracks.Sfx] = volume;

		public float GetTrackVolume(MMSoundManagerTracks track, bool mutedVolume)
			=> _volumes.TryGetValue(track, out var volume) ? volume : 1f;

		public AudioSource PlaySound(AudioClip clip, MMSoundManagerTracks track, Vector3 position, bool loop, float volume, int id,
			bool fade, float fadeFrom, float fadeSeconds, object fadeCurve, bool persistent, AudioSource source, AudioMixerGroup group,
			float pitch, float pan, float spatialBlend, bool solo, bool soloAll, bool unsoloAtEnd, bool bypassEffects,
			bool bypassListener, bool bypassReverb, int priority, float reverbMix, float doppler, int spread,
			AudioRolloffMode rolloff, float minDistance, float maxDistance, bool keepSource, float startTime)
		{
			Engine.Print(System.FormattableString.Invariant($"se {clip?.name} {volume:0.###}"));
			return null;
		}
	}

	public class AIBrain : MonoBehaviour
	{
		public virtual void ResetBrain()
		{
		}
	}

	public class MMStateMachine<T>
	{
		public T CurrentState { get; private set; }
		public void ChangeState(T newState) => CurrentState = newState;
	}
}

namespace MoreMountains.CorgiEngine
{
	public class CharacterStates
	{
		public enum MovementStates { Idle, Walking, Jumping, Falling }
	}

	public class Character : MonoBehaviour
	{
		public enum CharacterTypes { Player, AI }

		public CharacterTypes CharacterType = CharacterTypes.Player;
		public bool UseDefaultMecanim = true;
		public bool IsFacingRight { get; set; } = true;
		public Tools.MMStateMachine<CharacterStates.MovementStates> MovementState = new Tools.MMStateMachine<CharacterStates.MovementStates>();

		public void Freeze() { }
	}

	public class CharacterPause : MonoBehaviour
	{
		public void PauseCharacter() { }
	}

	public class AIWalk : MonoBehaviour
	{
		/// <summary>Turns the walker round.</summary>
		public void ChangeDirection()
		{
			var character = GetComponent<Character>();
			character.IsFacingRight = !character.IsFacingRight;
		}
	}

	public class LevelManager : MonoBehaviour
	{
		public Bounds LevelBounds;
		public List<Character> Players = new List<Character>();
	}

	public class GameManager : MonoBehaviour
	{
		public int Points { get; private set; }
		public void AddPoints(int points) => Points += points;
	}

	public enum CorgiEngineEventTypes { TogglePause }

	public struct CorgiEngineEvent
	{
		/// <summary>Nothing listens to the engine's events here: the game's pause menu is not part of the scripts.</summary>
		public static void Trigger(CorgiEngineEventTypes eventType, Character originCharacter)
		{
		}
	}
}
