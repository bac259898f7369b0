using UnityEngine;

/// <summary>
/// Makes the texture that the water's reflection camera renders into.
/// </summary>
public class MirrorReflection : MonoBehaviour
{
    public static RenderTexture m_ReflectionTexture;

    public int m_TextureSize = 256;

    void OnEnable()
    {
        if (m_ReflectionTexture == null || m_ReflectionTexture.width != m_TextureSize)
        {
            m_ReflectionTexture = new RenderTexture(m_TextureSize, m_TextureSize, 16);
            m_ReflectionTexture.name = "__MirrorReflection" + GetInstanceID();
        }
    }
}
