using UnityEngine;
using UnityEngine.SceneManagement;
using ExitGames.Client.Photon;
using Hashtable = ExitGames.Client.Photon.Hashtable;

/// <summary>
/// Connection, lobby and room creation. One instance, made in the preloader scene, lives through
/// every scene; a later duplicate destroys itself.
/// </summary>
public class OnlineManager : MonoBehaviour
{
    public static OnlineManager Instance;

    public string Version = "1.0";
    public bool version_validated;

    public AudioSource audio_source_ambient;
    public AudioSource audio_source_button;

    public string DefRoom = string.Empty;
    public int bot_count;

    /// <summary>
    /// Set by GameManager.Exit when a round is left for the menu.
    /// </summary>
    public bool exit_to_menu;

    /// <summary>
    /// True in the menu and the lobby; Lobby.Play clears it when the round starts.
    /// </summary>
    public bool inMenu = true;

    // A room holds as many players as Lobby.PlayersCount, so a full room starts the round.
    private const byte max_players = 2;

    private static readonly string[] scenes = { "forest", "castle", "tower" };

    private TypedLobby lobby = new TypedLobby("Custom", LobbyType.Default);

    // Set once JoinLobby is asked for, cleared when a room is joined or the connection drops.
    private bool in_lobby;

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
            SaveData.Read();
        }
        else
        {
            Destroy(gameObject);
        }
    }

    void Start()
    {
        if (Instance != this)
        {
            return;
        }
        audio_source_ambient.Play();
        PhotonNetwork.ConnectUsingSettings(Version);
    }

    void Update()
    {
        if (SceneManager.GetActiveScene().name != "menu")
        {
            return;
        }
        // Back from a round: the ambient sound comes back with the menu.
        if (exit_to_menu || !inMenu)
        {
            exit_to_menu = false;
            inMenu = true;
            audio_source_ambient.Play();
        }
        // Leaving a room leaves the lobby too, so it is joined again here.
        if (!in_lobby && PhotonNetwork.connectedAndReady && PhotonNetwork.room == null)
        {
            join_lobby();
        }
    }

    void join_lobby()
    {
        in_lobby = true;
        PhotonNetwork.JoinLobby(lobby);
    }

    void OnConnectedToMaster()
    {
        PhotonNetwork.player.NickName = SaveData.player_name;
        if (!in_lobby)
        {
            join_lobby();
        }
    }

    void OnDisconnectedFromPhoton()
    {
        in_lobby = false;
    }

    /// <summary>
    /// The scene is picked at random; scene and password are listed in the lobby, so the room
    /// list can read them.
    /// </summary>
    public void CreateRoom(bool is_private, string name, string password)
    {
        RoomOptions options = new RoomOptions();
        options.IsVisible = !is_private;
        options.IsOpen = true;
        options.MaxPlayers = max_players;
        options.CustomRoomProperties = new Hashtable() {
            { "scene", scenes[Random.Range(0, scenes.Length)] },
            { "password", password } };
        options.CustomRoomPropertiesForLobby = new string[] { "scene", "password" };
        PhotonNetwork.CreateRoom(name, options, lobby);
    }

    void OnJoinedRoom()
    {
        in_lobby = false;
        SceneManager.LoadScene("lobby");
    }

    void OnPhotonJoinRoomFailed()
    {
        CustromRoomsScreen screen = FindObjectOfType<CustromRoomsScreen>();
        if (screen != null)
        {
            screen.OnFail();
        }
    }
}
