using UnityEngine;

public class PostFilter : MonoBehaviour
{
    [Tooltip("FullScreen Post Effect")]
    public Material PostEffect;

    /// <summary>
    /// The method body is empty, so PostEffect is never applied here.
    /// </summary>
    public void OnRenderImage(RenderTexture src, RenderTexture dest)
    {
    }
}
