/*
 * Shows the player's daily global leaderboard standing in a UI Text. LoadScores authenticates if
 * needed and then loads the leaderboard. The callbacks only change a status string, which Update
 * copies into the Text each frame.
 */
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.GameCenter;

public class RankFinder : MonoBehaviour
{
    [SerializeField]
    bool m_bLoadAtStartup = true;
    string m_RankStr = "Connecting to the pack...";


    ILeaderboard m_Leaderboard = null;
    private Text m_Text = null;

    void Start ()
    {
        // The leaderboard is created once and kept, so later LoadScores calls reuse its settings.
        if (m_Leaderboard == null)
        {
            m_Leaderboard = Social.CreateLeaderboard();
            m_Leaderboard.id = "LEADERBOARD_ID";
            m_Leaderboard.timeScope = TimeScope.Today;
            m_Leaderboard.userScope = UserScope.Global;
        }
        
        m_Text = GetComponent<Text>();

        // When this is off, nothing loads until LoadScores is called from elsewhere, and the text
        // keeps its connecting message.
        if (m_bLoadAtStartup == true)
            LoadScores();
    }

    void Update ()
    {
        // Comparing first avoids assigning the same string to the Text every frame.
        if (m_Text.text != m_RankStr)
        {
            m_Text.text = m_RankStr;
        }
    }

    public void LoadScores ()
    {
        if (Social.localUser.authenticated == false)
        {
            Debug.Log("[Social] RankFinder: user authenticating");
            m_RankStr = "Connecting to the pack...";

            Social.localUser.Authenticate((bool result) =>
            {
                if (result == true)
                {
                    Debug.Log("[Social] RankFinder: user authenticated");
                    LoadScoresInternal();
                }
                else
                {
                    Debug.Log("[Social] RankFinder: user authentication failed");
                    m_RankStr = "Go online to see your rank in the pack.";
                }
            });
        }
        else
        {
            LoadScoresInternal();
        }
    }

    void LoadScoresInternal ()
    {
        m_RankStr = "Finding your rank in the pack...";
        Debug.Log("[Social] RankFinder: loading scores");
        m_Leaderboard.LoadScores((bool result) =>
        {
            if (result == true)
            {
                Debug.Log("[Social] RankFinder: load scores SUCCESS");

                // A zero range, no local score or a non-positive rank shows a greeting instead of
                // a percentage, which also avoids dividing by zero.
                if( m_Leaderboard.maxRange == 0 || m_Leaderboard.localUserScore == null || m_Leaderboard.localUserScore.rank <= 0 )
                {
                    m_RankStr = "Hello young cub, how far can you run today?";
                }
                else
                {
                    // Rank 37 of 500 gives 7.4, which rounds to 7 percent; rank 1 of 1000 gives
                    // 0.1, which rounds to 0 and is clamped up to 1.
                    int l_Rank = Mathf.Clamp(Mathf.RoundToInt((m_Leaderboard.localUserScore.rank / (float)m_Leaderboard.maxRange) * 100), 1, 100);
                    m_RankStr = "Today: top " + l_Rank + "% of the pack with " + m_Leaderboard.localUserScore.value + " points.";
                }
                
            }
            else
            {
                Debug.Log("[Social] RankFinder: load scores FAILED");
                m_RankStr = "Go online to see your rank in the pack.";
            }
        });

    }
}
