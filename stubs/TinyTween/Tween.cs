// Stand-in for the TinyTween library (not the library itself): a tween of any type through its
// LerpFunc, and the one easing that the scripts call.
namespace TinyTween
{
	public class Tween<T>
	{
		readonly LerpFunc<T> lerpFunc;
		T start, end;
		float duration, currentTime;
		ScaleFunc scaleFunc;

		public TweenState State { get; private set; }
		public T CurrentValue { get; private set; }

		public Tween(LerpFunc<T> lerpFunc)
		{
			this.lerpFunc = lerpFunc;
			State = TweenState.Stopped;
		}

		public void Start(T start, T end, float duration, ScaleFunc scaleFunc)
		{
			this.start = start;
			this.end = end;
			this.duration = duration;
			this.scaleFunc = scaleFunc;
			currentTime = 0;
			State = TweenState.Running;
			UpdateValue();
		}

		/// <summary>Moves the tween on; it stops by itself at its end value.</summary>
		public void Update(float elapsedTime)
		{
			if (State != TweenState.Running) return;
			currentTime += elapsedTime;
			if (currentTime >= duration)
			{
				currentTime = duration;
				State = TweenState.Stopped;
			}
			UpdateValue();
		}

		public void Stop(StopBehavior stopBehavior)
		{
			State = TweenState.Stopped;
			if (stopBehavior != StopBehavior.ForceComplete) return;
			currentTime = duration;
			UpdateValue();
		}

		public void Pause()
		{
			if (State == TweenState.Running) State = TweenState.Paused;
		}

		public void Resume()
		{
			if (State == TweenState.Paused) State = TweenState.Running;
		}

		void UpdateValue()
		{
			CurrentValue = lerpFunc(start, end, scaleFunc(duration > 0 ? currentTime / duration : 1));
		}
	}

	public static class ScaleFuncs
	{
		public static readonly ScaleFunc CubicEaseOut = progress =>
		{
			var shifted = progress - 1;
			return shifted * shifted * shifted + 1;
		};
	}
}
