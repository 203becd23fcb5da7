/*
 * Keeps one analytics object alive across scene loads and logs each event as a "GA:" line. The
 * first to wake becomes instance, and later copies destroy themselves. StartLevelTimer stores
 * Time.time, and the time reports show whole seconds since then.
 */
using UnityEngine;

/// <summary>
/// Analytics front; with no analytics service every event is written to the log.
/// </summary>
public class GAManager : MonoBehaviour
{
    public static GAManager instance;

    /// <summary>
    /// Stays 0 until StartLevelTimer, so GetTime counts from startup.
    /// </summary>
    private float level_start;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    public void StartLevel(string scene)
    {
        Debug.Log("GA: start level " + scene);
    }

    public void StartLevelRole(Roles role, string scene)
    {
        Debug.Log("GA: start level " + scene + " as " + role);
    }

    public void StartLevelTimer()
    {
        level_start = Time.time;
    }

    /// <summary>
    /// Seconds since StartLevelTimer.
    /// </summary>
    public float GetTime()
    {
        return Time.time - level_start;
    }

    public void CompleteLevel(string scene)
    {
        Debug.Log("GA: complete level " + scene + " in " + (int)GetTime() + "s");
    }

    public void SendLevelTime()
    {
        Debug.Log("GA: level time " + (int)GetTime() + "s");
    }

    public void Lobby(bool quick)
    {
        Debug.Log("GA: lobby " + (quick ? "public" : "custom"));
    }
}
