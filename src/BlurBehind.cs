/*
 * Blurs the camera image and keeps a CPU-side copy of the result. Start disables the component
 * when image effects or the shader are unsupported. OnRenderImage downsamples the frame to quarter
 * size, then runs `iterations` four-tap cone passes whose tap offset widens on each pass. The
 * result goes to the destination and is read back into myTexture2D.
 */
using UnityEngine;
using UnityEngine.UI;
 
public class BlurBehind : MonoBehaviour {
	
	public RawImage img;
	public Shader blurShader;
	
	/// <summary>
	/// Number of cone passes after the downsample; 0 leaves only the downsampled image.
	/// </summary>
	[Range(0, 10)]
	public int iterations = 3;
	
	[Range(0, 1)]
	public float blurSpread = 0.6f;
	public Texture2D myTexture2D;

	// Use this for initialization
	void Start () {
		if (!SystemInfo.supportsImageEffects) {
			enabled = false;
			return;
		}
		
		if (!blurShader || !material.shader.isSupported) {
			enabled = false;
			return;
		}
	}
	
	// Update is called once per frame
	void Update () {
	 
	}
	
	/// <summary>
	/// Static, so one material is shared by every BlurBehind; it is built from the shader of
	/// whichever instance first reads `material`.
	/// </summary>
	static Material m_Material = null;
 
	protected Material material
		{ 
		get {
			if (m_Material == null) {
				m_Material = new Material(blurShader);
				m_Material.hideFlags = HideFlags.DontSave; 
			}
			return m_Material;
		}
	}

    void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
    	Debug.Log("render");
        RenderTexture currentTempTexture;
 
        // Integer division truncates, e.g. a 1920x1080 source gives a 480x270 buffer.
        currentTempTexture = RenderTexture.GetTemporary(source.width/4, source.height/4, 0);
 
        
        DownSample4x(source, currentTempTexture); //Quarter res is a good start
 
 
        // Each pass renders into a fresh temporary and releases the previous one, so only one
        // buffer is held between passes.
        for(int i = 0; i < iterations; i++)
        {
            RenderTexture rt2 = RenderTexture.GetTemporary (source.width/4, source.height/4, 0);
			FourTapCone (currentTempTexture, rt2, i);
			RenderTexture.ReleaseTemporary (currentTempTexture);
			currentTempTexture = rt2;
        }
 
		Graphics.Blit(currentTempTexture, destination);
		// The readback texture is reallocated only when missing or when the blurred size changes.
		if (myTexture2D == null || myTexture2D.width != currentTempTexture.width || myTexture2D.height != currentTempTexture.height)
		{
			if (myTexture2D != null)
				Destroy(myTexture2D);
			myTexture2D = new Texture2D(currentTempTexture.width, currentTempTexture.height);
		}
		// ReadPixels copies from the active render target, so the blurred texture is made active
		// for the read and the previous target is restored afterwards.
		RenderTexture previousActive = RenderTexture.active;
		RenderTexture.active = currentTempTexture;
		myTexture2D.ReadPixels(new Rect(0, 0, currentTempTexture.width, currentTempTexture.height),0 ,0);
		RenderTexture.active = previousActive;
		myTexture2D.Apply();
        RenderTexture.ReleaseTemporary(currentTempTexture);   
    }

	public void FourTapCone (RenderTexture source, RenderTexture dest, int iteration)
	{
		// With blurSpread 0.6, the offsets are 0.5, 1.1 and 1.7 for passes 0, 1 and 2, so later
		// passes sample wider.
		float off = 0.5f + iteration*blurSpread;        
		Graphics.BlitMultiTap (source, dest, material,
			new Vector2( -off, -off),
			new Vector2( -off,  off),
			new Vector2(  off,  off),
			new Vector2(  off, -off)
		);
	}
 
    void DownSample4x (RenderTexture source, RenderTexture dest)
    {
        // A fixed offset of 1 places the four taps on the diagonal neighbours while shrinking.
        float off = 1.0f;
        Graphics.BlitMultiTap (source, dest, material,
            new Vector2( -off, -off),
            new Vector2( -off,  off),
            new Vector2(  off,  off),
            new Vector2(  off, -off)
        );            
    }
}
