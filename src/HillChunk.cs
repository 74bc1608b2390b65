/*
 * Builds one chunk of a 2D hill from its keypoints as three meshes: the ground, a top-layer band
 * along the surface, and a shade strip above it. SetDistanceChunk sizes the vertex, UV, color and
 * index arrays through GenerateArrays. CreateRender resets the write counters, picks materials and
 * caches owner settings, then arms a step counter. Update sees that counter and runs
 * CreatingRenderer, which samples the curve, writes each slice through helperRenderAddSlice and
 * uploads the meshes over one or more frames before showing the renderers. OnMoveToPool hides
 * everything until the next build finishes.
 */
using System.Collections.Generic;
using UnityEngine;

public class HillChunk : MonoBehaviour
{
	void Awake()
	{
		m_Transform = GetComponent<Transform>();
		// Adds 30 zeroed placeholder keypoints; while rendering, NbKeypoints rather than the list
		// size limits how far sampling walks.
		AddKeypoints(30);
		m_MeshFilter = GetComponent<MeshFilter>();
	}

	public Transform GetTransform() { return m_Transform; }

	public Renderer RendererTopLayer
	{
		get { return m_RendererTopLayer; }
	}

	public void SetDistanceChunk(float dist)
	{
		// Example: dist 60 with NbSlicePerMeter 2 gives 30 segments; the arrays are rebuilt only
		// when this count changes.
		int nbsegments = Mathf.RoundToInt(dist / SlopeOwner.NbSlicePerMeter);
		if(nbsegments != m_NbSegmentsRenderer)
		{
			m_NbSegmentsRenderer = nbsegments;
			GenerateArrays();
		}
	}

	/// <summary>
	/// The -1 sentinel makes the first SetDistanceChunk call always allocate the arrays.
	/// </summary>
	int m_NbSegmentsRenderer= -1;

	public void GenerateArrays()
	{
		// Each slice has a top and a bottom vertex, and segments+1 slices close the strip, so 30
		// segments give 62 vertices.
		int nbvertices = (m_NbSegmentsRenderer+1)*2;
		m_Vertices = new Vector3[nbvertices];
		m_UVs = new Vector2[nbvertices];
		m_Colors = new Color[nbvertices];
		m_TopLayerVertices = new Vector3[nbvertices];
		m_TopLayerUVs = new Vector2[nbvertices];
		m_TopLayerUVsNoise = new Vector2[nbvertices];

		// In flat mode the shade is one fixed quad from y -5 up to ShadeAboveHeight across
		// DistanceChunk, whatever the segment count; otherwise per-slice arrays are filled later.
		if(SlopeOwner.bShadeAboveFlat)
		{
			m_ShadeAboveVertices = new Vector3[4];
			m_ShadeAboveUVs = new Vector2[4];
			m_IndicesShadeAboveFlat = new int[6];

			m_ShadeAboveVertices[0] = new Vector3(0,-5,0);
			m_ShadeAboveVertices[1] = new Vector3(SlopeOwner.DistanceChunk,-5,0);
			m_ShadeAboveVertices[2] = new Vector3(SlopeOwner.DistanceChunk,SlopeOwner.ShadeAboveHeight,0);
			m_ShadeAboveVertices[3] = new Vector3(0,SlopeOwner.ShadeAboveHeight,0);

			// v is 1 along the bottom edge and 0 along the top, and u stays 0.
			m_ShadeAboveUVs[0] = new Vector2(0,1);
			m_ShadeAboveUVs[1] = new Vector2(0,1);
			m_ShadeAboveUVs[2] = new Vector2(0,0);
			m_ShadeAboveUVs[3] = new Vector2(0,0);

			// Two triangles, 0-2-1 and 0-3-2, cover the quad.
			m_IndicesShadeAboveFlat[0] = 0;
			m_IndicesShadeAboveFlat[1] = 2;
			m_IndicesShadeAboveFlat[2] = 1;
			m_IndicesShadeAboveFlat[3] = 0;
			m_IndicesShadeAboveFlat[4] = 3;
			m_IndicesShadeAboveFlat[5] = 2;
		}
		else
		{
			m_ShadeAboveVertices = new Vector3[nbvertices];
			m_ShadeAboveUVs = new Vector2[nbvertices];
		}

		for(int i=0; i<nbvertices; ++i)
		{
			m_Vertices[i] = Vector3.zero;
			m_UVs[i] = Vector2.zero;
			m_Colors[i] = Color.white;


			m_TopLayerVertices[i] = Vector3.zero;
			m_TopLayerUVs[i] = Vector2.zero;
			m_TopLayerUVsNoise[i] = Vector2.zero;

			if(!SlopeOwner.bShadeAboveFlat)
			{
				m_ShadeAboveVertices[i] = Vector3.zero;
				m_ShadeAboveUVs[i] = Vector2.zero;
			}
		}

		// Six indices per segment make two triangles between consecutive slices.
		int nbindices = m_NbSegmentsRenderer*6;

		m_Indices = new int[nbindices];
		int index = 0;
		// Even indices are top vertices and odd ones bottom vertices; for i=2 this emits (2,1,0)
		// and (2,3,1).
		for(int i=2; i<nbvertices; i+=2)
		{
			m_Indices[index++] = i;
			m_Indices[index++] = i-1;
			m_Indices[index++] = i-2;

			m_Indices[index++] = i;
			m_Indices[index++] = i+1;
			m_Indices[index++] = i-1;
		}
	}

