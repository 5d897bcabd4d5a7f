using UnityEngine;

public static class RenderTextureHelper
{
    /// <summary>
    /// Clears the texture to transparent black, so a stopped video leaves no last frame behind.
    /// </summary>
    public static void ClearRenderTexture(RenderTexture renderTexture)
    {
        RenderTexture previous = RenderTexture.active;
        RenderTexture.active = renderTexture;
        GL.Clear(true, true, Color.clear);
        RenderTexture.active = previous;
    }
}
