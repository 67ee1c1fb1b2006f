/*
 * Declares progress callbacks, tiling treatment choices and the TextureBlender interface. Its
 * methods match a shader name, adjust pixel colors per shader property, compare and copy
 * non-texture material properties, and supply a color when a material lacks a texture.
 */
using UnityEngine;

namespace DigitalOpus.MB.Core
{
    public delegate void ProgressUpdateDelegate(string msg, float progress);
    /// <summary>
    /// Same arguments as ProgressUpdateDelegate, but returns a bool.
    /// </summary>
    public delegate bool ProgressUpdateCancelableDelegate(string msg, float progress);

    public enum MB_TextureTilingTreatment
    {
        none,
        considerUVs,
        edgeToEdgeX,
        edgeToEdgeY,
        edgeToEdgeXY,
        unknown
    }

    public interface TextureBlender
    {
        bool DoesShaderNameMatch(string shaderName);
        void OnBeforeTintTexture(Material sourceMat, string shaderTexturePropertyName);
        Color OnBlendTexturePixel(string shaderPropertyName, Color pixelColor);
        bool NonTexturePropertiesAreEqual(Material a, Material b);
        void SetNonTexturePropertyValuesOnResultMaterial(Material resultMaterial);
        Color GetColorIfNoTexture(Material m, ShaderTextureProperty texPropertyName);
    }
}
