using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row of the room list; its button joins the room.
/// </summary>
public class RoomInLobby : MonoBehaviour
{
    public CustromRoomsScreen screen;
    public RoomInfo Info;
    public Text NameLabel;
    public Text PlayerLabel;

    public void Connect()
    {
        screen.TryConnect(this);
    }
}
