/*
 * Pooled background chunk drawn as one mesh strip of m_NbRepeat quads, each the size of the owning
 * BackgrounLayer_Texture's Size. Awake fixes the index and UV buffers once. CreateRender, run on
 * each exit from the pool, fills vertex positions and colors and uploads everything to the mesh.
 */
using UnityEngine;

public class BackgroundChunk_Texture : IBackgroundChunk 
{
    private int m_NbRepeat = 10;
    private float m_Width = -1;
    private Vector3[] m_Vertices;
    private int[] m_Indices;
    private Vector2[] m_UVs;
    private Color[] m_Colors;
    private MeshFilter m_MeshFilter;

    
	// Use this for initialization
	void Awake () 
    {
        m_MeshFilter = GetComponent<MeshFilter>();
    
        // Per quad, vertices 0 to 3 are top-left, bottom-left, top-right and bottom-right as
        // CreateRender sets them, matching UVs (0,1), (0,0), (1,1), (1,0), with triangles 0,2,1
        // and 1,2,3. For quad 1 the indices are 4,6,5,5,6,7 in slots 6 to 11.
        if (m_Indices == null)
        {
            int arraySize = m_NbRepeat * 4;
            m_Vertices = new Vector3[arraySize];
            m_Colors = new Color[arraySize];
            m_UVs = new Vector2[arraySize];
            m_Indices = new int[m_NbRepeat * 6];

            int index3 = 0;
            int index6 = 0;
            int index = 0;
            for (int i = 0; i < m_NbRepeat; ++i)
            {
                for (int j = 0; j < 4; ++j)
                {
                    int indexOffset = i * 4 + j;

                    m_Vertices[indexOffset] = Vector3.zero;
                    m_UVs[indexOffset] = Vector2.zero;
                }

                m_UVs[index++] = new Vector2(0, 1);
                m_UVs[index++] = new Vector2(0, 0);
                m_UVs[index++] = new Vector2(1, 1);
                m_UVs[index++] = new Vector2(1, 0);

                m_Indices[index6++] = index3;
                m_Indices[index6++] = index3 + 2;
                m_Indices[index6++] = index3 + 1;
                m_Indices[index6++] = index3 + 1;
                m_Indices[index6++] = index3 + 2;
                m_Indices[index6++] = index3 + 3;

                index3 += 4;
            }
        }
	}
	
    public override void SetShowLayer(bool bShow)
    {
        GetComponent<Renderer>().enabled = bShow;
    }

    public override void OnMoveToPool()
    {
        GetComponent<Renderer>().enabled = false;
        enabled = false;
    }

    public override void OnMoveFromPool()
    {
        enabled = true;
        CreateRender();
    }

    /// <summary>
    /// m_Width is -1 until the first CreateRender. With a Size.x of 4 the strip spans 40 units, so
    /// the result is the chunk's world x plus 40.
    /// </summary>
    public override float GetMaxBoundX()
    {
        return transform.position.x +  m_Width * m_NbRepeat;
    }
	
	
    public override void SetSharedMaterial(Material material)
    {
        GetComponent<Renderer>().sharedMaterial = material;
    }

    public override Material GetSharedMaterial()
    {
        return GetComponent<Renderer>().sharedMaterial;
    }

    public override void CreateRender()
    {
        int index3 = 0;
        int index4 = 0;

        BackgrounLayer_Texture backgroundLayerOwner = BackgroundLayerOwner as BackgrounLayer_Texture;
        GetComponent<Renderer>().sharedMaterial = backgroundLayerOwner.SharedMaterial;
        backgroundLayerOwner.SetSortingOrder(GetComponent<Renderer>());
        GetComponent<Renderer>().enabled = true;

        Vector2 size = backgroundLayerOwner.Size;
        m_Width = size.x;
        // Quad i spans x from i * size.x to (i + 1) * size.x and y from 0 to size.y. index4 moves
        // two color entries per quad while index3 moves four vertices, alternating black and white
        // RGB in the entries it reaches.
        for (int i = 0; i < m_NbRepeat; ++i)
        {
            float minX = i * size.x;
            float maxX = minX + size.x;

            m_Vertices[index3].x = minX;
            m_Vertices[index3++].y = size.y;
            m_Vertices[index3].x = minX;
            m_Vertices[index3++].y = 0;
            m_Vertices[index3].x = maxX;
            m_Vertices[index3++].y = size.y;
            m_Vertices[index3].x = maxX;
            m_Vertices[index3++].y = 0;

            m_Colors[index4].r = 0;
            m_Colors[index4].g = 0;
            m_Colors[index4++].b = 0;
            m_Colors[index4].r = 1;
            m_Colors[index4].g = 1;
            m_Colors[index4++].b = 1;
        }

        // Create and assign the mesh
        Mesh mesh = m_MeshFilter.sharedMesh;
        // The mesh is created once and marked dynamic. Clearing it before assigning the arrays
        // lets the same mesh be refilled on every reuse.
        if (mesh == null)
        {
            m_MeshFilter.mesh = new Mesh();
            mesh = m_MeshFilter.sharedMesh;
            mesh.MarkDynamic();
        }

        mesh.Clear();
        mesh.vertices = m_Vertices;
        mesh.triangles = m_Indices;
        mesh.uv = m_UVs;
        mesh.colors = m_Colors;
        mesh.RecalculateBounds();
    }
}
