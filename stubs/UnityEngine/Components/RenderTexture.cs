// Stand-in for Unity's render targets and blits (UnityEngine.RenderTexture, Graphics): sizes only, no pixels.
namespace UnityEngine
{
	public class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }

		public static RenderTexture GetTemporary(int width, int height, int depth) => new RenderTexture(width, height, depth);
		public static void ReleaseTemporary(RenderTexture rt) { }
		public static RenderTexture active { get; set; }
	}

	public static class Graphics
	{
		/// <summary>
		/// Both blits copy no pixels, unlike Unity's, which draw source into dest.
		/// </summary>
		public static void Blit(Texture source, RenderTexture dest) { }
		public static void BlitMultiTap(Texture source, RenderTexture dest, Material mat, params Vector2[] offsets) { }
	}
}
