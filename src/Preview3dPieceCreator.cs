/*
 * Builds the preview mesh of one jigsaw piece from UI sliders, and rebuilds it only when a setting
 * has changed since the last build. Each Update maps the slider values onto rotation,
 * displacement, tab style and side material, and writes them into GameSettings. It then traces the
 * outline of the centre piece of a 3x3 JigsawGrid and triangulates that outline with LibTessDotNet
 * to make the front face. When the piece has depth, it also adds a strip of side-wall quads. The
 * _c fields hold the values of the last build and are the only state kept between frames;
 * SetPreviewImage resets one of them to force a rebuild.
 */
using JigsawGenerator;
using UnityEngine;
using System.Collections.Generic;
using LibTessDotNet;

public class Preview3dPieceCreator : MonoBehaviour {
    public float rotation;//Rotation of the pieces
    public float displacement;//Displacement of the pieces
    public int plugSmoothness = 14;//Number of vertices along each plug
    public int sideSmoothness = 2;//Number of vertices on the side of the rendered piece
    public float pieceDepth = 0.06f;//The 3rd dimension of the pieces
    public int tabStyle;//The tab style of the jigsaw
    /// <summary>
    /// Index into sideMats, recomputed from sideMatSlider every frame.
    /// </summary>
    public int sideMat;
    /// <summary>
    /// Rotation and displacement sliders map linearly onto the ranges between these minimum and
    /// maximum fields.
    /// </summary>
    public float minDisplacement;
    public float minRotation;
    public float maxDisplacement = 0.2f;
    public float maxRotation = 1.2f;
    public Material[] sideMats;
    
    /// <summary>
    /// Every one of these must be assigned, because Update reads all four each frame.
    /// </summary>
    public UISlider displacementSlider, rotationSlider, tabsSlider, sideMatSlider;

    void Start() {
    }

    /// <summary>
    /// Setting _cRotation to -1 makes the next Update's change check fail, so the mesh is rebuilt
    /// with the new material texture in place.
    /// </summary>
    public void SetPreviewImage(Texture2D texture) {
        renderer.material.mainTexture = texture;
        _cRotation = -1;
        GameSettings.selectedTexture = texture;
    }

    /// <summary>
    /// The cached values of the last build, used by Update's change check; the -1 sentinels force a
    /// build on the first frame.
    /// </summary>
    private float _cRotation = -1, _cDisplacement = -1;
    private int _cPlugSmoothness = -1, _cSideSmoothness = -1;
    private float _cPieceDepth = -1;
    private int _cTabStyle = -1,_cSideMat=-1;

