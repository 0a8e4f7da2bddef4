/*
 * Two stop choices; AsIs is zero, so it is the default.
 */
namespace TinyTween
{
	public enum StopBehavior
	{
		AsIs,
		ForceComplete,
	}
}
