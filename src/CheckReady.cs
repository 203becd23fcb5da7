/*
 * Polls the master client's "Ready" property about once a second. The first time it reads as the
 * string form of true, it starts GameManager once and stops polling.
 */
using UnityEngine;

public class CheckReady : MonoBehaviour
{
    bool ready;
    float timer;

    void Update()
    {
        if (ready)
        {
            return;
        }
        else
        {
            if (timer > 1)
            {
                timer = 0;
                check();
            }
            timer += Time.deltaTime;
        }
    }

    void check()
    {
        // Lobby stores the flag with bool.ToString(), so the comparison is against true.ToString()
        // rather than a bool.
        if (PhotonNetwork.masterClient.CustomProperties["Ready"].ToString().Equals(true.ToString()))
        {
            ready = true;
            GameManager.Instance.Init();
        }
    }
}
