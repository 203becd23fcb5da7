/*
 * Static player profile backed by PlayerPrefs. Read loads each stored key and keeps the defaults
 * for missing ones. The setters change a field and write its key, while WinSession adds points,
 * rolls the rank over and saves every stat except the notification flag.
 */
using UnityEngine;

public class SaveData : MonoBehaviour {

    public static string player_name = string.Empty;
    public static int rank = 1;
    public static int rank_points = 0;

    public static int slender_wins = 0, student_wins = 0, dolls = 0, victims = 0;

    public static int session_count = 0;

    public static bool notification_accept = false;

    public static void Read()
    {
        if (PlayerPrefs.HasKey("name"))
        {
            player_name = PlayerPrefs.GetString("name");
        }
        if (PlayerPrefs.HasKey("rank"))
        {
            rank = PlayerPrefs.GetInt("rank");
        }
        if (PlayerPrefs.HasKey("rank_points"))
        {
            rank_points = PlayerPrefs.GetInt("rank_points");
        }
        if (PlayerPrefs.HasKey("doll"))
        {
            dolls = PlayerPrefs.GetInt("doll");
        }
        if (PlayerPrefs.HasKey("victim"))
        {
            victims = PlayerPrefs.GetInt("victim");
        }
        if (PlayerPrefs.HasKey("slender_wins"))
        {
            slender_wins = PlayerPrefs.GetInt("slender_wins");
        }
        if (PlayerPrefs.HasKey("student_wins"))
        {
            student_wins = PlayerPrefs.GetInt("student_wins");
        }
        if (PlayerPrefs.HasKey("notification"))
        {
            notification_accept = PlayerPrefs.GetInt("notification") == 1;
        }
    }

    public static void SetName(string _name)
    {
        player_name = _name;
        PlayerPrefs.SetString("name", player_name);
    }

    /// <summary>
    /// Example at rank 3, where the threshold is 120: 100 + 50 = 150 becomes 30 at rank 4. Only one
    /// rank is gained per call, and negative points lower rank_points.
    /// </summary>
    public static void WinSession(int earn_rank_points, bool slender = true)
    {
        rank_points += earn_rank_points;
        if (rank_points >= GetRankUp())
        {
            rank_points -= GetRankUp();
            rank++;
        }
        if (slender)
        {
            slender_wins++;
        }
        else
        {
            student_wins++;
        }
        Save();
    }

    public static void SetRank(int _rank, int _rank_points)
    {
        rank = _rank;
        rank_points = _rank_points;
        PlayerPrefs.SetInt("rank", rank);
        PlayerPrefs.SetInt("rank_points", rank_points);
    }

    public static void SetDolls(int _dolls)
    {
        // Adds to the stored total rather than replacing it.
        dolls += _dolls;
        PlayerPrefs.SetInt("doll", dolls);
    }

    public static void SetVictims(int _victims)
    {
        // Adds to the stored total rather than replacing it.
        victims += _victims;
        PlayerPrefs.SetInt("victim", victims);
    }

    public static void SetNotification()
    {
        notification_accept = true;
        PlayerPrefs.SetInt("notification", 1);
    }

    /// <summary>
    /// The notification flag is not written here; SetNotification stores it immediately.
    /// </summary>
    public static void Save()
    {
        PlayerPrefs.SetString("name", player_name);
        PlayerPrefs.SetInt("rank", rank);
        PlayerPrefs.SetInt("rank_points", rank_points);
        PlayerPrefs.SetInt("doll", dolls);
        PlayerPrefs.SetInt("victim", victims);
        PlayerPrefs.SetInt("slender_wins", slender_wins);
        PlayerPrefs.SetInt("student_wins", student_wins);
    }

    public static bool CheckName(string name)
    {
        // Rejects "???", the empty string and anything shorter than three characters; "???" itself
        // is three long, so it needs its own check.
        return string.Compare(name, "???") != 0 && string.Compare(name, string.Empty) != 0 && name.Length > 2;
    }

    public static int GetRankUp()
    {
        // Points needed for the next rank: 100 at rank 1, 140 at rank 5.
        return 100 + (rank - 1) * 10;
    }
}
