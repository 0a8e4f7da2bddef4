/*
 * Three tween states; Running is zero, so it is the default.
 */
namespace TinyTween
{
	public enum TweenState
	{
		Running,
		Paused,
		Stopped,
	}
}
