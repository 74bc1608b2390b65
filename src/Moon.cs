/*
 * Builds a flat, centred grid mesh for the moon on wake. Each frame it then sets the shader's
 * full-moon coefficient from time-run progress and keeps the moon sized and placed relative to the
 * camera's right bound.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using TouchControlsKit;

public class Moon : MonoBehaviour
{		
	Renderer m_Renderer;

	public float m_Size = 6.0f;
	public float m_DistanceFromLeft = 3.0f;
	
	
	void Awake()
	{
    	m_Renderer = GetComponent<Renderer>();

    	// build a grid to show the patch

    	List<Vector3> l_Vertices 	= new List<Vector3>();
		List<Vector2> l_UV			= new List<Vector2>();
		List<int> 	 l_Triangles 	= new List<int>();

		// 20 cells per side gives 21 by 21 vertices; l_X is one cell width (0.05) and l_Move (0.5)
		// centres the grid so positions run from -0.5 to 0.5.
		int l_Elements	= 20;
		float l_X		= 1.0f / l_Elements;
		float l_Move	= l_X * l_Elements * 0.5f;


		for( int y=0 ; y <= l_Elements ; y++ )
		{
			float l_PositionY 	= (y * l_X) - l_Move;
			float l_UsingY		= Mathf.Clamp01( y / (l_Elements*1.0f) );

			for( int x=0 ; x<= l_Elements ; x++ )
			{
				float l_PositionX = (x * l_X) - l_Move;

				l_Vertices.Add( new Vector3( l_PositionX, l_PositionY, 0.0f ) );
				l_UV.Add( new Vector2( Mathf.Clamp01( x / (l_Elements*1.0f) ), l_UsingY) );
			}
		}

		int l_Width = l_Elements + 1;

		for( int y=1 ; y <= l_Elements ; y++ )
		{
			for( int x=1 ; x <= l_Elements ; x++ )
			{
				// This is the index of a cell's upper-right vertex in the row-major vertex list.
				// With width 21, cell y=1, x=1 gives 22, and its two triangles use 22,1,21 and
				// 21,1,0.
				int l_Position = (y * l_Width) + x;

				l_Triangles.Add(l_Position );
				l_Triangles.Add(l_Position - l_Width );
				l_Triangles.Add(l_Position - 1);
								
				l_Triangles.Add(l_Position - 1);
				l_Triangles.Add(l_Position - l_Width);
				l_Triangles.Add(l_Position - l_Width - 1);
			}
		}
		

		// apply mesh

		MeshFilter l_MeshFilter = GetComponent<MeshFilter>();
		Mesh l_TempMesh 		= l_MeshFilter.sharedMesh;

		// A mesh is created when the filter has none, so Clear and the assignments below have a
		// target.
		if( l_TempMesh == null )
		{
			l_MeshFilter.mesh	= new Mesh();
			l_TempMesh 			= l_MeshFilter.sharedMesh;
		}

		l_TempMesh.Clear();

		l_TempMesh.vertices		= l_Vertices.ToArray();
		l_TempMesh.triangles	= l_Triangles.ToArray();
		l_TempMesh.uv			= l_UV.ToArray();

		l_TempMesh.RecalculateNormals();
		l_TempMesh.RecalculateBounds();
	}	

	void LateUpdate()
	{
		GMTimeRun l_TimeRunMode = GameModeManager.Singleton.CurrentGameMode as GMTimeRun;

        if( l_TimeRunMode )
        {
            // The coefficient never drops below 0.4, which is also the value used outside time-run
            // mode.
            m_Renderer.sharedMaterial.SetFloat("_FullMoonCoef", Mathf.Max(0.4f, l_TimeRunMode.GetPercentGameCompletion()));
        }
        else
        {
            m_Renderer.sharedMaterial.SetFloat("_FullMoonCoef", 0.4f);
        }

        // With orthographic size 10 and m_Size 6 the scale is 6, and x becomes the screen's max X
        // minus 3 minus 10/3, so the right edge sits orthoSize/m_DistanceFromLeft in from that
        // bound.
        float l_Scale = ( ( Camera.main.orthographicSize / 10.0f ) ) * m_Size;

        Vector3 l_Poz = transform.position;
        l_Poz.x = GameCamera.Singleton.BoundScreenMaxX - ( l_Scale * 0.5f ) - ( Camera.main.orthographicSize/m_DistanceFromLeft);

        transform.parent.position = l_Poz;

        Vector3 l_NewScale = transform.localScale;       
        l_NewScale.x = l_Scale;
        l_NewScale.y = l_Scale;        

        transform.localScale = l_NewScale;
	}
}       