    public int NbKeypoints
    {
        get { return m_NbKeypoints; }
        set { m_NbKeypoints = value; }
    }

    public Slope SlopeOwner
    {
        get { return m_Slope; }
        set { m_Slope = value; }
    }

    public HillChunk NextHillChunk
    {
        get { return m_NextHillChunk; }
        set { m_NextHillChunk = value; }
    }

    public float OffsetFromFirstKeypoint
    {
        get { return m_OffsetFromFirstKeypoint; }
        set { m_OffsetFromFirstKeypoint = value; }
    }

    public float DistanceKeypoints
    {
        get { return m_DistanceKeypoints; }
        set { m_DistanceKeypoints = value; }
    }


    public List<SlopeKeypoint> getKeypoints()
    {
        return m_Keypoints;
    }

	// implementation for Culling in SlopeOwner
	public float GetBoundMaxX()
	{
		// The chunk's right edge is its local x plus the span its keypoints cover.
		return m_Transform.localPosition.x + m_DistanceKeypoints;
	}

	void Update()
	{
		// A non-negative step means a build is pending or partway done; -1 means idle.
		if(m_CreatingRendererCurrentStep >= 0)
		{
			CreatingRenderer();
		}
	}

	public void AddKeypoints(int nbKeypointsToAdd)
	{
		for(int i = 0; i < nbKeypointsToAdd; i++)
			m_Keypoints.Add(new SlopeKeypoint(Vector2.zero, 0, null));
	}

	float Modf(float a, float b)
	{
		// Floored modulo whose result takes the sign of b: Modf(-1, 3) = -1 - 3*floor(-0.33) = 2.
		return a - b * Mathf.Floor(a / b);
	}

	public void OnMoveFromPool()
	{
		enabled = true;
	}

	public void OnMoveToPool()
	{
		enabled = false;
		// The renderers stay off until a later build reaches its final step and enables them
		// again.
		m_RendererShadeAbove.enabled = false;
		m_RendererTopLayer.enabled = false;
		GetComponent<Renderer>().enabled = false;
	}

