/*
 * Tween subclasses for Vector2, Vector3, Vector4, Color and Quaternion, each passing the base
 * Tween a static delegate to Unity's matching Lerp.
 */
using UnityEngine;

namespace TinyTween
{
	public class Vector2Tween : Tween<Vector2>
	{
		public Vector2Tween() : base(LerpFunc)
		{}
		
		/// <summary>
		/// Unity's Lerp clamps progress to 0..1, so unlike FloatTween these tweens never overshoot;
		/// the static delegate is shared by every instance.
		/// </summary>
		private static readonly LerpFunc<Vector2> LerpFunc = new LerpFunc<Vector2>(Vector2.Lerp);
	}
	
	public class Vector3Tween : Tween<Vector3>
	{
		public Vector3Tween() : base(LerpFunc)
		{}
		
		private static readonly LerpFunc<Vector3> LerpFunc = new LerpFunc<Vector3>(Vector3.Lerp);
	}

	public class Vector4Tween : Tween<Vector4>
	{
		public Vector4Tween() : base(LerpFunc)
		{}
		
		private static readonly LerpFunc<Vector4> LerpFunc = new LerpFunc<Vector4>(Vector4.Lerp);
	}

	public class ColorTween : Tween<Color>
	{
		public ColorTween() : base(LerpFunc)
		{}
		
		private static readonly LerpFunc<Color> LerpFunc = new LerpFunc<Color>(Color.Lerp);
	}

	public class QuaternionTween : Tween<Quaternion>
	{
		public QuaternionTween() : base(LerpFunc)
		{}
		
		private static readonly LerpFunc<Quaternion> LerpFunc = new LerpFunc<Quaternion>(Quaternion.Lerp);
	}
}
