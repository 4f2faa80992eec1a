/*
 * Each frame the camera renders is copied to the output through the PostEffect material.
 */
using UnityEngine;

public class PostFilter : MonoBehaviour
{
    [Tooltip("FullScreen Post Effect")]
    public Material PostEffect;

    public void OnRenderImage(RenderTexture src, RenderTexture dest)
    {
        Graphics.Blit(src, dest, PostEffect);
    }
}
