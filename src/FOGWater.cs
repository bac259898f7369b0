/*
 * Animates a low-poly ocean mesh. Awake builds a flat height map, has FOGMeshData turn it into the
 * mesh, and computes tangents once. Every few frames Update runs FlowHeightMap. It gives column 0
 * fresh Perlin noise and blends each other column toward its left neighbour's previous height, so
 * the waves travel toward higher column indices. The updated heights are then loaded into the
 * mesh.
 */
using UnityEngine;

/// <summary>
/// NOTE: This script edits the ocean to make it low poly, and moves the verteces according to perlin noise.
/// </summary>

[RequireComponent (typeof(MeshRenderer))]
[RequireComponent (typeof(MeshFilter))]
public class FOGWater : MonoBehaviour 
{
	//area
	public int m_worldWidth;
	public int m_worldHeight;
	public float m_scale;
	
	//waves
	public float m_waveHeight;
	
	//pattern
	public float m_patternRepeatTime;
	public float m_patternAggresivness;
	/// <summary>
	/// This is a frame gap, not a rate: Update refreshes once the counter exceeds it, so a value of
	/// 2 refreshes every third frame.
	/// </summary>
	public int m_FPS;

	[HideInInspector]
	public float xOrg;
	[HideInInspector]
	public float yOrg;
	[HideInInspector]
	public float[,] m_heightMap;

	/// <summary>
	/// At 0 each column copies its left neighbour's old height, a full one-column shift per
	/// refresh; at 1 each column keeps its own height.
	/// </summary>
	[Range(0.0f, 1.0f)]
	public float m_lerpValue;
	private int m_currentFPS;
	

	
	//water
	private Mesh m_mesh;
	private FOGMeshData m_meshData;
	
	#region Init
	private void Awake()
	{
		m_mesh = GetComponent<MeshFilter>().mesh;
		m_heightMap = GenerateHeightMap(m_worldWidth, m_worldHeight, m_scale);
		m_meshData = new FOGMeshData(m_worldWidth, m_worldHeight);
		m_meshData.InitializeComponents(m_heightMap, m_scale);
		m_meshData.UpdateMesh(m_mesh);
		TangentSolver(m_mesh);

	}
	
	
	/// <summary>
	/// Every entry is set to 0, so the water starts flat.
	/// </summary>
	private float[,] GenerateHeightMap(int width, int height, float scale)
	{
		float[,] returnArr = new float[width, height];
		for (int i = 0; i < width; i++)
		{
			for (int j = 0; j < height; j++)
			{
				float x = xOrg + Random.Range(0, 2) + (i / (float)width) * scale;
				float y = yOrg + Random.Range(0, 2) + (j / (float)height) * scale;
				
				returnArr[i, j] = 0;
			}   
		}
		return returnArr;
	}
	
	
	