    void Update() {
        // A slider value of 0 gives min and 1 gives max; with min 0 and max 1.2, a value of 0.5
        // gives 0.6.
        rotation = rotationSlider.value * (maxRotation - minRotation) + minRotation;
        displacement = displacementSlider.value * (maxDisplacement - minDisplacement) + minDisplacement;
        // Tab style runs from 0 to 6; for example, 0.4 * 6 = 2.4 rounds to style 2.
        this.tabStyle = Mathf.RoundToInt(tabsSlider.value * 6);
        // Subtracting 0.5 keeps the index in range at the slider's end: with 3 materials, 1 * 2.5
        // floors to 2 and 0.9 * 2.5 floors to 2.
        this.sideMat = Mathf.FloorToInt(sideMatSlider.value * (sideMats.Length - 0.5f));

        // Depth comes from the "3d" preference on every frame, so the pieceDepth set in the
        // inspector is always overwritten.
        if(PlayerPrefs.GetInt("3d")==0)
        {
            pieceDepth = 0.00f; 
        }
        else
        {
            pieceDepth = 0.22f; 
        }
        
        // Float values are compared exactly, and an unmoved slider repeats its value, so an idle
        // preview does no work.
        if(
                rotation == _cRotation && 
                displacement == _cDisplacement && 
                plugSmoothness == _cPlugSmoothness && 
                pieceDepth == _cPieceDepth && 
                sideSmoothness == _cSideSmoothness &&
                tabStyle == _cTabStyle &&
                sideMat ==_cSideMat
        ) {
            return;
        }
        
        _cRotation = rotation;
        _cDisplacement = displacement;
        _cPlugSmoothness = plugSmoothness;
        _cPieceDepth = pieceDepth;
        _cSideSmoothness = sideSmoothness;
        _cTabStyle = tabStyle;
        _cSideMat = sideMat;
        
        GameSettings.rotation = rotation;
        GameSettings.displacement = displacement;
        GameSettings.tabStyle = tabStyle;
        GameSettings.sideMat = sideMat;
        
        // Slot 0 keeps the picture material for the face submesh, and slot 1 takes the chosen side
        // material for the wall submesh.
        renderer.materials = new Material[]{
           renderer.material,
            sideMats[_cSideMat]
        };
        
        // Plug smoothness follows the tab style, and the cache is updated with it so the next
        // frame's change check still matches.
        switch(tabStyle) {
            case 0:
                plugSmoothness = _cPlugSmoothness = 1;
                break;
            case 1:
                plugSmoothness = _cPlugSmoothness = 2;
                break;
            case 2:
                plugSmoothness = _cPlugSmoothness = 3;
                break;
            case 3:
                plugSmoothness = _cPlugSmoothness = 4;
                break;
            case 4:
                plugSmoothness = _cPlugSmoothness = 5;
                break;
            case 5:
                plugSmoothness = _cPlugSmoothness = 6;
                break;
            case 6:
                plugSmoothness = _cPlugSmoothness = 22;
                break;
        }
        
        float gridWidth = 3f, gridHeight = 3;
        // A 3x3 grid spanning 3 by 3 units; pieces[4] is its centre piece.
        JigsawGrid grid = new JigsawGrid(3, 3, gridWidth, gridHeight, rotation, displacement, 1 << 2);
        
        int plugsmooth = plugSmoothness;
        // The index of the plug sample that is also recorded in connectors. For 22 this is 11, and
        // Mathf.RoundToInt rounds .5 to even, so 5 gives 2.
        int plugsmoothM = Mathf.RoundToInt((float)plugsmooth / 2);
        // The parameter step along a plug; plugsmooth 4 gives 0.25, which samples t = 1, 0.75,
        // 0.5, 0.25 and 0, five points in all.
        float st = 1 / (float) plugsmooth;
        float pieceStep = 0;
        
              JigsawPiece p = grid.pieces[4];//Center piece of the 3x3 grid
        
                List<Vector2> points = new List<Vector2>();
                        List<Vector3> connectors = new List<Vector3>();
                    // The outline is walked bottom, right, top, left; bottom and right are sampled
                    // from side t = 1 down to 0.
                    points.Add(p.bottom.side.lerp(1));
                    if(p.bottom.plug != null) {
                        // Side samples run from 1 down to plugEnd. With plugEnd 0.6 and
                        // sideSmoothness 2, the step is 0.2 and the times are 0.8 and 0.6.
                        pieceStep = (1 - p.bottom.plugEnd) / sideSmoothness;
                        float time = 1 - pieceStep;
                        for(int i = 0; i < sideSmoothness; i++) {
                            points.Add(p.bottom.side.lerp(time));
                            time -= pieceStep;
                        }
                        // The plug curve is walked from t = 1 to 0 so that it follows the side's
                        // falling direction.
                        for(int i = plugsmooth; i >= 0; i--) {
                            if(i == plugsmoothM) {
                        Vector2 npv = p.bottom.plug.lerp(i * st);
                                connectors.Add(new Vector3(npv.x, npv.y));
                                points.Add(npv);
                            }else {
                                points.Add(p.bottom.plug.lerp(i * st));
                            }
                        }
                        // These samples run from plugStart toward 0; with plugStart 0.4 and
                        // sideSmoothness 2, the times are 0.2 and 0.0.
                        pieceStep = p.bottom.plugStart / sideSmoothness;
                        time = p.bottom.plugStart - pieceStep;
                        for(int i = 0; i < sideSmoothness; i++) {
                            points.Add(p.bottom.side.lerp(time));
                            time -= pieceStep;
                        }
                    }
                    points.Add(p.bottom.side.lerp(0));

                    if(p.right.plug != null) {
                        pieceStep = (1 - p.right.plugEnd) / sideSmoothness;
                        float time = 1 - pieceStep;
                        for(int i = 0; i < sideSmoothness; i++) {
                            points.Add(p.right.side.lerp(time));
                            time -= pieceStep;
                        }
                        for(int i = plugsmooth; i >= 0; i--) {
                            if(i == plugsmoothM) {
                        Vector2 npv = p.right.plug.lerp(i * st);
                                connectors.Add(new Vector3(npv.x, npv.y));
                                points.Add(npv);
                            }else {
                                points.Add(p.right.plug.lerp(i * st));
                            }
                        }
                        pieceStep = p.right.plugStart / sideSmoothness;
                        time = p.right.plugStart - pieceStep;
                        for(int i = 0; i < sideSmoothness; i++) {
                            points.Add(p.right.side.lerp(time));
                            time -= pieceStep;
                        }
                    }
                    points.Add(p.right.side.lerp(0));

                    if(p.top.plug != null) {
                        // Top and left are walked the opposite way, with t rising from 0 through
                        // plugStart, then the plug from 0 to 1, then from plugEnd to 1.
                        pieceStep = p.top.plugStart / sideSmoothness;
                        float time = pieceStep;
                        for(int i = 0; i < sideSmoothness; i++) {
                            points.Add(p.top.side.lerp(time));
                            time += pieceStep;
                        }

                        for(int i = 0; i <= plugsmooth; i++) {
                            if(i == plugsmoothM) {
                            Vector2 npv = p.top.plug.lerp(i * st);
                                connectors.Add(new Vector3(npv.x, npv.y));
                                points.Add(npv);
                            }else {
                                points.Add(p.top.plug.lerp(i * st));
                            }
                        }
                        pieceStep = (1 - p.top.plugEnd) / sideSmoothness;
                        time = p.top.plugEnd + pieceStep;
                        for(int i = 0; i < sideSmoothness; i++) {
                            points.Add(p.top.side.lerp(time));
                            time += pieceStep;
                        }
                    }
                    points.Add(p.top.side.lerp(1));

                    if(p.left.plug != null) {
                        pieceStep = p.left.plugStart / sideSmoothness;
                        float time = pieceStep;
                        for(int i = 0; i < sideSmoothness; i++) {
                            points.Add(p.left.side.lerp(time));
                            time += pieceStep;
                        }

                        for(int i = 0; i <= plugsmooth; i++) {
                            if(i == plugsmoothM) {
                                Vector2 npv = p.left.plug.lerp(i * st);
                                connectors.Add(new Vector3(npv.x, npv.y));
                                points.Add(npv);
                            }else {
                                points.Add(p.left.plug.lerp(i * st));
                            }
                        }
                        pieceStep = (1 - p.left.plugEnd) / sideSmoothness;
                        time = p.left.plugEnd + pieceStep;
                        for(int i = 0; i < sideSmoothness; i++) {
                            points.Add(p.left.side.lerp(time));
                            time += pieceStep;
                        }
                    }
                    // The outline ends at the left side's t = 1 point, and the finished list is
                    // also reused later for the side wall.
                    points.Add(p.left.side.lerp(1));
        
        //TESS INIT
        LibTessDotNet.Tess tess = new LibTessDotNet.Tess();
        ContourVertex[] vertices = new ContourVertex[points.Count];
        int index = 0;
        foreach(var point in points) {
            vertices[index].Position = new LibTessDotNet.Vec3() {
                X = point.x,
                    Y = point.y
            };
            index++;
        }
        
        // The whole outline is one contour; only X and Y are set, so Z stays 0.
        tess.AddContour(vertices);
        // Polygons with size 3 make Elements a flat list of index triples, one triple per
        // triangle.
        tess.Tessellate(WindingRule.EvenOdd, LibTessDotNet.ElementType.Polygons, 3);
        List<Triangle> triangles = new List<Triangle>();        
        //TESS INIT END
        
        
        for(int i = 0; i < tess.ElementCount; i++) {
            int t1 = tess.Elements[i * 3];
            int t2 = tess.Elements[i * 3 + 1];
            int t3 = tess.Elements[i * 3 + 2];
            // -1 marks an undefined vertex; such a triangle is logged and left out.
            if(t1 == -1 || t2 == -1 || t3 == -1) {
                Debug.Log("Bad triangulation?");
            }else {
                triangles.Add(new Triangle(new Vector2(tess.Vertices[t1].Position.X, tess.Vertices[t1].Position.Y), new Vector2(tess.Vertices[t2].Position.X, tess.Vertices[t2].Position.Y), new Vector2(tess.Vertices[t3].Position.X, tess.Vertices[t3].Position.Y)));
            }
        }
        
        
        List<Vector3> vertex = new List<Vector3>();
        List<int> tris = new List<int>();
        List<Vector2> uvs = new List<Vector2>();
        List<int> sidetris = new List<int>();
        
        // The bounds are taken over the triangulated vertices and used only to find the centre.
        float minX = float.MaxValue;
        float minY = float.MaxValue;
        float maxX = float.MinValue;
        float maxY = float.MinValue;
        foreach(var vtri in triangles) {
            if(vtri.p0.x < minX) {
                minX = vtri.p0.x;
            }
            if(vtri.p0.y < minY) {
                minY = vtri.p0.y;
            }
            if(vtri.p1.x < minX) {
                minX = vtri.p1.x;
            }
            if(vtri.p1.y < minY) {
                minY = vtri.p1.y;
            }
            if(vtri.p2.x < minX) {
                minX = vtri.p2.x;
            }
            if(vtri.p2.y < minY) {
                minY = vtri.p2.y;
            }
            if(vtri.p0.x > maxX) {
                maxX = vtri.p0.x;
            }
            if(vtri.p0.y > maxY) {
                maxY = vtri.p0.y;
            }
            if(vtri.p1.x > maxX) {
                maxX = vtri.p1.x;
            }
            if(vtri.p1.y > maxY) {
                maxY = vtri.p1.y;
            }
            if(vtri.p2.x > maxX) {
                maxX = vtri.p2.x;
            }
            if(vtri.p2.y > maxY) {
                maxY = vtri.p2.y;
            }
        }
        
        
        
        
        //Find mid point of mesh to center onto 0,0,0
        float refX = minX;
        float refY = minY;
        
        float maxRefX = maxX;
        float maxRefY = maxY;
        
        
        // Midpoint of the bounds; x from 0.9 to 2.1 gives refX = 0.9 + 0.6 = 1.5.
        refX = refX + ((maxRefX - refX) / 2);
        refY = refY + ((maxRefY - refY) / 2);
        
        
        int x = 0;
        foreach(Triangle tri in triangles) {
            // Subtracting the midpoint centres the mesh on the local origin.
            vertex.Add(new Vector3(tri.p0.x - refX, tri.p0.y - refY));
            vertex.Add(new Vector3(tri.p1.x - refX, tri.p1.y - refY));
            vertex.Add(new Vector3(tri.p2.x - refX, tri.p2.y - refY));
            // The UVs use the uncentred grid coordinates, so the piece shows its own region of the
            // image: point (1.5, 1.5) maps to UV (0.5, 0.5).
            uvs.Add(new Vector2(tri.p0.x / gridWidth, tri.p0.y / gridHeight));
            uvs.Add(new Vector2(tri.p1.x / gridWidth, tri.p1.y / gridHeight));
            uvs.Add(new Vector2(tri.p2.x / gridWidth, tri.p2.y / gridHeight));
            // Each triangle gets three vertices of its own, and none is shared, so x ends up as
            // the vertex count of the face.
            tris.Add(x);
            tris.Add(x + 1);
            tris.Add(x + 2);
            x += 3;
        }
        // When the piece is flat, no wall is built and submesh 1 stays empty.
        if(pieceDepth > 0) {
            float side_uv_s = 0;
            int i = 0;
            for(i = 0; i < points.Count; i++) {
                Vector2 point = points[i];
                vertex.Add(new Vector3(point.x - refX, point.y - refY, 0));
                // The scale of 1.05 applies to the whole vector, so the back ring is also 5% wider
                // in x and y, as well as pieceDepth deep.
                vertex.Add(new Vector3(point.x - refX, point.y - refY, 0 + pieceDepth) * 1.05f);
                uvs.Add(new Vector2(side_uv_s, 0));
                uvs.Add(new Vector2(side_uv_s, 1));
                // Along the wall, u advances 0.036 per outline point; v is 0 on the front ring and
                // 1 on the back ring.
                side_uv_s += 0.036f;
                // From the second point on, two triangles join the previous front/back pair (x,
                // x+1) to this pair (x+2, x+3); x starts at the first wall vertex.
                if(i > 0) {
                    sidetris.Add(x);
                    sidetris.Add(x + 1);
                    sidetris.Add(x + 2);
                    sidetris.Add(x + 3);
                    sidetris.Add(x + 2);
                    sidetris.Add(x + 1);
                    x += 2;
                }
            }
        }
        Mesh msh = GetComponent<MeshFilter>().mesh;
        // Clear comes first, so the new vertex array, which may be shorter, is not checked against
        // the old triangle indices.
        msh.Clear();
        msh.subMeshCount = 2;
        msh.vertices = vertex.ToArray();
        msh.SetTriangles(tris.ToArray(), 0);
        // Submesh 1 takes the second renderer material, the side material.
        msh.SetTriangles(sidetris.ToArray(), 1);
        msh.uv = uvs.ToArray();
        msh.Optimize();
        msh.RecalculateNormals();
    }
}
