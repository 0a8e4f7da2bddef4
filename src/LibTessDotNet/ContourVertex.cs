/*
 * Pairs a contour position with a data object supplied by the caller.
 */
namespace LibTessDotNet
{
	public struct ContourVertex
	{
		public Vec3 Position;
		public object Data;
	}
}
