using UnityEngine;

/// <summary>
/// The water's grid mesh: one vertex per height map cell, spaced by the scale and centred on its
/// object, with uvs over the whole grid, normals and two triangles per cell.
/// </summary>
public class FOGMeshData
{
    private readonly int m_width;
    private readonly int m_height;

    private Vector3[] m_vertices;
    private Vector2[] m_uvs;
    private Vector3[] m_normals;
    private int[] m_triangles;

    public FOGMeshData(int width, int height)
    {
        m_width = width;
        m_height = height;
    }

    /// <summary>
    /// Builds the vertices, uvs, normals and triangles.
    /// </summary>
    public void InitializeComponents(float[,] heightMap, float scale)
    {
        m_vertices = new Vector3[m_width * m_height];
        m_uvs = new Vector2[m_width * m_height];
        m_normals = new Vector3[m_width * m_height];
        m_triangles = new int[(m_width - 1) * (m_height - 1) * 6];

        for (int i = 0; i < m_width; i++)
        {
            for (int j = 0; j < m_height; j++)
            {
                m_uvs[Index(i, j)] = new Vector2(i / (float)(m_width - 1), j / (float)(m_height - 1));
            }
        }

        int t = 0;
        for (int i = 0; i < m_width - 1; i++)
        {
            for (int j = 0; j < m_height - 1; j++)
            {
                m_triangles[t] = Index(i, j);
                m_triangles[t + 1] = Index(i, j + 1);
                m_triangles[t + 2] = Index(i + 1, j + 1);
                m_triangles[t + 3] = Index(i, j);
                m_triangles[t + 4] = Index(i + 1, j + 1);
                m_triangles[t + 5] = Index(i + 1, j);
                t += 6;
            }
        }

        LoadVertices(heightMap, scale);
    }

    /// <summary>
    /// Places the vertices at the height map's heights and works out their normals.
    /// </summary>
    public void LoadVertices(float[,] heightMap, float scale)
    {
        for (int i = 0; i < m_width; i++)
        {
            for (int j = 0; j < m_height; j++)
            {
                m_vertices[Index(i, j)] = new Vector3((i - (m_width - 1) * 0.5f) * scale, heightMap[i, j], (j - (m_height - 1) * 0.5f) * scale);
            }
        }

        for (int i = 0; i < m_width; i++)
        {
            for (int j = 0; j < m_height; j++)
            {
                // The slope between the neighbours on each side (or the cell itself at the edges).
                float dx = heightMap[Mathf.Min(i + 1, m_width - 1), j] - heightMap[Mathf.Max(i - 1, 0), j];
                float dz = heightMap[i, Mathf.Min(j + 1, m_height - 1)] - heightMap[i, Mathf.Max(j - 1, 0)];
                m_normals[Index(i, j)] = new Vector3(-dx, 2f * scale, -dz).normalized;
            }
        }
    }

    /// <summary>
    /// Copies the current data into the mesh.
    /// </summary>
    public void UpdateMesh(Mesh mesh)
    {
        mesh.vertices = m_vertices;
        mesh.uv = m_uvs;
        mesh.normals = m_normals;
        mesh.triangles = m_triangles;
        mesh.RecalculateBounds();
    }

    private int Index(int i, int j)
    {
        return i * m_height + j;
    }
}