	public void CreateRender()
	{
		// With layers hidden, no build is armed and the renderers keep their current state.
		if(!SlopeOwner.bShowLayer)
			return;

		// Step 0 arms the build for the next Update. helperRenderAddSlice appends at these
		// counters, so each build must restart them at slot 0 or it would run past the arrays.
		m_CreatingRendererCurrentStep = 0;

		// force clear index
		m_IndexCreatingRenderer = 0;
		m_IndexVertices = 0;
		m_IndexUVs = 0;
		m_IndexUVsNoise = 0;
		m_IndexTopLayerVertices = 0;
		m_IndexTopLayerUVs = 0;
		m_IndexTopLayerUVsNoise = 0;
		m_IndexShadeAboveVertices = 0;
		m_IndexShadeAboveUVs = 0;


        SlopeOwner.SetSortingOrder(GetComponent<Renderer>());
        SlopeOwner.SetSortingOrder(m_RendererTopLayer);
        SlopeOwner.SetSortingOrder(m_RendererShadeAbove);

        if(SlopeOwner.IsMain())
        {
            // The main slope's ground reaches 70 units below the surface, other slopes 30.
            m_BottomDist = 70;
        }
        else
        {
            m_BottomDist = 30;
        }

        // All three materials come from the first keypoint's slopeParams.
        GetComponent<Renderer>().sharedMaterial = m_Keypoints[0].slopeParams.m_SharedMaterial;
		m_RendererTopLayer.sharedMaterial = m_Keypoints[0].slopeParams.m_SharedMaterialTopLayer;
		m_RendererShadeAbove.sharedMaterial = m_Keypoints[0].slopeParams.m_SharedMaterialShadeAbove;

		if(m_RendererTopLayer.sharedMaterial != null)
		{
			// The top layer takes the main material's tint.
			m_RendererTopLayer.sharedMaterial.color = GetComponent<Renderer>().sharedMaterial.color;

			// The band's v range is the sprite rect's yMax and yMin+5 pixels divided by the
			// texture height.
			m_InverseTopLayerTextureHeight = 1f/SlopeOwner.slopeParams.m_SpriteTopLayer.texture.height;
			m_SpriteTopLayerRectYminMax.x = SlopeOwner.slopeParams.m_SpriteTopLayer.rect.yMax;
			m_SpriteTopLayerRectYminMax.y = SlopeOwner.slopeParams.m_SpriteTopLayer.rect.yMin + 5;
		}

		// optimization, copy in chunk, for performance
		m_bShadeAboveFlat = SlopeOwner.bShadeAboveFlat;
		m_ShadeAboveHeight = SlopeOwner.ShadeAboveHeight;
		m_ChunkPosY = m_Transform.position.y;
		m_LastUVsX = SlopeOwner.LastUVsX;
	}

