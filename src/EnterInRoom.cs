using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Room join screen with a room header and password field.
/// </summary>
public class EnterInRoom : MonoBehaviour
{
    public Text Message;
    public Text RoomHeader;

    public InputField Password;

    public void Open(RoomInLobby room)
    {
        // Shows the label text, not room.Info.Name.
        RoomHeader.text = "Room: " + room.NameLabel.text;
        gameObject.SetActive(true);
    }

    public void TryConnect()
    {
        
    }
}
