/*
 * Captures the scene camera into a downsampled render texture, blurs it in place with alternating
 * vertical and horizontal shader passes, and shows the result on the child UITexture
 * "Texture_Blur", which is stretched over the UI root. Awake must run before Blur, because it
 * looks up that child and allocates the render texture that every later call reuses. The public
 * Blur hides the texture, captures and blurs the frame, assigns the texture and then fires the
 * stored callback. Show reveals the texture, and OnDestroy drops the render texture.
 */
using System;
using UnityEngine;

public class BlurBackground : MonoBehaviour
{
    public delegate void BlurComplete(object obj);
    private Transform m_tfTextureBlur = null;
    private BlurComplete m_delegateBlurComplete = null;
    private object m_param = null;

    #region Unity Editor
    [Range(0, 5)]
    public int downsample = 1;
    [Range(0, 50)]
    public float blurSize;
    [Range(1, 4)]
    public int blurIterations = 2;
    RenderTexture m_renderTexture = null;

    public Shader blurShader;

    private Material m_blurMaterial;
    protected Material blurMaterial
    {
        get
        {
            // Created lazily on first use from blurShader. HideAndDontSave keeps the material out
            // of the hierarchy and out of saved scenes.
            if (m_blurMaterial == null)
            {
                m_blurMaterial = new Material(blurShader);
                m_blurMaterial.hideFlags = HideFlags.HideAndDontSave;
            }
            return m_blurMaterial;
        }
    }
    #endregion

    void Awake()
    {
        GameObject goUIRoot = GameObject.Find("UI Root");

        // Transform.Find without a slash only searches direct children, so the texture must sit
        // directly under this object.
        m_tfTextureBlur = this.gameObject.transform.Find("Texture_Blur");

        if (m_tfTextureBlur != null && goUIRoot != null)
        {
            UITexture buigTexture = m_tfTextureBlur.gameObject.GetComponent<UITexture>();
            // Zero offsets on all four anchors make the texture fill the UI root exactly.
            buigTexture.SetAnchor(goUIRoot, 0, 0, 0, 0);

        }

        // Each right shift halves the size. For example, a 1280x720 screen with downsample 1 gives
        // 640x360. The size is fixed here, so later screen-size changes are not picked up.
        m_renderTexture = RenderTexture.GetTemporary(Screen.width >> downsample, Screen.height >> downsample, 24);
    }


    public void Blur(BlurComplete blurCompleteCallBack, object param)
    {
        m_delegateBlurComplete = blurCompleteCallBack;
        m_param = param;


        // Kept hidden until Show is called.
        m_tfTextureBlur.gameObject.SetActive(false);

        Blur();
    }

    /// <summary>
    /// 截图
    /// </summary>
    private void Blur()
    {
        // If no object named "Camera" exists, Find returns null and the next line throws.
        GameObject goCamera = GameObject.Find("Camera");
        Camera backCamera = goCamera.GetComponent<Camera>();

        // The render is redirected into the texture and then restored to the screen, so the camera
        // goes back to normal drawing afterwards.
        backCamera.targetTexture = m_renderTexture;
        backCamera.Render();//截图
        backCamera.targetTexture = null;

        RenderTexture.active = null;
        // The passes write the blurred result back into the texture passed in.
        Blur(m_renderTexture);

        UITexture blurTexture = m_tfTextureBlur.gameObject.GetComponent<UITexture>();
        blurTexture.mainTexture = m_renderTexture;

        if (m_delegateBlurComplete != null)
            m_delegateBlurComplete(m_param);

    }

    public void Blur(RenderTexture cameraRenderTexture)
    {
        // widthMod is 1/2^downsample. For example, downsample 1 gives 0.5, so a blurSize of 4
        // gives a spread of 2 at the reduced resolution.
        float widthMod = 1.0f / (1.0f * (1 << (downsample)));
        RenderTexture source = cameraRenderTexture;

        blurMaterial.SetVector("_Parameter", new Vector4(blurSize * widthMod, -blurSize * widthMod, 0.0f, 0.0f));
        for (int i = 0; i < blurIterations; i++)
        {
            float iterationOffs = (i * 1.0f);
            // Each iteration widens the spread by its index. With a spread of 2 and two
            // iterations, the values are (2,-2) and then (3,-3).
            blurMaterial.SetVector("_Parameter", new Vector4(blurSize * widthMod + iterationOffs, -blurSize * widthMod - iterationOffs, 0.0f, 0.0f));

            // vertical blur
            RenderTexture rt = RenderTexture.GetTemporary(cameraRenderTexture.width, cameraRenderTexture.height, 24);
            rt.filterMode = FilterMode.Bilinear;
            // Shader pass 1 runs the vertical blur. The previous texture is released only if it is
            // a temporary, never the caller's source texture.
            Graphics.Blit(cameraRenderTexture, rt, blurMaterial, 1);
            if (cameraRenderTexture != source)
                RenderTexture.ReleaseTemporary(cameraRenderTexture);
            cameraRenderTexture = rt;

            // horizontal blur
            rt = RenderTexture.GetTemporary(cameraRenderTexture.width, cameraRenderTexture.height, 24);
            rt.filterMode = FilterMode.Bilinear;
            // The previous texture here is always the vertical-pass temporary, so it is released
            // unconditionally.
            Graphics.Blit(cameraRenderTexture, rt, blurMaterial, 2);
            RenderTexture.ReleaseTemporary(cameraRenderTexture);
            cameraRenderTexture = rt;
        }
        // When at least one iteration ran, the result is copied back into source and the last
        // temporary is freed. This is how the blur lands in the texture the caller passed in.
        if (cameraRenderTexture != source)
        {
            Graphics.Blit(cameraRenderTexture, source);
            RenderTexture.ReleaseTemporary(cameraRenderTexture);
        }
    }

    public void Show()
    {
        m_tfTextureBlur.gameObject.SetActive(true);
    }

    /// <summary>
    /// Unlike Show, this deactivates the whole object rather than only the blur texture.
    /// </summary>
    public void Hide()
    {
        gameObject.SetActive(false);
    }

    void OnDestroy()
    {
        if (m_renderTexture != null)
        {
            Destroy(m_renderTexture);
            m_renderTexture = null;
        }
    }

}