	void CreatingRenderer()
	{
		float timestarted = Time.realtimeSinceStartup;

		if(m_CreatingRendererCurrentStep <= 1)
        {
	        // Example: a span of 60 over 30 segments samples every 2 units.
	        float stepx = m_DistanceKeypoints/m_NbSegmentsRenderer;
	        // Sampling starts between keypoints 0 and 1; CreateRender reset the index to 0.
	        SlopeKeypoint pt0 = m_Keypoints[m_IndexCreatingRenderer];
	        SlopeKeypoint pt1 = m_Keypoints[++m_IndexCreatingRenderer];

			float pt0ptidist = pt1.position.x-pt0.position.x;
			float ymid = (pt0.position.y + pt1.position.y)*0.5f;
			float yrad = (pt0.position.y - pt1.position.y)*0.5f;
			Vector3 ptcurrent= Vector3.zero;

			// init chunk in case ptcurrent is behind first element
			ptcurrent.x = m_OffsetFromFirstKeypoint;

			// The inclusive bound gives segments+1 slices, matching the array size.
			for(int i=0; i<=m_NbSegmentsRenderer; ++i)
			{
				// find keypoints
				while(ptcurrent.x > pt1.position.x && (m_IndexCreatingRenderer+1) < NbKeypoints)
				{
					// The walk stops at the last keypoint counted by NbKeypoints, and samples past
					// it clamp to that point.
					pt0 = pt1;
        			pt1 = m_Keypoints[++m_IndexCreatingRenderer];

					pt0ptidist = pt1.position.x-pt0.position.x;
					ymid = (pt0.position.y + pt1.position.y)*0.5f;
					yrad = (pt0.position.y - pt1.position.y)*0.5f;
				}

				// interpolation
				float t = Mathf.Clamp01((ptcurrent.x-pt0.position.x)/pt0ptidist);
				// Cosine easing: t=0 gives pt0.y and t=1 gives pt1.y. Example: pt0.y 10 and pt1.y
				// 4 give ymid 7 and yrad 3, so t=0.5 gives 7.
				ptcurrent.y = ymid + yrad * Mathf.Cos(Mathf.PI * t);

				// restore position
				ptcurrent.x -= m_OffsetFromFirstKeypoint;
		
				// Slices are stored in chunk-local x starting at 0, so the offset is removed for
				// the write and restored before stepping.
				helperRenderAddSlice(ptcurrent);

				ptcurrent.x += m_OffsetFromFirstKeypoint;
				ptcurrent.x += stepx;
			}

			// All slices are written in a single frame; the mesh uploads follow as separate steps.
			m_CreatingRendererCurrentStep = 2;
        }

		// main mesh
		if(m_CreatingRendererCurrentStep == 2)
		{
			// Time is measured from the start of this call; once the budget is spent, the method
			// returns and Update resumes at this step next frame, so uploads spread over frames.
			if((Time.realtimeSinceStartup-timestarted) > 0.0001f)
				return;

			// The last u coordinate, back in world units, is handed to the owner so the next chunk's
			// texture continues without a seam.
			SlopeOwner.LastUVsX = m_UVs[m_UVs.Length-1].x / s_InverseTextureSize;

	        // Creation du mesh
	        if(m_Keypoints[0].slopeParams.m_SharedMaterial)
	        {
                // The existing mesh is reused; assigning a new one to mesh makes sharedMesh return
                // it.
                Mesh mesh = m_MeshFilter.sharedMesh;
                if(mesh == null)
				{
                    m_MeshFilter.mesh = new Mesh();
                    mesh = m_MeshFilter.sharedMesh;
				}

                // Clearing first keeps old triangles from pointing past a shorter new vertex
                // array.
                mesh.Clear();
                mesh.vertices = m_Vertices;
                mesh.triangles = m_Indices;
                mesh.uv = m_UVs;
                mesh.colors = m_Colors;
                mesh.RecalculateBounds();
	        }

			m_CreatingRendererCurrentStep = 5;
		}

		// Creation du mesh TopLayer
		if(m_CreatingRendererCurrentStep == 5)
		{
			if((Time.realtimeSinceStartup-timestarted) > 0.0001f)
				return;

			// The top layer is uploaded only when its thickness is positive.
			if(m_Keypoints[0].slopeParams.m_TopLayer > 0)
			{
                Mesh mesh = m_MeshFilterTopLayer.sharedMesh;
                if(mesh == null)
                {
                    m_MeshFilterTopLayer.mesh = new Mesh();
                    mesh = m_MeshFilterTopLayer.sharedMesh;
                }

                mesh.Clear();
                mesh.vertices = m_TopLayerVertices;
                mesh.triangles = m_Indices;
                mesh.uv = m_TopLayerUVs;
                mesh.uv2 = m_TopLayerUVsNoise;
                mesh.RecalculateBounds();
			}

			m_CreatingRendererCurrentStep = 6;
		}

		// Creation du mesh Shadeabove
		if(m_CreatingRendererCurrentStep == 6)
		{
			if((Time.realtimeSinceStartup-timestarted) > 0.0001f)
				return;

	        // Creation du mesh
            Mesh mesh = m_MeshFilterShadeAbove.sharedMesh;
            if(mesh == null)
            {
                m_MeshFilterShadeAbove.mesh = new Mesh();
                mesh = m_MeshFilterShadeAbove.sharedMesh;
            }

            mesh.Clear();
            mesh.vertices = m_ShadeAboveVertices;
            // The non-flat shade uses the same slice layout as the ground, so it shares the
            // ground's indices.
            mesh.triangles = m_bShadeAboveFlat ? m_IndicesShadeAboveFlat : m_Indices;
            mesh.uv = m_ShadeAboveUVs;
            mesh.RecalculateBounds();


			m_CreatingRendererCurrentStep = 7;
		}

		// The build ends here only after all steps ran, since the early returns skip it; this
		// marks it idle and shows the renderers.
		m_CreatingRendererCurrentStep = -1;
		GetComponent<Renderer>().enabled = true;
		m_RendererTopLayer.enabled = true;
		m_RendererShadeAbove.enabled = true;
	}
	/// <summary>
	/// Writes one slice as a vertex pair into the top layer, the shade (non-flat only) and the
	/// ground, with their UVs and colors, advancing each counter by 2.
	/// </summary>
	void helperRenderAddSlice(Vector3 pt0)
	{
        Vector3 pointBottom = pt0;
        // u continues from the owner's LastUVsX so textures join across chunks. Example: x 4 with
        // LastUVsX 6 gives 10, scaled to 0.78125.
        float uv = pointBottom.x + m_LastUVsX;
        float adjustedUVx = uv * s_InverseTextureSize;
        float thickness = m_Keypoints[0].slopeParams.m_TopLayer;

		// Top layer
		m_TopLayerVertices[m_IndexTopLayerVertices].x = pointBottom.x;
		m_TopLayerVertices[m_IndexTopLayerVertices++].y = pointBottom.y;
		m_TopLayerUVsNoise[m_IndexTopLayerUVsNoise].x = uv;
		// The noise v uses world height by adding the chunk's world y.
		m_TopLayerUVsNoise[m_IndexTopLayerUVsNoise++].y = pointBottom.y + m_ChunkPosY;

		// The shade and the ground start at the bottom of the top-layer band.
		pointBottom.y -= thickness;

		m_TopLayerVertices[m_IndexTopLayerVertices].x = pointBottom.x;
		m_TopLayerVertices[m_IndexTopLayerVertices++].y = pointBottom.y;
		m_TopLayerUVsNoise[m_IndexTopLayerUVsNoise].x = uv;
		m_TopLayerUVsNoise[m_IndexTopLayerUVsNoise++].y = pointBottom.y + m_ChunkPosY;

		m_TopLayerUVs[m_IndexTopLayerUVs].x = adjustedUVx;
		m_TopLayerUVs[m_IndexTopLayerUVs++].y = m_SpriteTopLayerRectYminMax.x * m_InverseTopLayerTextureHeight;
		m_TopLayerUVs[m_IndexTopLayerUVs].x = adjustedUVx;
		m_TopLayerUVs[m_IndexTopLayerUVs++].y = m_SpriteTopLayerRectYminMax.y * m_InverseTopLayerTextureHeight;

		// Shade above
		if(!m_bShadeAboveFlat)
		{
			m_ShadeAboveVertices[m_IndexShadeAboveVertices].x = pointBottom.x;
			// The shade runs from ShadeAboveHeight above the band bottom down to it.
			m_ShadeAboveVertices[m_IndexShadeAboveVertices++].y = pointBottom.y + m_ShadeAboveHeight;
			m_ShadeAboveVertices[m_IndexShadeAboveVertices].x = pointBottom.x;
			m_ShadeAboveVertices[m_IndexShadeAboveVertices++].y = pointBottom.y;

			m_ShadeAboveUVs[m_IndexShadeAboveUVs].x = 0;
			m_ShadeAboveUVs[m_IndexShadeAboveUVs++].y = 0;
			m_ShadeAboveUVs[m_IndexShadeAboveUVs].x = 0;
			m_ShadeAboveUVs[m_IndexShadeAboveUVs++].y = 1;
		}

        // Vertice du sol
        m_Vertices[m_IndexVertices].x = pointBottom.x;
        m_Vertices[m_IndexVertices++].y = pointBottom.y;
        // This puts the ground bottom m_BottomDist below the original surface. Example: surface 5
        // and thickness 1 give 4 - 30 + 1 = -25.
        float yspace = pointBottom.y - m_BottomDist + thickness;

        // Vertice de la terre
        m_Vertices[m_IndexVertices].x = pointBottom.x;
        m_Vertices[m_IndexVertices++].y = yspace;

        // uvs sur les vertices

        m_Colors[m_IndexUVsNoise].r = 1;
        m_Colors[m_IndexUVsNoise].g = 1;
        m_Colors[m_IndexUVsNoise++].b = 1;
        m_Colors[m_IndexUVsNoise].r = 0.25f;
        m_Colors[m_IndexUVsNoise].g = 0.25f;
        m_Colors[m_IndexUVsNoise++].b = 0.25f;

        m_UVs[m_IndexUVs].x = adjustedUVx;        // pt0 bottom uv
        m_UVs[m_IndexUVs++].y = 1f;
        m_UVs[m_IndexUVs].x = adjustedUVx;    // pt1 bottom uv
        // v at the bottom equals the ground height (m_BottomDist - thickness, e.g. 29), so the
        // texture tiles vertically.
        m_UVs[m_IndexUVs++].y = Mathf.Abs(pointBottom.y - yspace);
    }
    private float m_InverseTopLayerTextureHeight = 1;
    private Vector2 m_SpriteTopLayerRectYminMax= Vector2.zero;

