using UnityEngine;

/// <summary>
/// Switches a Standard shader material's rendering mode the way the material inspector does.
/// </summary>
public static class StandardShaderUtils
{
    public enum BlendMode
    {
        Opaque
    }

    public static void ChangeRenderMode(Material standardShaderMaterial, BlendMode blendMode)
    {
        switch (blendMode)
        {
            case BlendMode.Opaque:
                // Source one, destination zero: the colour replaces what is behind it.
                standardShaderMaterial.SetInt("_SrcBlend", 1);
                standardShaderMaterial.SetInt("_DstBlend", 0);
                standardShaderMaterial.SetInt("_ZWrite", 1);
                standardShaderMaterial.DisableKeyword("_ALPHATEST_ON");
                standardShaderMaterial.DisableKeyword("_ALPHABLEND_ON");
                standardShaderMaterial.DisableKeyword("_ALPHAPREMULTIPLY_ON");
                // -1 hands the queue back to the shader's own, the geometry queue for opaque.
                standardShaderMaterial.renderQueue = -1;
                break;
        }
    }
}
