/*
 * Shows the points earned after a win and animates the rank bar from the saved values.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class RankUpAnimation : MonoBehaviour
{
    public Text Rank;
    public Text Earned;
    public Image filler;
    public Image filler_earned;

    public void StartAnim(int earn)
    {
        Earned.text = "+ " + earn;
        filler.fillAmount = (float)SaveData.rank_points / SaveData.GetRankUp();
        Rank.text = SaveData.rank.ToString();
        StartCoroutine(rank_animation(earn));
    }

    /// <summary>
    /// Adds one point per frame, so earning 116 takes 116 frames; crossing the threshold resets
    /// both bars and bumps the rank text by one. The threshold stays the one read at the start.
    /// </summary>
    IEnumerator rank_animation(int earn)
    { 
        float max = SaveData.GetRankUp();
        float points = SaveData.rank_points;
        float dr = 1;
        float pool = earn;
        while(pool > 0)
        {
            points += dr;
            filler_earned.fillAmount = points / max;
            if(points >= max)
            {
                points = 0;
                filler.fillAmount = 0;
                Rank.text = (int.Parse(Rank.text) + 1).ToString();
            }
            if (pool >= dr)
            {
                pool -= dr;
            }
            else
            {
                dr = pool;
            }
            yield return null;
        }

    }
}
