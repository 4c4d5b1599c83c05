/*
 * Builds a sphere mesh from four copies of one quarter of a cube, each turned a further 90 degrees
 * about the up axis, with every grid point mapped onto the unit sphere and scaled by radius.
 * CreateTriangles indexes vertices by the exact order and count CreateVertices writes them in, so
 * the two must change together. Generate runs at Awake and replaces the mesh with a new one on
 * each call.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
public class CubeSphere : MonoBehaviour
{
    private Mesh mesh;


    /// <summary>
    /// Returns the array filled by CreateVertices; it is null until Generate has run.
    /// </summary>
    public Vector3[] GetVertices()
    {
        return vertices;
    }
    private Vector3[] vertices;
    private Vector3[] normals;
    private Vector2[] uvs;
    private Color32[] cubeUV;

    public int gridSize = 4;
    public float radius = 1;

    private void Awake()
    {
        Generate();
    }

    public void Generate()
    {
        GetComponent<MeshFilter>().mesh = mesh = new Mesh();
        mesh.name = "Procedural Sphere";
        CreateVertices();
        CreateTriangles();
    }

    void CreateVertices()
    {
        int cornerVertices = 8 + 3;
        int edgeVertices = 16 * (gridSize - 1);
        int faceVertices = 6 * (gridSize - 1) * (gridSize - 1);
        // Each quarter holds 6g² + 4g + 1 vertices; with gridSize 4 that is 113, or 452 for the
        // sphere.
        int vertexCount = (cornerVertices + edgeVertices + faceVertices) * 4;


        vertices = new Vector3[vertexCount];
        normals = new Vector3[vertices.Length];
        uvs = new Vector2[vertices.Length];

        int v = 0;
        // SetVertex takes (x, y, z) in that order, so each quarter lays out the top grid at y =
        // gridSize, then a band of rows from height gridSize down to -gridSize, then the bottom
        // grid at y = -gridSize.
        for (int i = 0; i < 4; i++)
        {
            for (int y = 0; y < gridSize; y++)
            {
                for (int x = 0; x < gridSize; x++)
                {
                    SetVertex(v++, y, gridSize, x, i);
                }
            }
            for (int z = gridSize; z >= -gridSize; z--)
            {
                for (int x = 0; x <= gridSize; x++)
                {
                    SetVertex(v++, gridSize, z, x, i);
                }
                for (int y = gridSize - 1; y >= 0; y--)
                {
                    SetVertex(v++, y, z, gridSize, i);
                }
            }
            for (int y = gridSize - 1; y >= 0; y--)
            {
                for (int x = 0; x < gridSize; x++)
                {
                    SetVertex(v++, y, -gridSize, x, i);
                }
            }
        }

        mesh.vertices = vertices;
        mesh.normals = normals;
        mesh.uv = uvs;
    }


    void SetVertex(int i, int x, int y, int z, int q)
    {   //3d to 2d - for spheres

        Vector3 a = Quaternion.AngleAxis(q * -90, Vector3.up) * new Vector3(x, y, z);
        a /= gridSize;
        float axx = a.x * a.x;
        float ayy = a.y * a.y;
        float azz = a.z * a.z;
        Vector3 s;
        // Maps a cube-surface point scaled to [-1, 1] onto a unit-length vector, which is also
        // used as the normal.
        s.x = a.x * Mathf.Sqrt(1f - ayy / 2f - azz / 2f + ayy * azz / 3f);
        s.y = a.y * Mathf.Sqrt(1f - axx / 2f - azz / 2f + axx * azz / 3f);
        s.z = a.z * Mathf.Sqrt(1f - axx / 2f - ayy / 2f + axx * ayy / 3f);

        normals[i] = s;
        vertices[i] = normals[i] * radius;



        float u = Mathf.Atan2(s.z, s.x) / Mathf.PI / 2f + 0.5f;
        float v = Mathf.Atan2(s.y, Mathf.Sqrt(s.x * s.x + s.z * s.z)) / Mathf.PI + 0.5f;

        // Quarter 2 is turned 180 degrees, so its z = 0 column lies on the -x side where atan2
        // wraps; pinning u to 0 keeps that column on one side of the seam.
        if (z == 0 && q == 2)
        {
            u = 0f;
        }
        // Points with x = 0 and z = 0 sit on the polar axis, where longitude is undefined; each
        // quarter gives them a fixed u, e.g. q = 0 gives 0.625 and q = 2 gives 0.125.
        if (x == 0 && z == 0)
        {
            u = ((q + 2) * 0.25f + 0.125f) % 1f;
        }
        uvs[i] = new Vector2(u, v);
    }

    void CreateTriangles()
    {
        // Each quarter has 6·gridSize² quads of two triangles; gridSize 4 gives 576 indices per
        // quarter.
        int[] triangles = new int[(gridSize * gridSize) * 12 * 3 * 4];
        int ti = 0;

        for (int quad = 0; quad < 4; quad++)
        {
            int cornerVertices = (8 + 3);
            int edgeVertices = 16 * (gridSize - 1);
            int faceVertices = 6 * (gridSize - 1) * (gridSize - 1);
            int vOffset = ((cornerVertices + edgeVertices + faceVertices) * quad);

            int ring = gridSize * 2 + 1;
            int v = vOffset;
            int t2 = v + gridSize * gridSize;
            for (int y = 0; y < gridSize; y++, v++)
            {
                for (int x = 0; x < gridSize - 1; x++, v++)
                {
                    ti = SetQuad(triangles, ti, v + gridSize, v + gridSize + 1, v, v + 1);
                }
                ti = SetQuad(triangles, ti, v + gridSize, t2 + gridSize * 2 - y - 1, v, t2 + gridSize * 2 - y);
            }
            for (int z = gridSize; z > -gridSize; z--, v++)
            {
                for (int x = 0; x < gridSize * 2; x++, v++)
                {
                    // The quad's split diagonal runs from v+ring to v+1 in the upper rows of the
                    // first side and the lower rows of the second, and from v to v+ring+1
                    // elsewhere.
                    if ((x < gridSize && z > 0) || (x >= gridSize && z <= 0))
                    {
                        ti = SetQuad(triangles, ti, v + 2 + gridSize * 2, v + 1, v + ring, v);
                    }
                    else
                    {
                        ti = SetQuad(triangles, ti, v + ring, v + 2 + gridSize * 2, v, v + 1);
                    }
                }
            }
            int t1 = v + ring;
            for (int x = 0; x < gridSize - 1; x++, v++)
            {
                ti = SetQuad(triangles, ti, v + 2 + gridSize * 2, v + 1, v + ring, v);
            }
            ti = SetQuad(triangles, ti, t1 - gridSize, t1 - gridSize - 1, v + ring, v);
            v += gridSize + 2;
            for (int z = gridSize; z > 1; z--, v++)
            {
                for (int x = 0; x < gridSize - 1; x++, v++)
                {
                    ti = SetQuad(triangles, ti, v + gridSize + 1, v + 1, v + gridSize, v);
                }
                ti = SetQuad(triangles, ti, t1 - z + 1, t1 - z, v + gridSize, v);
            }
        }
        mesh.SetTriangles(triangles, 0);
    }

    static int SetQuad(int[] triangles, int i, int v00, int v10, int v01, int v11)
    {
        // Writes triangles (v00, v01, v10) and (v10, v01, v11), which share the v01–v10 diagonal,
        // and returns the next free index.
        triangles[i] = v00;
        triangles[i + 1] = triangles[i + 4] = v01;
        triangles[i + 2] = triangles[i + 3] = v10;
        triangles[i + 5] = v11;
        return i + 3 * 2;
    }

    void CreateColliders()
    {
        gameObject.AddComponent<SphereCollider>();
    }
}
