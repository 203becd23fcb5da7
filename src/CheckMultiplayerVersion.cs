/*
 * Checks on start whether a newer multiplayer build exists. It downloads a JSON document and gives
 * up on one attempt after 10 seconds. After a failure or timeout it retries every 5 seconds with
 * no limit. The parsed version overwrites the static `version` and is compared as a float with
 * OnlineManager's version. If the remote one is higher, an update prompt is shown. Otherwise the
 * check is marked validated and this object is switched off.
 */
using UnityEngine;
using System.Collections;

public class CheckMultiplayerVersion : MonoBehaviour
{
    /// <summary>
    /// Overwritten with the remote value once a download is parsed.
    /// </summary>
    public static string version = "1.0";
    const float MAX_LOADING_TIME = 10f;

    private const float repeat_time = 5f;

    private string json_url = "https://updates.example/slender4/version.json";

    public GameObject wait_text;
    public GameObject update_text;
    public GameObject go_update;

    /// <summary>
    /// The waiting text is shown only until OnlineManager has recorded a passed check.
    /// </summary>
    void Awake()
    {
        if (!OnlineManager.Instance.version_validated)
        {
            wait_text.SetActive(true);
            go_update.SetActive(false);
        }
    }

    void Start()
    {
        StartCoroutine(LoadContent(json_url));
    }

    IEnumerator LoadContent(string url)
    {
        WWW www = new WWW(url);

        // Counts frame time so a stuck request can be abandoned after MAX_LOADING_TIME.
        float loading_time = 0.0f;

        while(!www.isDone)
        {
            loading_time +=  Time.deltaTime;

            if(loading_time >= MAX_LOADING_TIME)
            {
                break; 
            }

            yield return null;
        }

        // A timeout leaves `isDone` false and is treated like a download error: it schedules
        // another attempt.
        if (!www.isDone || !string.IsNullOrEmpty(www.error))
        {
            Debug.LogError("Json Load failed with " + www.error);
            StartCoroutine(RepeatLoad(repeat_time));
        }
        else
        {
            ParseJson(www.text);
            Debug.Log(version);
            // Both strings are parsed with the invariant culture so a dot is the decimal separator
            // everywhere. For example, a remote "1.1" against a local "1.0" shows the update
            // prompt, and equal values pass.
            if (float.Parse(version, System.Globalization.CultureInfo.InvariantCulture) > float.Parse(OnlineManager.Instance.Version, System.Globalization.CultureInfo.InvariantCulture))
            {
                wait_text.SetActive(false);
                update_text.SetActive(true);
                go_update.SetActive(true);
            }
            else
            {
                OnlineManager.Instance.version_validated = true;
                gameObject.SetActive(false);
            }
        }
    }

    public void GoUpdate()
    {
        PhotonConnection.Instance.RateUs();
        Application.Quit();
    }

    /// <summary>
    /// Reads the nested "version" field inside the top-level "version" object.
    /// </summary>
    void ParseJson(string json)
    {
        JSONObject data = new JSONObject(json);

        version = data["version"]["version"].str;
        Debug.Log("PhotonNetworkVersion " + version);
    }

    IEnumerator RepeatLoad(float time)
    {
        yield return new WaitForSeconds(time);
        StartCoroutine(LoadContent(json_url));
    }
}
