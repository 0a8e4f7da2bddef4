/*
 * Delegate shapes for remapping progress and for interpolating between two values.
 */
namespace TinyTween
{
	public delegate float ScaleFunc(float progress);
	public delegate T LerpFunc<T>(T start, T end, float progress);
}