	// slopeowner params that must be copied in chunk, in create renderer, for performance
    private float m_BottomDist = 30f;
    private float m_ShadeAboveHeight = 10;

    private List<SlopeKeypoint> m_Keypoints= new List<SlopeKeypoint>(50);
	/// <summary>
	/// Static, so every chunk uses one world-to-u scale.
	/// </summary>
	private static float s_InverseTextureSize = 0.078125f;
	private Vector3[] m_Vertices;
	private Vector2[] m_UVs;
	private Color[] m_Colors;
	private int[] m_Indices;
	private int[] m_IndicesShadeAboveFlat;

	// Top layer
	private Vector3[] m_TopLayerVertices;
	private Vector2[] m_TopLayerUVs;
	private Vector2[] m_TopLayerUVsNoise;

	// Shade above
	private Vector3[] m_ShadeAboveVertices;
	private Vector2[] m_ShadeAboveUVs;

	private MeshFilter m_MeshFilter;
	public MeshFilter m_MeshFilterTopLayer;
	public Renderer m_RendererTopLayer;
	public MeshFilter m_MeshFilterShadeAbove;
	public Renderer m_RendererShadeAbove;

    private Transform m_Transform;

    private int m_NbKeypoints;

	/// <summary>
	/// -1 is idle, 0 starts sampling, and 2, 5 and 6 are the ground, top-layer and shade uploads.
	/// </summary>
	int m_CreatingRendererCurrentStep= -1;
    private int m_IndexCreatingRenderer;
    private int m_IndexVertices;
    private int m_IndexUVs;
    private int m_IndexUVsNoise;
    private int m_IndexTopLayerVertices;
	private int m_IndexTopLayerUVs;
    private int m_IndexTopLayerUVsNoise;
    private int m_IndexShadeAboveVertices;
    private int m_IndexShadeAboveUVs;


    // Distance entree des keypoints
    private float m_OffsetFromFirstKeypoint;
    private float m_DistanceKeypoints;

    private Slope m_Slope;

    private HillChunk m_NextHillChunk;

	float m_ChunkPosY;
	float m_LastUVsX;
	bool m_bShadeAboveFlat;
}
