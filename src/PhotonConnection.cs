using UnityEngine;

/// <summary>
/// Store page and notification consent; one instance lives on from the preloader scene.
/// </summary>
public class PhotonConnection : MonoBehaviour
{
    public static PhotonConnection Instance;

    private const string store_url = "https://play.google.com/store/apps/details?id=com.example.hunt";

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    public void RateUs()
    {
        Application.OpenURL(store_url);
    }

    /// <summary>
    /// Asked once, after the first name is saved; the answer is taken as consent.
    /// </summary>
    public void AskPermission()
    {
        if (!SaveData.notification_accept)
        {
            SaveData.SetNotification();
        }
    }
}
