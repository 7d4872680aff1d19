/*
 * Keeps the latest awoken instance in Instance and reports scores to the LeaderboardId board,
 * logging whether the report succeeded.
 */
using UnityEngine;

public class Achivements : MonoBehaviour
{
    public static Achivements Instance;

    private string LeaderboardId = "YOUR_LEADERBOARD_ID";

    private void Awake()
    {
        Instance = this;
    }

    public void SaveScore(int score)
    {
        Social.ReportScore(score, LeaderboardId, success => Debug.Log("Score reported : " + success));
    }
}
