/*
 * Drives the Unity Social API for sign-in, leaderboards and achievements through static methods
 * that share one callback. Each caller stores an operation code in m_operator before starting an
 * asynchronous call. GameCenterCallBack then switches on that code, forces portrait autorotation
 * and resets the code to 5, which no case handles. Because the code is shared, a second request
 * started before the first callback arrives replaces the first request's code. Score reports use
 * their own callback and leave m_operator untouched.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class CGameCenter : MonoBehaviour
{
    public static string m_leaderboard_id = "Force8"; //固定用于最高分排行榜ID

    static int m_operator = 5; //0检验登陆之后显示排行榜，1检验登陆之后显示成就, 2,gamecenter login, 3,report achievement,4report score
    static string m_achievement_id;
    static long m_leaderboard_score; //要提交的分数
    /// <summary>
    /// The login callback sets this whether or not authentication succeeded, so it signals that the
    /// attempt finished, not that it worked.
    /// </summary>
    static bool m_is_authencated = false; // 用于判断登录跳转过程中是否已经authenticate过了
    static string m_last_user = string.Empty;
    /// <summary>
    /// This stays true until the first IsUserChanged call after start or after LogIn; that call
    /// records the current user as the baseline.
    /// </summary>
    static bool m_app_starting = true;

    public static bool OpenLeaderBoard()
    {
        m_operator = 0;

        Social.localUser.Authenticate(GameCenterCallBack); //"不能使用匿名函数"

        return true;
    }

    public static bool OpenAchievement()
    {
        // The UI is shown only if the user is already signed in. No authentication is started, and
        // false is returned otherwise.
        if (Social.localUser.authenticated)
        {
            Social.ShowAchievementsUI();
            return true;
        }
        return false;
    }

    public static bool LogIn()
    {
        // Resetting both flags keeps IsLogInDone false until the callback runs, and makes the next
        // IsUserChanged take a fresh baseline.
        m_app_starting = true;
        m_operator = 2;
        m_is_authencated = false;
        Social.localUser.Authenticate(GameCenterCallBack); //"不能使用匿名函数"

        return true;
    }

    public static bool IsLogInDone()
    {
        bool succ = m_is_authencated;
        return succ;
    }

    public static string GetLocalUser()
    {
        return Social.localUser.id;
    }

    public static bool IsUserChanged()
    {
        // Example: after LogIn, the first call stores user A and returns false. A later call that
        // sees user B returns true, and keeps doing so until SetLastUser stores B.
        if (m_app_starting)
        {
            m_app_starting = false;
            m_last_user = GetLocalUser();
            return false;
        }

        bool changed = false;
        if (GetLocalUser() != m_last_user)
        {
            changed = true;
        }
        return changed;
    }

    public static void SetLastUser()
    {
        m_last_user = GetLocalUser();
    }

    //通知成就
    public static bool FinishAchievement(string id)
    {
        m_operator = 3;
        m_achievement_id = id;
        // A value of 100f reports the achievement as fully complete.
        Social.ReportProgress(id, 100f, GameCenterCallBack);

        return true;
    }

    //传分
    public static bool ReportScore(long score)
    {
        m_leaderboard_score = score;
        // Uses ReportScoreCallBack instead of the shared callback, so m_operator keeps its current
        // value.
        Social.ReportScore(m_leaderboard_score, m_leaderboard_id, ReportScoreCallBack);

        return true;
    }

    private static void ReportScoreCallBack(bool success)
    {
        if (success)
        {
            Debug.Log("report score " + m_leaderboard_score + " of " + m_leaderboard_id + " ok");
        }
        else
        {
            Debug.Log("report score " + m_leaderboard_score + " of " + m_leaderboard_id + " fail");
        }
    }

    private static void GameCenterCallBack(bool success)
    {
        switch (m_operator)
        {
            case 0: //OpenLeaderBoard
                {
                    PrintAuthenticate(success);
                    if (success)
                    {
                        Social.ShowLeaderboardUI();
                    }
                }
                break;
            case 1: //OpenAchievement
                {
                    PrintAuthenticate(success);
                    if (success)
                    {
                        Social.ShowAchievementsUI();
                    }
                }
                break;
            case 2: //gamecenter login
                {
                    m_is_authencated = true;
                    PrintAuthenticate(success);

                    if (success)
                    {
                        Debug.Log("local user id:" + Social.localUser.id);
                    }
                }
                break;
            case 3: //report achievement
                {
                    if (success)
                    {
                        Debug.Log("finish achievement " + m_achievement_id + " ok");
                    }
                    else
                    {
                        Debug.Log("finish achievement " + m_achievement_id + " fail");
                    }
                }
                break;
            case 4:
                if (success)
                {
                    Debug.Log("report score " + m_leaderboard_score + " of " + m_leaderboard_id + " ok");
                }
                else
                {
                    Debug.Log("report score fail");
                    Debug.Log("report score " + m_leaderboard_score + " of " + m_leaderboard_id + " fail");
                }
                break;
            default:
                break;
        }
        // This runs after every code, including unknown ones, leaving autorotation limited to
        // portrait and upside-down portrait.
        Screen.autorotateToLandscapeLeft = false;
        Screen.autorotateToLandscapeRight = false;
        Screen.autorotateToPortrait = true;
        Screen.autorotateToPortraitUpsideDown = true;
        // 5 matches no case, marking that no operation is pending.
        m_operator = 5;
    }

    private static void PrintAuthenticate(bool success)
    {
        if (success)
        {
            Debug.Log("Authenticate ok");
        }
        else
        {
            Debug.Log("Authenticate fail");
        }
    }

    //重置所有成就
    public static bool ResetAchiement()
    {
        // m_operator is not set here, so the shared callback acts on whatever code it currently
        // holds. With 5, only the autorotation settings are applied.
        UnityEngine.SocialPlatforms.GameCenter.GameCenterPlatform.ResetAllAchievements(GameCenterCallBack);

        return true;
    }
}
