/*
 * Password prompt for one room: shows the room name, then joins only if the typed text matches the
 * room's "password" custom property.
 */
using UnityEngine;
using UnityEngine.UI;

public class EnterInRoom : MonoBehaviour
{
    public Text Message;
    public Text RoomHeader;

    public InputField Password;

    RoomInLobby selected;

    public void Open(RoomInLobby room)
    {
        selected = room;
        RoomHeader.text = "Room: " + room.NameLabel.text;
        gameObject.SetActive(true);
    }

    public void TryConnect()
    {
        // A room created without a password holds an empty one.
        object password = selected.Info.CustomProperties["password"];
        // A missing property compares as an empty string, so an empty field joins a room with no
        // password.
        if (Password.text == (password == null ? string.Empty : password.ToString()))
        {
            Message.gameObject.SetActive(false);
            PhotonNetwork.JoinRoom(selected.Info.Name);
        }
        else
        {
            Message.text = Application.systemLanguage == SystemLanguage.Russian ? "Неверный пароль." : "Wrong password.";
            Message.gameObject.SetActive(true);
        }
    }
}
