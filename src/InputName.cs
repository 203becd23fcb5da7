/*
 * Name-entry panel: on enable it loads the saved name and shows the buttons only while
 * SaveData.CheckName accepts the text. Save stores a changed name and sets the network nickname
 * when connected.
 */
using UnityEngine;
using UnityEngine.UI;

public class InputName : MonoBehaviour
{
    public InputField field;
    public Text NameField;
    public GameObject input_panel_buttons;
    public PhotonConnection manager;

    private bool ask_permission;

    void OnEnable()
    {
        // True only when no name was saved when the panel opened, so permission is asked once.
        ask_permission = SaveData.player_name == string.Empty;
        field.text = SaveData.player_name;
        OnEnterEnd();
    }

    public void OnEnterEnd()
    {
        if (SaveData.CheckName(field.text))
        {
            input_panel_buttons.SetActive(true);
        }
        else
        {
            input_panel_buttons.SetActive(false);
        }
    }

    public void Save()
    {
        // Nothing happens when the name is unchanged; the permission request runs only on the first
        // save.
        if (SaveData.player_name != field.text)
        {
            SaveData.SetName(field.text);
            NameField.text = SaveData.player_name;
            // The nickname is set only while connected and ready.
            if (PhotonNetwork.connectedAndReady)
            {
                PhotonNetwork.player.NickName = SaveData.player_name;
            }
            if (ask_permission)
            {
                manager.AskPermission();
                ask_permission = false;
            }
        }
    }
}
