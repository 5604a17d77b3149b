/*
 * Signs the local player in to Google Play Games on start and tracks whether that succeeded.
 * Leaderboard calls use that flag to retry sign-in first. Score reports go straight to the
 * platform and only log an error when it reports failure.
 */
using UnityEngine;

/// <summary>
/// Handles the connection with Google Play.
/// </summary>
public class SocialManager : SingletonMB<SocialManager>
{
    private bool m_IsConnected = false;
    private bool m_IsConnecting = false;

    public bool isConnected { get { return m_IsConnected; } }

    // Use this for initialization
    void Awake()
    {
        SignInToGameAccount();
	}

    private void SignInToGameAccount()
    {
        GooglePlayGames.PlayGamesPlatform.Activate();

        // Authentication is skipped only when both the platform and this object already see a
        // connection. Otherwise a new request is made and the callback records success.
        if(Social.localUser.authenticated && m_IsConnected)
        {
            OnSocialConnected();
            m_IsConnecting = false;
        }
        else
        {
            m_IsConnecting = true;
            // Sign in once more to get silent authentication
            Social.localUser.Authenticate((bool success) => {
                if (success)
                {
                    OnSocialConnected();
                }
                m_IsConnecting = false;
            });
        }
    }

    private void OnSocialConnected()
    {
        m_IsConnecting = false;
        m_IsConnected = true;
    }

    public void OpenLeaderboard()
    {
        // Without a connection this starts sign-in and returns, so the board opens only on a later
        // call.
        if(!m_IsConnected)
        {
            SignInToGameAccount();
            return;
        }

        Social.ShowLeaderboardUI();
    }

    public void ReportScore(long score)
    {
        string leaderboardId = "YOUR_LEADERBOARD_ID";
        Social.ReportScore(score, leaderboardId, OnScoreReported);
    }

    private void OnScoreReported(bool result)
    {
        if(!result)
        {
            Debug.LogError("Could not report score.");
        }
    }
}
