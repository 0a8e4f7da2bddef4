/*
 * Output element kinds; SinglePieceCreator asks for Polygons when it tessellates.
 */
namespace LibTessDotNet
{
	public enum ElementType
	{
		Polygons,
		ConnectedPolygons,
		BoundaryContours,
	}
}
