/*
 * Screen for custom rooms. It lists joinable rooms, validates a new room name and creates the
 * room, and joins by picked room or typed name. The list holds only visible rooms that are not
 * full, sorted by name, and is rebuilt as RoomInLobby blocks under `Content`. Delayed actions go
 * through Wait, which cancels any earlier pending one. Messages switch to Russian when that is the
 * system language.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class CustromRoomsScreen : MonoBehaviour
{
    public GameObject Content;
    public RoomInLobby Block;
    public GameObject InputScreen;
    public Text Message;
    public GameObject CreateButton;
    public InputField NameField;
    public GameObject ConnectScreen;
    public Text MessageConnect;
    public InputField NameFieldConnect;
    public Toggle PrivateOption;
    public RoomInLobby SelectedRoom;
    /// <summary>
    /// The first fill waits one second, leaving time for the room list to arrive after the screen
    /// opens.
    /// </summary>
    void OnEnable()
    {
        if (PhotonNetwork.lobby == null)
        {
            Debug.Log("lobby null");
        }
        ClearList();
        Wait(1, Refresh);
    }

    /// <summary>
    /// Hidden rooms and rooms at their player limit are left out.
    /// </summary>
    List<RoomInfo> getRoomList()
    {
        RoomInfo[] roomList = PhotonNetwork.GetRoomList();
        List<RoomInfo> result = new List<RoomInfo>();
        foreach (RoomInfo c in roomList)
        {
            if (c.IsVisible && c.PlayerCount < c.MaxPlayers)
            {
                result.Add(c);
            }
        }
        return result;
    }

    /// <summary>
    /// Blocks are added in name order, each placed last among Content's children at unit scale.
    /// </summary>
    public void CreateList()
    {
        List<RoomInfo> list = getRoomList();
        list = list.OrderBy(x => x.Name).ToList();

        foreach (RoomInfo r in list)
        {
            RoomInLobby go = Instantiate(Block);
            go.screen = this;
            go.Info = r;
            go.NameLabel.text = r.Name;
            go.PlayerLabel.text = r.PlayerCount + "/" + r.MaxPlayers;
            go.transform.SetParent(Content.transform);
            go.transform.SetSiblingIndex(Content.transform.childCount - 1);
            go.transform.localPosition = Vector3.zero;
            go.transform.localScale = Vector3.one;
        }
    }

    public void Refresh()
    {
        ClearList();
        CreateList();
    }

    void ClearList()
    {
        RoomInLobby[] list = Content.GetComponentsInChildren<RoomInLobby>();
        foreach (RoomInLobby g in list)
        {
            Destroy(g.gameObject);
        }
    }

    /// <summary>
    /// The create button is hidden until CheckName has validated the suggested name.
    /// </summary>
    public void OpenInputScreen()
    {
        Message.gameObject.SetActive(false);
        CreateButton.gameObject.SetActive(false);
        NameField.text = SaveData.player_name + "'s game";
        InputScreen.gameObject.SetActive(true);
        CheckName();
    }

    public void OpenConnectScreen()
    {
        MessageConnect.gameObject.SetActive(false);
        ConnectScreen.gameObject.SetActive(true);
    }

    /// <summary>
    /// An invalid name, or one matching a listed room, shows a message and clears the field. The
    /// create button is then re-evaluated either way.
    /// </summary>
    public void CheckName()
    {
        if (!SaveData.CheckName(NameField.text))
        {
            if (Application.systemLanguage == SystemLanguage.Russian)
            {
                Message.text = "Неправильное имя комнаты.";
            }
            else
            {
                Message.text = "Invalid room name.";
            }
            Message.gameObject.SetActive(true);
            NameField.text = string.Empty;
        }
        else
        {
            // Only rooms that getRoomList returns are checked, so hidden or full rooms with the
            // same name are not caught here.
            List<RoomInfo> list = getRoomList();
            RoomInfo r = list.Find(x => x.Name == NameField.text);
            if (r != null)
            {
                if (Application.systemLanguage == SystemLanguage.Russian)
                {
                    Message.text = "Имя комнаты занято.";
                }
                else
                {
                    Message.text = "The name is occupied.";
                }
                Message.gameObject.SetActive(true);
                NameField.text = string.Empty;
            }
            else
            {
                Message.gameObject.SetActive(false);
            }
        }
        checkCreateButton();
    }

    /// <summary>
    /// The button shows only for a name that is neither empty nor the literal "???".
    /// </summary>
    void checkCreateButton()
    {
        if (NameField.text != string.Empty && NameField.text != "???")
        {
            CreateButton.gameObject.SetActive(true);
        }
        else
        {
            CreateButton.gameObject.SetActive(false);
        }
    }

    public void CreateCustom()
    {
        CanvasGroup canvas_group = FindObjectOfType<CanvasGroup>();
        if (canvas_group != null)
        {
            canvas_group.interactable = false;
            // Run by the lasting OnlineManager: this object is disabled below, which stops its own
            // coroutines; a refused create would leave the group locked.
            OnlineManager.Instance.StartCoroutine(wait(2, () => {
                if (canvas_group != null) canvas_group.interactable = true;
            }));
        }
        // The room is created after this screen is closed, with no password.
        InputScreen.gameObject.SetActive(false);
        gameObject.SetActive(false);
        OnlineManager.Instance.CreateRoom(PrivateOption.isOn, NameField.text, string.Empty);
    }

    /// <summary>
    /// StopAllCoroutines drops any earlier pending action, so only the latest delayed call runs.
    /// </summary>
    public void Wait(float time, System.Action end)
    {
        StopAllCoroutines();
        StartCoroutine(wait(time, end));
    }

    protected IEnumerator wait(float time, System.Action end)
    {
        yield return new WaitForSeconds(time);
        if (end != null)
        {
            end();
        }
    }

    public void Open(RoomInLobby room)
    {
        SelectedRoom = room;
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Joins a listed room by its name with no further check.
    /// </summary>
    public void TryConnect(RoomInLobby room)
    {
        PhotonNetwork.JoinRoom(room.Info.Name);
    }

    /// <summary>
    /// Joins by the typed name after the same name validation used for creation. That name does not
    /// have to be in the listed set.
    /// </summary>
    public void TryConnect()
    {
        if (!SaveData.CheckName(NameFieldConnect.text))
        {
            if (Application.systemLanguage == SystemLanguage.Russian)
            {
                MessageConnect.text = "Соединение не удалось.";
            }
            else
            {
                MessageConnect.text = "Connection failed.";
            }
            MessageConnect.gameObject.SetActive(true);
        }
        else
        {
            Debug.Log(NameFieldConnect.text);
            MessageConnect.gameObject.SetActive(false);
            PhotonNetwork.JoinRoom(NameFieldConnect.text);
        }
    }

    public void OnFail()
    {
        if (Application.systemLanguage == SystemLanguage.Russian)
        {
            MessageConnect.text = "Соединение не удалось.";
        }
        else
        {
            MessageConnect.text = "Connection failed.";
        }
        MessageConnect.gameObject.SetActive(true);
    }
}
