/*
 * Opens store, social and web pages, and shares the score with the last captured screenshot.
 * Social pages first try the native app link. If the app did not lose focus within one frame, the
 * web page opens instead. The store link is built from the app identifier and cached.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Handles the rate, share, and other virality functions.
/// </summary>
public class ViralityManager : SingletonMB<ViralityManager>
{
    public string iTunesUrl = string.Empty;

    private bool m_WasAppPaused = false;
    private bool m_IsSharing = false;
    private string m_ScreenFilePath;
    private string m_PlayStoreUrl;

    private void OnApplicationFocus(bool focus)
    {
        if(!focus)
        {
            // Losing focus after OpenURL is taken as the sign that a native app handled the link.
            m_WasAppPaused = true;
        }
    }

    public void OpenURLWithApp(string url, string fallbackUrl)
    {
        // The flag is cleared before opening, so only a focus loss caused by this call suppresses
        // the fallback.
        m_WasAppPaused = false;
        Application.OpenURL(url);
        StartCoroutine(OpenWithBrowser(fallbackUrl));
    }

    private IEnumerator OpenWithBrowser(string url)
    {
        // Waiting one frame gives the platform time to switch apps before the fallback decision.
        yield return null;
        
        if (!m_WasAppPaused)
        {
            Application.OpenURL(url);
        }
    }

    public void Rate()
    {
        Application.OpenURL(GetPlayStoreUrl());
    }

    public void Share(int score)
    {
        if(m_IsSharing)
        {
            return;
        }

        m_IsSharing = true;

        string appName = Application.productName;
        string templateString = LocalizationManager.Instance.GetLocalizedString(LocalizationKey.Common_ShareText);
        string shareText = string.Empty;
        // An empty template leaves the share text empty, and the image is still shared.
        if (!string.IsNullOrEmpty(templateString))
        {
            string applicationLink = GetPlayStoreUrl();
            // The template fills {0} with the score, and the appended {1} becomes the store link.
            // For example, a template of "Scored {0}!" with score 42 gives "Scored 42!" followed
            // by a space and the link.
            shareText = string.Format(templateString + " {1}", score, applicationLink);
        }

        Texture2D lastScreenShot = ShareView.Instance.GetLastScreenshot();

        MobileNative.ShareImageAndText(appName, shareText, lastScreenShot, null);

        m_IsSharing = false;
    }

    public void TakeScreenshot()
    {
        ShareView.Instance.ShowAndCapture();
    }

    public void OpenFacebookPage()
    {
        OpenURLWithApp("fb://page/000000000000000/", "https://www.facebook.com/examplestudiogames");
    }

    public void OpenInstagramPage()
    {
        OpenURLWithApp("instagram://user?username=examplestudio", "https://www.instagram.com/examplestudio/");
    }

    public void OpenTwitterPage()
    {
        OpenURLWithApp("twitter:///user?screen_name=examplestudiogames", "https://www.twitter.com/examplestudiogames/");
    }

    public void OpenYouTubePage()
    {
        Application.OpenURL("https://www.youtube.com/channel/YOUR_CHANNEL_ID");
    }

    private string GetPlayStoreUrl()
    {
        // The URL is built on first use from Application.identifier and reused afterwards.
        if (m_PlayStoreUrl == null)
        {
            m_PlayStoreUrl = string.Format("https://play.google.com/store/apps/details?id={0}", Application.identifier);
        }

        return m_PlayStoreUrl;
    }
}
