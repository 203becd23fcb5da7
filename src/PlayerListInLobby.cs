using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Names of the players in the room, one a line.
/// </summary>
public class PlayerListInLobby : MonoBehaviour
{
    public Text Label;

    private List<string> names = new List<string>();

    public void Init()
    {
        names.Clear();
        show();
    }

    public void Add(string name)
    {
        names.Add(name);
        show();
    }

    public void Remove(string name)
    {
        names.Remove(name);
        show();
    }

    void show()
    {
        Label.text = string.Join("\n", names.ToArray());
    }
}
