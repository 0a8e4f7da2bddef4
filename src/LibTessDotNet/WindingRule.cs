/*
 * Five winding rules; SinglePieceCreator fills its outline using EvenOdd.
 */
namespace LibTessDotNet
{
	public enum WindingRule
	{
		EvenOdd,
		NonZero,
		Positive,
		Negative,
		AbsGeqTwo
	}
}
