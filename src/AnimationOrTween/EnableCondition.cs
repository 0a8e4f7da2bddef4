/*
 * Three enable options; DoNothing is zero, so it is the default.
 */
namespace AnimationOrTween
{
	public enum EnableCondition
	{
		DoNothing = 0,
		EnableThenPlay,
		IgnoreDisabledState
	}
}