	private float[,] FlowHeightMap(float[,] originalHeightMap, int width, int height, float scale)
	{
		
		float[,] returnArr = new float[width, height];
		for (int i = 0; i < width; i++)
		{
			for (int j = 0; j < height; j++)
			{
				if (i == 0)
				{
					

					// The noise sample is offset by a random amount up to 2×m_patternAggresivness,
					// plus j/height along the column; PerlinNoise returns about 0..1, so heights
					// run to about m_waveHeight.
					float x = xOrg + (Random.Range(0f, 2f*m_patternAggresivness)) + (i / (float)width);
					float y = yOrg + (Random.Range(0f, 2f*m_patternAggresivness)) + (j / (float)height);
					returnArr[i, j] = Mathf.PerlinNoise(x, y) * m_waveHeight;
					                                                                                                  
				}
				else
				{
					// Reading the previous map rather than returnArr makes each column move just
					// one step per refresh.
					returnArr[i, j] = Mathf.Lerp(originalHeightMap[i-1, j], originalHeightMap[i, j], 
					                             m_lerpValue);
				}
			}   
		}
		
		// The origins step by m_patternAggresivness and wrap to 0 once they reach
		// m_patternRepeatTime; with a step of 3 and a limit of 10 they go 0, 3, 6, 9, 12, then 0.
		xOrg = xOrg >= (m_patternRepeatTime) ? 0 : xOrg + m_patternAggresivness;
		yOrg = yOrg >= (m_patternRepeatTime) ? 0 : yOrg + m_patternAggresivness;

		return returnArr;
	}
	#endregion
	
	
	#region MovingWater
	private void Update()
	{
		if (m_currentFPS > m_FPS)
		{
			// Heights are computed first, then loaded as vertices, then uploaded, so the mesh
			// never shows a half-updated map.
			m_heightMap = FlowHeightMap(m_heightMap, m_worldWidth, m_worldHeight, m_scale);
			m_meshData.LoadVertices(m_heightMap, m_scale);
			m_meshData.UpdateMesh(m_mesh);
			m_currentFPS = 0;
		}
		
		m_currentFPS++;
		

	}
	/*
	 * Function is used to calculate the tangents thus lighting effects.
	 */
	void TangentSolver (Mesh theMesh) {
		// For each triangle, works out the direction in which the U and V texture coordinates grow
		// across it, and adds these to its three vertices. Each vertex's sum is then made
		// perpendicular to its normal. It runs once, from Awake, on the starting mesh.
		int vertexCount = theMesh.vertexCount;
		Vector3[] vertices = theMesh.vertices;
		Vector3[] normals = theMesh.normals;
		Vector2[] texcoords = theMesh.uv;
		int[] triangles = theMesh.triangles;
		int triangleCount = triangles.Length / 3;
		Vector4[] tangents = new Vector4[vertexCount];
		Vector3[] tan1 = new Vector3[vertexCount];
		Vector3[] tan2 = new Vector3[vertexCount];
		int tri = 0;
		for (int i = 0; i < (triangleCount); i++)
		{
			int i1 = triangles[tri];
			int i2 = triangles[tri + 1];
			int i3 = triangles[tri + 2];
			
			Vector3 v1 = vertices[i1];
			Vector3 v2 = vertices[i2];
			Vector3 v3 = vertices[i3];
			
			Vector2 w1 = texcoords[i1];
			Vector2 w2 = texcoords[i2];
			Vector2 w3 = texcoords[i3];
			
			float x1 = v2.x - v1.x;
			float x2 = v3.x - v1.x;
			float y1 = v2.y - v1.y;
			float y2 = v3.y - v1.y;
			float z1 = v2.z - v1.z;
			float z2 = v3.z - v1.z;
			
			float s1 = w2.x - w1.x;
			float s2 = w3.x - w1.x;
			float t1 = w2.y - w1.y;
			float t2 = w3.y - w1.y;
			
			// This is the inverse of the triangle's UV area term; a triangle with zero UV area
			// makes it infinite.
			float r = 1.0f / (s1 * t2 - s2 * t1);
			
			Vector3 sdir = new Vector3((t2 * x1 - t1 * x2) * r, (t2 * y1 - t1 * y2) * r, (t2 * z1 - t1 * z2) * r);
			Vector3 tdir = new Vector3((s1 * x2 - s2 * x1) * r, (s1 * y2 - s2 * y1) * r, (s1 * z2 - s2 * z1) * r);
			
			tan1[i1] = tan1[i1] + sdir;
			tan1[i2] = tan1[i2] + sdir;
			tan1[i3] = tan1[i3] + sdir;
			
			tan2[i1] = tan2[i1] + tdir;
			tan2[i2] = tan2[i2] + tdir;
			tan2[i3] = tan2[i3] + tdir;
			
			tri += 3;
		}
		
		for (int i = 0; i < vertexCount; ++i)
		{
			Vector3 n = normals[i];
			Vector3 t = tan1[i];
			
			// Makes t perpendicular to the normal and unit-length, as the tangent must be.
			Vector3.OrthoNormalize(ref n, ref t);
			tangents[i].x = t.x;
			tangents[i].y = t.y;
			tangents[i].z = t.z;
			// w is -1 when the cross-product bitangent points against the accumulated V direction,
			// which marks mirrored UVs.
			tangents[i].w = (Vector3.Dot(Vector3.Cross(n, t), tan2[i]) < 0.0f) ? -1.0f : 1.0f;
		}
		theMesh.tangents = tangents;
	}
	#endregion
}
