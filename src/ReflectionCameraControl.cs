 /*
  * Inverts backface culling while this camera renders and restores it afterwards and on destroy.
  */
 using UnityEngine;

public class ReflectionCameraControl : MonoBehaviour
{

    void OnPreRender() {
        GL.SetRevertBackfacing( true );
    }
    void OnPostRender() {
        // Set after rendering, so the texture takes effect from the next frame.
        GetComponent<Camera>().targetTexture = MirrorReflection.m_ReflectionTexture;
        GL.SetRevertBackfacing( false ); // return to original rendering for Unity
    }

    void OnDestroy()
    {
        GL.SetRevertBackfacing(false);
    }
}
