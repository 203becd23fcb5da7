/*
 * Room lobby. On entry the master client takes the Hunter role with Ready false, and the others
 * are Victims with Ready true. It fills the player list and preloads the room's scene with
 * activation held back. Public rooms start automatically when full or after WaitTime seconds.
 * Custom rooms start from the master's play button. Starting closes the room, records how many
 * bots fill the missing places, and tells everyone through a buffered Play RPC.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System;	
using UnityEngine.SceneManagement;

public class Lobby : Photon.MonoBehaviour
{
	public TextAnimation exit;
	public TextAnimation play;

    public GameObject loading;

    public PlayerListInLobby List;

	public int PlayersCount = 2;
	public float WaitTime = 30;
    public Text NameLabel;
    AsyncOperation async;

    PhotonPlayer[] players { get { return PhotonNetwork.playerList; } }

    void Start()
    {
        if (PhotonNetwork.player.IsMasterClient)
        {
            PhotonNetwork.player.SetCustomProperties(new ExitGames.Client.Photon.Hashtable() { 
				{ "Role", Roles.Hunter.ToString() },
				{ "Ready", false.ToString() },
			});
        }
        else
        {
            PhotonNetwork.player.SetCustomProperties(new ExitGames.Client.Photon.Hashtable() { 
				{ "Role", Roles.Victim.ToString() },
				{ "Ready", true.ToString() },
			});
        }
        if (List == null)
        {
            List = FindObjectOfType<PlayerListInLobby>();
        }
        List.Init();
        foreach (PhotonPlayer p in players)
        {
            List.Add(p.NickName);
        }
        // Only the master runs the countdown. Other clients wait for its Play RPC.
        if (PhotonNetwork.lobby.Name != "Custom")
        {
            NameLabel.gameObject.SetActive(false);
            play.gameObject.SetActive(false);
            if (PhotonNetwork.player.IsMasterClient)
            {
                StartCoroutine(wait(WaitTime, load_scene_RPC));
            }
        }
        else
        {
            NameLabel.text = PhotonNetwork.room.Name;
            NameLabel.gameObject.SetActive(true);
            play.gameObject.SetActive(PhotonNetwork.player.IsMasterClient);
        }
        GAManager.instance.Lobby(PhotonNetwork.lobby.Name != "Custom");
        // The scene loads in the background and is activated only when Play allows it.
        async = SceneManager.LoadSceneAsync(PhotonNetwork.room.CustomProperties["scene"].ToString());
        async.allowSceneActivation = false;
    }

	public void PlayButton(){
		play.Do (() => {
			load_scene_RPC();
		});
	}

    /// <summary>
    /// Runs on every client. The 0.1 s delay lets the loading screen appear before scene
    /// activation.
    /// </summary>
    [PunRPC]
    public void Play(string scene_name)
    {
		loading.SetActive(true);
        OnlineManager.Instance.inMenu = false;
        StartCoroutine(wait(0.1f, () => {
            async.allowSceneActivation = true;
        }));
    }

	void Update(){
		// Fires once when full: load_scene_RPC closes the room.
		if (PhotonNetwork.player.IsMasterClient && players.Length >= PlayersCount && PhotonNetwork.room.IsOpen) {
			load_scene_RPC();
		}
	}

	public void Exit()
    {
        PhotonNetwork.LeaveRoom();
        PhotonNetwork.LeaveLobby();
		exit.Do (() => {
            loading.SetActive(true);
			SceneManager.LoadScene("menu");
		});
    }

    public void StartGame()
    {
        load_scene_RPC();
    }

    /// <summary>
    /// StopAllCoroutines cancels the countdown so the start cannot fire twice. For example, with
    /// PlayersCount 2 and one player present, bot_count becomes 1.
    /// </summary>
    void load_scene_RPC()
    {
        StopAllCoroutines();
        PhotonNetwork.room.IsVisible = false;
        PhotonNetwork.room.IsOpen = false;
        OnlineManager.Instance.bot_count = PlayersCount - players.Length;
        loading.SetActive(true);
        photonView.RPC("Play", PhotonTargets.AllBuffered, PhotonNetwork.room.CustomProperties["scene"].ToString());
    }

    IEnumerator wait(float t, Action action)
    {
        yield return new WaitForSeconds(t);
        action();
    }

    void OnPhotonPlayerConnected(PhotonPlayer p)
    {
        List.Add(p.NickName);
    }

    /// <summary>
    /// The master may have changed, so the play button visibility is recomputed.
    /// </summary>
    private void OnPhotonPlayerDisconnected(PhotonPlayer p) {
        List.Remove(p.NickName);
        if (PhotonNetwork.lobby.Name == "Custom")
        {
            play.gameObject.SetActive(PhotonNetwork.player.IsMasterClient);
        }
    }
}
