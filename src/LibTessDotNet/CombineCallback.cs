namespace LibTessDotNet
{
	/// <summary>
	/// When intersections are detected, the tesselator will try to interpolate some attribute values of the intersection vertex and correct the "original" vertexes.
	/// An example is when a line is intersected with a polygon, and the line's attribute is color, the tesselator will calculate an intersection color and add this vertex to the polygon.
	/// </summary>
	/// <param name="position">The position of the vertex.</param>
	/// <param name="data">An array of 4 vertexes that are "closest" to the new vertex.</param>
	/// <param name="weights">Weights u0, u1, u2 and u3 so that data[0] * u0 + data[1] * u1 + data[2] * u2 + data[3] * u3 = result.</param>
	public delegate object CombineCallback(Vec3 position, object[] data, float[] weights);
}
