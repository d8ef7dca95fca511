/*
 * Builds a 3D maze from a MazeBase grid, with z as height: floors lie at 0 and top caps at
 * WallHeight. CreateMaze stores the sizes and materials, then builds six kinds of template piece
 * under a MazePieces container, each in four quarter-turns, with and without floor. For every grid
 * corner it reads the four surrounding fields and picks the template and turn that match which of
 * them GetField reports false. It then appends that template's meshes, moved to the corner, into
 * one of three MeshData buffers (top, wall, floor) chosen by a height test. Each buffer finally
 * becomes one static GameObject with its own material, and the templates are hidden.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Geometry is built only by CreateMaze; the mesh-building helpers read PathSegmentLength,
/// PathWidth, WallHeight and ColumnWidth, so those must be set before any helper runs.
/// </summary>
public class LabyrinthInstance : Singleton<LabyrinthInstance> {

    /// <summary>
    /// Accumulates one combined mesh; triangle entries index into vertices of this same instance,
    /// and normals stays parallel to vertices.
    /// </summary>
    public class MeshData {
        public List<Vector3> vertices = new List<Vector3>();
        public List<Vector3> normals = new List<Vector3>();
        public List<int> triangles = new List<int>();
    }

    const bool Combine_Meshes = true;

    /// <summary>
    /// Used by CreateWayAll and CreateWallAll as the minimum half-side of the square column.
    /// </summary>
    float ColumnWidth;

    Material MatTop;
    Material MatWall;
    Material MatGround;

    public float WallHeight { get; private set; }
    public float PathWidth { get; private set; }
    public float PathSegmentLength { get; private set; }
    MazeBase mLabyrinth;

    float BottomWorld2UV;
    float TopWorld2UV;
    float WallWorld2UV;

    /// <summary>
    /// Each Way array holds 8 template objects: index i (0–3) is the piece turned i quarter-turns
    /// about z, and index i+4 is the same turn without its floor mesh.
    /// </summary>
    GameObject[] WayNone;
    GameObject[] Way00;
    GameObject[] Way0010;
    GameObject[] Way0011;
    GameObject[] Way001011;
    GameObject[] WayAll;
    GameObject MazePieces;

    /// <summary>
    /// These stay null until the first AddMeshes call creates all three together.
    /// </summary>
    MeshData topGenData = null;
    MeshData bottomGenData = null;
    MeshData wallGenData = null;


    /// <summary>
    /// Declared with new, so it hides any Awake of the same signature on Singleton; its body does
    /// nothing.
    /// </summary>
    public new void Awake() {
    }
    // Sets all the relevant properties of the maze, including materials, maze width, pathwidth, etc.
    public void CreateMaze(MazeBase l, Material mattop, Material matwall, Material matground, float pathwidth, float pathsegmentlength, float wallheight, float columnwidth, float top2uv, float bottom2uv, float wall2uv) {
        // These assignments must come before the template calls below, because every Create* mesh
        // builder reads the sizes stored here.
        mLabyrinth = l;
        MatTop = mattop;
        MatWall = matwall;
        MatGround = matground;
        PathWidth = pathwidth;
        PathSegmentLength = pathsegmentlength;
        ColumnWidth = columnwidth;
        WallHeight = wallheight;
        WallWorld2UV = wall2uv;
        TopWorld2UV = top2uv;
        BottomWorld2UV = bottom2uv;

        gameObject.name = "MAZE";
        gameObject.isStatic = true;
        // Container for the template pieces; it is deactivated at the end once the combined meshes
        // exist.
        MazePieces = new GameObject("MazePieces");
        MazePieces.transform.parent = transform;

        // Create the individual pieces of the maze
        WayNone = CreateElement(CreateWayNone(), null, null);
        // Each corner template is built in its base orientation with the corner or strip of false
        // fields at the -x/-y side; CreateElement makes the turned copies.
        Way00 = CreateElement(CreateWay00(), CreateWall00(), CreateFloor00());
        Way0010 = CreateElement(CreateWay0010(), CreateWall0010(), CreateFloor0010());
        // The diagonal piece reuses the single-corner wall and floor, with a half-turn copy added
        // so they cover both opposite corners.
        Way0011 = CreateElement(CreateWay0011(), AddHalfTurnCopy(CreateWall00()), AddHalfTurnCopy(CreateFloor00()));
        Way001011 = CreateElement(CreateWay001011(), CreateWall001011(), CreateFloor001011());
        WayAll = CreateElement(CreateWayAll(), CreateWallAll(), CreateFloorAll());

        // Instantiate the pieces that will actually be drawn in the scene
        int w = mLabyrinth.GetWidth() - 1;
        // Example: width 5 gives w = 4, so x runs over -1..4, six pieces for five fields, and
        // pieces with x = -1 or x = 4 count as outside the map.
        int h = mLabyrinth.GetHeight() - 1;

        // The loop runs from -1 to width-1 inclusive, so there is one piece per corner, including
        // the outer border. Piece (x, y) sits at (x+0.5, y+0.5) path segments and is bounded by
        // fields (x,y), (x+1,y), (x+1,y+1) and (x,y+1).
        for (int x = -1; x <= w; x++) {
            for (int y = -1; y <= h; y++) {
                // Outside pieces take indices 4–7, the templates built without floor meshes.
                bool outofmap = x < 0 || y < 0 || x >= w || y >= h;
                int offset = 0;
                if (outofmap)
                    offset = 4;

                bool[] field = new bool[4];

                // Determine how the piece should be placed
                int walls = 0;

                int wall1 = 0;
                int wall2 = 0;

                int openField = 0;

                // o = 0..3 visits the fields at offsets (0,0), (1,0), (1,1), (0,1):
                // counterclockwise seen from +z, the same order a quarter-turn about z moves a
                // template corner through.
                for (int o = 0; o < 4; o++) {
                    int dx = o % 2;
                    int dy = o / 2;

                    // Swapping dx on the upper row turns the plain binary order
                    // (0,0),(1,0),(0,1),(1,1) into the counterclockwise order.
                    if (dy == 1)
                        dx = 1 - dx;

                    field[o] = mLabyrinth.GetField(x + dx, y + dy);
                    // wall1 and wall2 keep the lowest two indices whose field is false; openField
                    // keeps the last index whose field is true, which matters only when exactly
                    // one is true.
                    if (field[o] == false) {
                        if (walls == 0)
                            wall1 = o;
                        if (walls == 1)
                            wall2 = o;
                        walls++;
                    } else {
                        openField = o;
                    }
                }

                // Create the necessary element for this square
                GameObject c_go;
                // No false field: WayNone is a full top cap over the whole square, with no wall or
                // floor.
                if (walls == 0) {
                    c_go = WayNone[0 + offset];
                } else if (walls == 1) {
                    // The Way00 notch sits at quadrant 0; turning by wall1 moves it there.
                    // Example: wall1 = 2 gives a half turn, placing the notch at (s, s) beside
                    // field (x+1, y+1).
                    c_go = Way00[(wall1) + offset];
                } else if (walls == 2) {
                    // wall1 < wall2 always here, so diff is 1, 2 or 3.
                    int diff = wall2 - wall1;

                    if (diff == 1) {
                        // Adjacent pair such as (1,2): the base strip covers quadrants 0 and 1,
                        // and wall1 quarter-turns move it to wall1 and wall1+1.
                        c_go = Way0010[(wall1) + offset];
                    } else if (diff == 3) {
                        // The pair (0,3) is also adjacent, wrapping round; three quarter-turns
                        // move quadrants {0,1} to {3,0}.
                        c_go = Way0010[(3) + offset];
                    } else {
                        // Only the diagonal pairs (0,2) and (1,3) reach here; the diagonal piece
                        // looks the same after a half turn, so turns 0 and 1 cover both.
                        if (wall1 == 0)
                            c_go = Way0011[(0) + offset];
                        else
                            c_go = Way0011[(1) + offset];
                    }
                } else if (walls == 3) {
                    // The Way001011 top rectangle covers quadrant 3, and turning by r moves it to
                    // quadrant (3 + r) % 4. Example: openField = 0 gives rot = 1, and (3 + 1) % 4
                    // = 0.
                    int rot = (openField + 1) % 4;
                    c_go = Way001011[(rot) + offset];
                } else {
                    // All four fields false: WayAll is a column of half-side
                    // max(PathSegmentLength/2 − PathWidth/2, ColumnWidth) over a full floor.
                    c_go = WayAll[(0) + offset];
                }
                // Add the mesh to the correct collection to be combined later.
                if (c_go != null) {
                    // Pieces are centred between fields, half a segment from each field centre;
                    // the template's own position is ignored and only this offset places it.
                    AddMeshes(c_go, new Vector3((x + 0.5f) * PathSegmentLength, (y + 0.5f) * PathSegmentLength, 0));
                }
            }
        }

        // Combine meshes and create gameobjects for these
        ApeTimer.StartClock();
        // The three calls produce three separate scene objects, one per material, instead of one
        // object per piece.
        CreateCombinedGameObject(topGenData, MatTop, false, false);
        CreateCombinedGameObject(wallGenData, MatWall, true, false);
        CreateCombinedGameObject(bottomGenData, MatGround, false, true);
        // This must follow the combine step: GetComponentsInChildren skips inactive objects by
        // default, so AddMeshes would find no meshes if the templates were hidden first.
        MazePieces.SetActive(false);
    }
    void CreateCombinedGameObject(MeshData md, Material mat, bool iswall, bool isground) {

        GameObject go;
        // The name is chosen by which buffer is passed in; iswall takes priority over isground.
        if (iswall) {
            go = new GameObject("MAZE_WALL");
        } else if (isground) {
            go = new GameObject("MAZE_BOTTOM");
        } else {
            go = new GameObject("MAZE_TOP");
        }
        MeshFilter mf = go.AddComponent<MeshFilter>();
        go.isStatic = true;

        Mesh mesh = new Mesh();
        // Vertices are assigned before triangles so the triangle indices refer to vertices that
        // already exist in the mesh.
        mesh.vertices = md.vertices.ToArray();
        mesh.triangles = md.triangles.ToArray();
        // The normals come from the templates (recalculated in CreateElement and turned in
        // AddMeshes) and are not recomputed for the combined mesh.
        mesh.normals = md.normals.ToArray();
        mf.mesh = mesh;

        // UVs are produced only here from the combined positions; AddMeshes does not carry the
        // template UVs over.
        GenerateUV2(mf, md.vertices, iswall, isground);

        mesh.RecalculateBounds();

        MeshRenderer mr = go.AddComponent<MeshRenderer>();
        mr.material = mat;
    }
    /// <summary>
    /// Appends every active child mesh of template g, turned by its world rotation and moved by t,
    /// into the buffer picked by the same height test CreateElement uses for materials.
    /// </summary>
    void AddMeshes(GameObject g, Vector3 t) {
        if (topGenData == null) {
            topGenData = new MeshData();
            wallGenData = new MeshData();
            bottomGenData = new MeshData();
        }

        MeshFilter[] mfs = g.GetComponentsInChildren<MeshFilter>();
        foreach(MeshFilter mf in mfs) {
            Mesh m = mf.mesh;
            // Example with WallHeight 2: a mesh spanning z 0..2 has extents.z 1 > 0.2 and counts
            // as wall; a flat mesh at z 0 has centre 0 < 1 and counts as ground; a flat mesh at z
            // 2 counts as top.
            bool iswall = m.bounds.extents.z > WallHeight * 0.1f;
            bool isground = iswall == false && m.bounds.center.z < WallHeight * 0.5f;
            MeshData md = (iswall) ? wallGenData : (isground) ? bottomGenData : topGenData;

            // Template triangle indices start at 0, so they are shifted past the vertices already
            // in the buffer. Example: with 10 vertices present, triangle (0,1,2) becomes
            // (10,11,12).
            int currentVertexCount = md.vertices.Count;
            for(int i=0;i<m.vertexCount;i++) {
                // Only the rotation is applied, which carries the template's quarter-turn; the
                // child's position and scale are not applied.
                Vector3 vertex = mf.transform.rotation * m.vertices[i];
                vertex += t;
                md.vertices.Add(vertex);
                // Normals get the same rotation as positions, so lighting follows the turned
                // geometry.
                md.normals.Add(mf.transform.rotation * m.normals[i]);
            }
            for(int i=0;i<m.triangles.Length;i++) {
                md.triangles.Add(m.triangles[i] + currentVertexCount);
            }

        }
    }
    /// <summary>
    /// Projects the combined vertices onto planes at 0.1 UV per world unit. Example: wall vertex
    /// (12, 4, 2) gets (1.6, 0.2), top vertex (12, 4, 2) gets (1.2, 0.4).
    /// </summary>
    void GenerateUV2(MeshFilter mf, List<Vector3> vertices, bool iswall, bool isground) {
        Mesh m = mf.mesh;
        Vector2[] UV2 = new Vector2[m.vertices.Length];
        float scale = 0.1f;
        for (int i = 0; i < vertices.Count; i++) {
            Vector3 v = vertices[i];
            if (iswall)
                UV2[i] = new Vector2((v.x + v.y) * scale, (v.z) * scale);
            else {
                UV2[i] = new Vector2((v.x) * scale, (v.y) * scale);
            }
        }
        m.uv = UV2;
    }
    /// <summary>
    /// Same planar projection as GenerateUV2, but taken from the mesh's own vertices rather than a
    /// separate list.
    /// </summary>
    void GenerateUV(MeshFilter mf, bool iswall, bool isground, bool dotransform) {
        Mesh m = mf.mesh;

        Vector2[] UV2 = new Vector2[m.vertices.Length];
        float scale = 0.1f;

        for (int i = 0; i < m.vertexCount; i++) {
            Vector3 v = m.vertices[i];
            if (iswall)
                UV2[i] = new Vector2((v.x + v.y) * scale, (v.z) * scale);
            else {
                UV2[i] = new Vector2((v.x) * scale, (v.y) * scale);
            }
        }
        m.uv = UV2;
    }

    /// <summary>
    /// Classifies each child mesh of g by the wall/ground height test and rewrites its UVs through
    /// GenerateUV.
    /// </summary>
    void UpdateUV(GameObject g) {
        MeshFilter[] mfs = g.GetComponentsInChildren<MeshFilter>();
        foreach(MeshFilter mf in mfs) {
                Mesh m = mf.mesh;
                
                bool iswall = m.bounds.extents.z > WallHeight * 0.1f;
                bool isground = iswall == false && m.bounds.center.z < WallHeight * 0.5f;
                GenerateUV(mf, iswall, isground, true);
        }
    }
    /// <summary>
    /// Makes 8 template objects from up to three meshes; a null mesh is skipped, so WayNone has
    /// only its top.
    /// </summary>
    GameObject[] CreateElement(Mesh top, Mesh wall, Mesh bottom) {
        GameObject[] golist = new GameObject[8];
        bool iswall = false;
        Mesh[] md = { top, wall, bottom };

        // j = 0 makes the four in-map turns with floors; j = 1 makes the four ground-less copies
        // used for the border.
        for (int j = 0; j < 2; j++) {
            for (int i = 0; i < 4; i++) {
                int n = i + j * 4;
                // Create a quaternion with the desired rotation
                Quaternion rot = Quaternion.EulerRotation(0, 0, i * Mathf.PI * 0.5f);

                golist[n] = new GameObject();
                golist[n].transform.parent = MazePieces.transform;
                foreach(Mesh m in md) {
                    if (m == null)
                        continue;

                    // Meshes are classified by their own bounds, not by their position in the {
                    // top, wall, bottom } array.
                    iswall = m.bounds.extents.z > WallHeight * 0.1f;

                    // if we're creating an empty piece, we don't want the ground
                    if (j == 1) {
                        bool isground = iswall == false && m.bounds.center.z < WallHeight * 0.5f;
                        if (isground)
                            continue; // Continue to the next mesh
                    }
                    // Create the UVs for these planes
                    Vector2[] uv = new Vector2[m.vertices.Length];
                    // One texture repeat per path segment; example: PathSegmentLength 4 gives
                    // scale 0.25.
                    float scale = 1.0f / PathSegmentLength;
                    for (int k = 0; k < uv.Length; k++) {
                        // UVs are taken from the turned positions so the texture lines up with the
                        // maze's axes whatever the turn.
                        Vector3 v = rot * m.vertices[k];
                        if (iswall) {
                            // Walls wrap horizontally along x + y; vertically v runs from 0 at the
                            // floor to 1 at WallHeight.
                            uv[k] = new Vector2((v.x + v.y) * scale, v.z / WallHeight);
                        } else {
                            uv[k] = new Vector2((v.x) * scale, (v.y) * scale);
                        }
                    }

                    GameObject tempGo = new GameObject();
                    MeshFilter tempMeshFilter = tempGo.AddComponent<MeshFilter>();
                    tempMeshFilter.mesh = m;
                    MeshRenderer tempMeshRenderer = tempGo.AddComponent<MeshRenderer>();

                    m.uv = uv;
                    m.RecalculateBounds();
                    // AddMeshes reads these normals; the mesh builders assign none themselves.
                    m.RecalculateNormals();
                    // Apply the correct material
                    if (iswall) {
                        tempMeshRenderer.material = MatWall;
                    } else if (m.bounds.center.z < WallHeight * 0.5f) {
                        tempMeshRenderer.material = MatGround;
                    } else {
                        tempMeshRenderer.material = MatTop;
                    }

                    // parent this mesh to the gameobject
                    tempGo.transform.parent = golist[n].transform;
                    // The child's own transform is left neutral so that only the parent's
                    // localRotation below turns the piece.
                    tempGo.transform.position = Vector3.zero;
                    tempGo.transform.rotation = Quaternion.identity;
                    tempGo.transform.localScale = new Vector3(1, 1, 1);
                }

                // Make this piece visible in the Unity editor
                golist[n].SetActive(true);
                // The turn goes on the parent, so every child mesh inherits it through
                // transform.rotation.
                golist[n].transform.localRotation = rot;
            }
        }
        return golist;
    }
    /// <summary>
    /// Full top cap, one segment square at WallHeight, centred on the corner.
    /// </summary>
    Mesh CreateWayNone() {
        Mesh m = new Mesh();
        float s = PathSegmentLength * 0.5f;
        int[] t = { 0, 3, 1, 1, 3, 2 };
        Vector3[] v = { new Vector3(-s, -s, WallHeight),
                      new Vector3(s, -s, WallHeight),
                      new Vector3(s, s, WallHeight),
                      new Vector3(-s, s, WallHeight) };
        m.vertices = v;
        // Swapping winding reverses which side of each triangle faces out.
        TriangleCounterTurn(t);
        m.triangles = t;

        return m;
    }

    /// <summary>
    /// Gives every triangle corner its own vertex. Example: 4 vertices with 6 indices become 6
    /// vertices with indices 0..5. Existing UVs and normals are not rebuilt here.
    /// </summary>
    static void CreateSingleUsedVertices(Mesh m) {
        Vector3[] nv = new Vector3[m.triangles.Length];
        int[] nt = new int[m.triangles.Length];
        for (int i = 0; i < m.triangles.Length; i++) {
            nv[i] = m.vertices[m.triangles[i]];
            nt[i] = i;
        }
        m.vertices = nv;
        m.triangles = nt;
    }
    /// <summary>
    /// Same notched outline as CreateWay00, but at z = 0 and with the winding not reversed.
    /// </summary>
    Mesh CreateWall() {
        Mesh m = new Mesh();
        float s = PathSegmentLength * 0.5f;
        float hw = PathWidth * 0.5f;
        Vector3[] v = { new Vector3(-s + hw, -s, 0.0f),
                      new Vector3(s, -s, 0.0f),
                      new Vector3(s, s, 0.0f),
                      new Vector3(-s, s, 0.0f),
                      new Vector3(-s, -s + hw, 0.0f),
                      new Vector3(-s + hw, -s + hw, 0.0f)};
        int[] t = { 0, 5, 1, 5, 2, 1, 5, 3, 2, 4, 3, 5 };
        m.vertices = v;
        m.triangles = t;
        return m;
    }
    /// <summary>
    /// Top cap with a hw × hw notch at corner (-s,-s), fanned from the inner corner vertex 5.
    /// Example: PathSegmentLength 4, PathWidth 2 give s = 2, hw = 1, so the notch spans
    /// (-2,-2)..(-1,-1).
    /// </summary>
    Mesh CreateWay00() {
        Mesh m = new Mesh();
        float s = PathSegmentLength * 0.5f;
        float hw = PathWidth * 0.5f;
        Vector3[] v = { new Vector3(-s + hw, -s, WallHeight),
                      new Vector3(s, -s, WallHeight),
                      new Vector3(s, s, WallHeight),
                      new Vector3(-s, s, WallHeight),
                      new Vector3(-s, -s + hw, WallHeight),
                      new Vector3(-s + hw, -s + hw, WallHeight)};
        int[] t = { 0, 5, 1, 5, 2, 1, 5, 3, 2, 4, 3, 5 };
        TriangleCounterTurn(t);
        m.vertices = v;
        m.triangles = t;
        return m;
    }
    /// <summary>
    /// Floor square filling exactly the notch that CreateWay00 leaves open.
    /// </summary>
    Mesh CreateFloor00() {
        Mesh m = new Mesh();
        float s = PathSegmentLength * 0.5f;
        float hw = PathWidth * 0.5f;
        Vector3[] v = { new Vector3(-s, -s, 0.0f),
                      new Vector3(-s + hw, -s, 0.0f),
                      new Vector3(-s + hw, -s + hw, 0.0f),
                      new Vector3(-s, -s + hw, 0.0f)};
        int[] t = { 0, 1, 2, 0, 2, 3 };
        m.vertices = v;
        m.triangles = t;
        return m;
    }
    /// <summary>
    /// Two vertical quads along the notch's inner edges, x = -s..-s+hw at y = -s+hw and y =
    /// -s..-s+hw at x = -s+hw, each from z = 0 to WallHeight.
    /// </summary>
    Mesh CreateWall00() {
        Mesh m = new Mesh();
        float s = PathSegmentLength * 0.5f;
        float hw = PathWidth * 0.5f;
        Vector3[] v = { new Vector3(-s, -s + hw, 0.0f),
                      new Vector3(-s + hw, -s + hw, 0.0f),
                      new Vector3(-s + hw, -s, 0.0f),
                      new Vector3(-s, -s + hw, WallHeight),
                      new Vector3(-s + hw, -s + hw, WallHeight),
                      new Vector3(-s + hw, -s, WallHeight) };
        int[] t = { 0, 3, 4, 0, 4, 1, 1, 4, 5, 1, 5, 2 };
        TriangleCounterTurn(t);
        m.vertices = v;
        m.triangles = t;

        return m;
    }

    /// <summary>
    /// Swaps the first two indices of each triple, e.g. (0,3,1) becomes (3,0,1). The array length
    /// must be a multiple of 3.
    /// </summary>
    static void TriangleCounterTurn(int[] t) {
        for (int i = 0; i < t.Length; i += 3) {
            int z = t[i];
            t[i] = t[i + 1];
            t[i + 1] = z;
        }
    }
    /// <summary>
    /// Top cap over the whole width from y = -s+hw to s, leaving the strip along the -y edge open.
    /// </summary>
    Mesh CreateWay0010() {
        Mesh m = new Mesh();
        float s = PathSegmentLength * 0.5f;
        float hw = PathWidth * 0.5f;
        int[] t = { 0, 3, 1, 1, 3, 2 };
        Vector3[] v = { new Vector3(-s, -s + hw, WallHeight),
                      new Vector3(s, -s + hw, WallHeight),
                      new Vector3(s, s, WallHeight),
                      new Vector3(-s, s, WallHeight) };
        TriangleCounterTurn(t);
        m.vertices = v;
        m.triangles = t;
        return m;
    }
    /// <summary>
    /// Floor strip filling the open band y = -s..-s+hw across the full width.
    /// </summary>
    Mesh CreateFloor0010() {
        Mesh m = new Mesh();
        float s = PathSegmentLength * 0.5f;
        float hw = PathWidth * 0.5f;
        int[] t = { 0, 3, 1, 1, 3, 2 };
        Vector3[] v = { new Vector3(-s, -s, 0.0f),
                      new Vector3(s, -s, 0.0f),
                      new Vector3(s, -s + hw, 0.0f),
                      new Vector3(-s, -s + hw, 0.0f)};
        TriangleCounterTurn(t);
        m.vertices = v;
        m.triangles = t;
        return m;
    }
    /// <summary>
    /// A single vertical quad along y = -s+hw, the full width, from floor to WallHeight.
    /// </summary>
    Mesh CreateWall0010() {
        Mesh m = new Mesh();
        float s = PathSegmentLength * 0.5f;
        float hw = PathWidth * 0.5f;
        int[] t = { 0, 1, 2, 2, 1, 3 };
        Vector3[] v = { new Vector3(-s, -s + hw, 0.0f),
                      new Vector3(s, -s + hw, 0.0f),
                      new Vector3(-s, -s + hw, WallHeight),
                      new Vector3(s, -s + hw, WallHeight) };
        m.vertices = v;
        m.triangles = t;
        return m;
    }
    /// <summary>
    /// Top cap with hw × hw notches at both (-s,-s) and (s,s), fanned over 8 vertices in 6
    /// triangles.
    /// </summary>
    Mesh CreateWay0011() {
        Mesh m = new Mesh();
        float s = PathSegmentLength * 0.5f;
        float hw = PathWidth * 0.5f;
        Vector3[] v = { new Vector3(-s + hw, -s, WallHeight),
                      new Vector3(s, -s, WallHeight),
                      new Vector3(s, s - hw, WallHeight),
                      new Vector3(s - hw, s - hw, WallHeight),
                      new Vector3(s - hw, s, WallHeight),
                      new Vector3(-s, s, WallHeight),
                      new Vector3(-s, -s + hw, WallHeight),
                      new Vector3(-s + hw, -s + hw, WallHeight)};
        int[] t = { 0, 2, 1, 0, 7, 2, 7, 3, 2, 7, 4, 3, 7, 6, 4, 6, 5, 4 };
        TriangleCounterTurn(t);
        m.vertices = v;
        m.triangles = t;
        return m;
    }
    /// <summary>
    /// Adds a copy of the mesh turned half round about the piece's centre. A corner at (-s, -s)
    /// then has its twin at (s, s), as the diagonal piece needs.
    /// </summary>
    static Mesh AddHalfTurnCopy(Mesh m) {
        Vector3[] v = m.vertices;
        int[] t = m.triangles;
        Vector3[] nv = new Vector3[v.Length * 2];
        int[] nt = new int[t.Length * 2];
        for (int i = 0; i < v.Length; i++) {
            nv[i] = v[i];
            // Negating both x and y is a half turn rather than a mirror, so the copied triangles
            // keep their winding.
            nv[i + v.Length] = new Vector3(-v[i].x, -v[i].y, v[i].z);
        }
        for (int i = 0; i < t.Length; i++) {
            nt[i] = t[i];
            // Copied triangles point at the copied vertices, which start at v.Length.
            nt[i + t.Length] = t[i] + v.Length;
        }
        // The input mesh itself is changed and returned.
        m.vertices = nv;
        m.triangles = nt;
        return m;
    }
    /// <summary>
    /// Single top rectangle x = -s..s-hw, y = -s+hw..s over quadrant 3, leaving an L of open path
    /// along the -y and +x edges.
    /// </summary>
    Mesh CreateWay001011() {
        Mesh m = new Mesh();
        float s = PathSegmentLength * 0.5f;
        float hw = PathWidth * 0.5f;
        int[] t = { 0, 3, 1, 1, 3, 2 };
        Vector3[] v = { new Vector3(-s, -s + hw, WallHeight),
                      new Vector3(s - hw, -s + hw, WallHeight),
                      new Vector3(s - hw, s, WallHeight),
                      new Vector3(-s, s, WallHeight) };
        m.vertices = v;
        TriangleCounterTurn(t);
        m.triangles = t;
        return m;
    }
    /// <summary>
    /// Two vertical quads along the inner edges of the L: y = -s+hw up to x = s-hw, then x = s-hw
    /// up to y = s.
    /// </summary>
    Mesh CreateWall001011() {
        Mesh m = new Mesh();
        float s = PathSegmentLength * 0.5f;
        float hw = PathWidth * 0.5f;
        Vector3[] v = { new Vector3(-s, -s + hw, 0.0f),
                      new Vector3(s - hw, -s + hw, 0.0f),
                      new Vector3(s - hw, s, 0.0f),
                      new Vector3(-s, -s + hw, WallHeight),
                      new Vector3(s - hw, -s + hw, WallHeight),
                      new Vector3(s - hw, s, WallHeight) };
        int[] t = { 0, 3, 4, 0, 4, 1, 1, 4, 5, 1, 5, 2 };
        TriangleCounterTurn(t);
        m.vertices = v;
        m.triangles = t;

        return m;
    }
    /// <summary>
    /// L-shaped floor under the open band, fanned from inner corner (s-hw, -s+hw).
    /// </summary>
    Mesh CreateFloor001011() {
        Mesh m = new Mesh();
        float s = PathSegmentLength * 0.5f;
        float hw = PathWidth * 0.5f;
        Vector3[] v = { new Vector3(s - hw, s, 0.0f),
                      new Vector3(s, s, 0.0f),
                      new Vector3(s, -s, 0.0f),
                      new Vector3(-s, -s, 0.0f),
                      new Vector3(-s, -s + hw, 0.0f),
                      new Vector3(s - hw, -s + hw, 0.0f)};
        int[] t = { 0, 5, 1, 5, 2, 1, 5, 3, 2, 4, 3, 5 };
        m.vertices = v;
        m.triangles = t;
        return m;
    }
    Mesh CreateWayAll() {
        Mesh m = new Mesh();
        float s1 = PathSegmentLength * 0.5f;
        float hw = PathWidth * 0.5f;
        // s2 is a half-side. Example: PathSegmentLength 4, PathWidth 4, ColumnWidth 0.3 give s1 −
        // hw = 0, so s2 = 0.3.
        float s2 = Mathf.Max(s1 - hw, ColumnWidth);
        // When s2 is not positive the mesh is left empty, and the piece contributes no top.
        if (s2 > 0) {
            int[] t = { 0, 3, 1, 1, 3, 2 };
            Vector3[] v = { new Vector3(-s2, -s2, WallHeight),
                      new Vector3(s2, -s2, WallHeight),
                      new Vector3(s2, s2, WallHeight),
                      new Vector3(-s2, s2, WallHeight) };
            m.vertices = v;
            TriangleCounterTurn(t);
            m.triangles = t;
        }
        return m;
    }
    /// <summary>
    /// Side faces of the square column with half-side s2; its top comes from CreateWayAll.
    /// </summary>
    Mesh CreateWallAll() {
        Mesh m = new Mesh();
        float s1 = PathSegmentLength * 0.5f;
        float hw = PathWidth * 0.5f;
        float s2 = Mathf.Max(s1 - hw, ColumnWidth);
        if (s2 > 0) {
            Vector3[] v = { new Vector3(-s2, -s2, WallHeight), new Vector3(s2, -s2, WallHeight), new Vector3(s2, s2, WallHeight), new Vector3(-s2, s2, WallHeight), new Vector3(-s2, -s2, 0.0f), new Vector3(s2, -s2, 0.0f), new Vector3(s2, s2, 0.0f), new Vector3(-s2, s2, 0.0f) };
            // Eight triangles, two per side, going round the four sides; no caps.
            int[] t = { 0, 4, 1, 4, 5, 1, 1, 5, 2, 5, 6, 2, 2, 6, 3, 6, 7, 3, 3, 7, 0, 7, 4, 0 };
            m.vertices = v;
            m.triangles = t;
        }
        return m;
    }
    /// <summary>
    /// Full floor square under the column piece.
    /// </summary>
    Mesh CreateFloorAll() {
        Mesh m = new Mesh();
        float s = PathSegmentLength * 0.5f;
        int[] t = { 0, 3, 1, 1, 3, 2 };
        Vector3[] v = { new Vector3(-s, -s, 0.0f),
                      new Vector3(s, -s, 0.0f),
                      new Vector3(s, s, 0.0f),
                      new Vector3(-s, s, 0.0f) };
        m.vertices = v;
        TriangleCounterTurn(t);
        m.triangles = t;
        return m;
    }

    /// <summary>
    /// Returns the grid given to CreateMaze, or null before it is called.
    /// </summary>
    public MazeBase GetLabyrinth() {
        return mLabyrinth;
    }

    void Update() {
    }
}
