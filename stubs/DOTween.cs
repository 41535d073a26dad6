// Stand-in for the DG.Tweening (DOTween) asset: a local-rotation tween that the engine stand-in's
// frame loop really turns, with a linear ease and restarting loops.
using UnityEngine;

namespace DG.Tweening
{
	public enum RotateMode { Fast, FastBeyond360 }

	public enum Ease { Linear }

	public enum LoopType { Restart }

	public class Tweener
	{
		readonly Transform _target;
		readonly Vector3 _from, _to;
		readonly float _duration;
		float _elapsed;
		int _loops = 1, _done;

		internal Tweener(Transform target, Vector3 to, float duration)
		{
			_target = target;
			_from = target.localEulerAngles;
			_to = to;
			_duration = duration;
			Engine.Tickers.Add(Tick);
		}

		public Tweener SetEase(Ease ease) => this;

		/// <summary>-1 loops forever.</summary>
		public Tweener SetLoops(int loops, LoopType loopType)
		{
			_loops = loops;
			return this;
		}

		bool Tick()
		{
			if (!_target)
			{
				return false;
			}
			_elapsed += Time.deltaTime;
			if (_elapsed >= _duration)
			{
				_done++;
				if (_loops >= 0 && _done >= _loops)
				{
					_target.localEulerAngles = _to;
					return false;
				}
				_elapsed -= _duration;
			}
			_target.localEulerAngles = _from + (_to - _from) * (_elapsed / _duration);
			return true;
		}
	}

	public static class ShortcutExtensions
	{
		/// <summary>Turns the transform's local angles to the end value over the duration; FastBeyond360 goes the whole way round.</summary>
		public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
			=> new Tweener(target, endValue, duration);
	}
}
