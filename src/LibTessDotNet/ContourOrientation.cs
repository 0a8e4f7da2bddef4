/*
 * Three orientation choices; Original is zero, so it is the default.
 */
namespace LibTessDotNet
{
	public enum ContourOrientation
	{
		Original,
		Clockwise,
		CounterClockwise,
	}
}
