/*
 * Builds a shareable score image. The latest score arrives through onScoreUpdated. ShowAndCapture
 * writes it into the label, then renders the background camera and the overlay camera into one
 * temporary screen-sized render texture. GetLastScreenshot must come afterward. On its first call
 * after a capture it copies those pixels into a reused texture and frees the render texture. Later
 * calls return the cached texture until the next capture.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShareView : SingletonMB<ShareView>
{
    public Text m_ScoreText;

    private Camera m_OverlayCamera;
	private Camera m_BackgroundCamera;
	private RenderTexture m_RenderTexture;

    private Texture2D m_Texture;
    private int m_LastScore;
    private bool m_Baked;

    private bool m_ScreenshotFlag;

    private void Awake()
    {
        m_OverlayCamera = GameObject.FindGameObjectWithTag("ShareCamera").GetComponent<Camera>();
        // Disabled so the overlay camera draws only on the explicit Render call in ShowAndCapture.
        m_OverlayCamera.enabled = false;

        m_BackgroundCamera = GameObject.FindGameObjectWithTag("BackgroundCamera").GetComponent<Camera>();
    }

    private void Start()
    {
        GameManager.Instance.onScoreUpdated += UpdateScore;
        // Sized to the screen at Start, with RGB24 (no alpha) and no mipmaps; it is reused for
        // every capture.
        m_Texture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
    }

    private void UpdateScore(int score) => m_LastScore = score;

    public void ShowAndCapture()
    {
        m_ScoreText.text = string.Format("Score:\u00A0{0}", m_LastScore);
        // Cleared so a later capture shows 0 unless a new score arrives.
        m_LastScore = 0;
        m_RenderTexture = RenderTexture.GetTemporary(Screen.width, Screen.height);
        m_Baked = false;

        m_BackgroundCamera.targetTexture = m_RenderTexture;
        // The background is rendered first so the overlay draws on top of it in the same target.
        m_BackgroundCamera.Render();
        m_OverlayCamera.targetTexture = m_RenderTexture;
		m_OverlayCamera.Render();
        m_BackgroundCamera.targetTexture = null;
        m_OverlayCamera.targetTexture = null;
    }

    public Texture2D GetLastScreenshot()
    {
        if (!m_Baked)
        {
            // ReadPixels reads from the active render texture, so the capture is made active
            // briefly and the previous one is restored afterward.
            RenderTexture active = RenderTexture.active;
            RenderTexture.active = m_RenderTexture;
            m_Texture.ReadPixels(new Rect(0, 0, m_Texture.width, m_Texture.height), 0, 0);
            m_Texture.Apply();
            RenderTexture.active = active;
            ReleaseRT();
            m_Baked = true;
            m_ScreenshotFlag = true;
        }

        return m_Texture;
    }

    public void ReleaseRT()
    {
        if (m_RenderTexture != null)
        {
            RenderTexture.ReleaseTemporary(m_RenderTexture);
        }

        m_RenderTexture = null;
    }
}
