/*
 * Float tween using start + (end - start) * progress; progress 0.5 from 2 to 6 gives 4.
 */
using UnityEngine;

namespace TinyTween
{
	public class FloatTween : Tween<float>
	{
		public FloatTween() : base(LerpFunc)
		{}
		
		private static readonly LerpFunc<float> LerpFunc = new LerpFunc<float>(LerpFloat);

		static float LerpFloat(float start, float end, float progress)
		{
			return start + (end - start) * progress;
		}
	}
}
