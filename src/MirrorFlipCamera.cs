/*
 * Mirrors the camera image horizontally by scaling the projection's x axis by -1 before culling.
 * It inverts triangle culling only during its own render, so mirrored faces still draw.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
public class MirrorFlipCamera : MonoBehaviour
{
    private Camera camera;
    public bool flipHorizontal;
 
    void Awake()
    {
        camera = GetComponent<Camera>();
    }
 
    void OnPreCull()
    {
        camera.ResetWorldToCameraMatrix();
        camera.ResetProjectionMatrix();

        Vector3 scale = new Vector3(flipHorizontal ? -1 : 1, 1, 1);
        camera.projectionMatrix = camera.projectionMatrix * Matrix4x4.Scale(scale);
    }
 
    void OnPreRender()
    {
        GL.invertCulling = flipHorizontal;
    }
 
    void OnPostRender()
    {
        GL.invertCulling = false;
    }
}
