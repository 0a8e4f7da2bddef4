/*
 * Three play directions with values -1, 0 and 1; Toggle is zero.
 */
namespace AnimationOrTween
{
	public enum Direction { Reverse = -1, Toggle = 0, Forward = 1, }
}
