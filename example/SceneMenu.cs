// Scene builders of the example: the menu and the lobby.
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// Builds the menu canvas. It has a statistics panel, name entry, a custom rooms screen with
    /// create and join-by-name subscreens, a password screen, and a version check. Each labelled
    /// element gets a translated caption through L.
    /// </summary>
    static void Menu()
    {
        Transform c = Canvas();
        c.gameObject.AddComponent<CanvasGroup>();
        TranslateLabelImage li = Img("Logo", c).gameObject.AddComponent<TranslateLabelImage>();
        li.Rus = Spr("logo_ru");
        li.Eng = Spr("logo_en");

        Button open = Btn("MenuOpen", c, null);
        Menu menu = Ui("Menu", c).AddComponent<Menu>();
        menu.Anim = menu.gameObject.AddComponent<Animator>();
        open.onClick.AddListener(menu.ShowMenu);
        // L adds a translated caption child and returns the same GameObject.
        L("menu", open);
        L("back", Btn("MenuClose", menu.transform, menu.HideMenu));

        Statistic st = Ui("Statistic", menu.transform).AddComponent<Statistic>();
        Transform s = st.transform;
        L("statistics", st);
        st.NameLabel = Txt("StatName", s);
        st.SlenderHeader = Txt("SlenderHeader", s);
        st.slender_wins = Txt("SlenderWins", s);
        st.victims = Txt("Victims", s);
        st.StudentHeader = Txt("StudentHeader", s);
        st.student_wins = Txt("StudentWins", s);
        st.dolls = Txt("Dolls", s);
        L("rank", st);
        st.rank_level = Txt("Rank", s);
        st.rank_points = Filled("RankPoints", s);

        InputName inn = Ui("InputName", menu.transform).AddComponent<InputName>();
        L("player_name", inn);
        // NameField takes SaveData.player_name once, when the menu is built.
        inn.field = Field("NameInput", inn.transform, x => inn.OnEnterEnd());
        inn.NameField = Txt("PlayerName", inn.transform, SaveData.player_name);
        inn.input_panel_buttons = Ui("NameButtons", inn.transform);
        Button save = Btn("Save", inn.input_panel_buttons.transform, inn.Save);
        L("save", save);
        // Save now has two listeners, inn.Save and then st.ChangeName, run in the order added.
        save.onClick.AddListener(st.ChangeName);
        // Reads PhotonConnection.Instance when the menu is built. The PhotonConnection object is
        // created by the preloader scene.
        inn.manager = PhotonConnection.Instance;

        CustromRoomsScreen rs = Ui("Rooms", c).AddComponent<CustromRoomsScreen>();
        Transform r = rs.transform;
        L("custom_rooms", rs);
        // The same "custom_rooms" caption goes on the screen and on its open button.
        L("custom_rooms", Btn("RoomsOpen", c, () => rs.gameObject.SetActive(true)));
        rs.Content = Ui("RoomList", r);
        L("refresh", Btn("Refresh", r, rs.Refresh));
        L("create_room", Btn("Create", r, rs.OpenInputScreen));
        L("join_by_name", Btn("Connect", r, rs.OpenConnectScreen));
        rs.InputScreen = Ui("CreateScreen", r, false);
        Transform cs = rs.InputScreen.transform;
        L("room_name", cs);
        rs.NameField = Field("RoomName", cs, x => rs.CheckName());
        rs.PrivateOption = Ui("Private", cs).AddComponent<Toggle>();
        L("private", rs.PrivateOption);
        rs.Message = Txt("CreateMessage", cs, "", false);
        // L returns the button's GameObject, so CreateButton holds that object.
        rs.CreateButton = L("create", Btn("CreateRoom", cs, rs.CreateCustom));
        L("back", Btn("CreateBack", cs, () => rs.InputScreen.SetActive(false)));
        rs.ConnectScreen = Ui("ConnectScreen", r, false);
        Transform cn = rs.ConnectScreen.transform;
        L("room_name", cn);
        rs.NameFieldConnect = Field("ConnectName", cn);
        rs.MessageConnect = Txt("ConnectMessage", cn, "", false);
        L("connect", Btn("Join", cn, rs.TryConnect));
        L("back", Btn("ConnectBack", cn, () => rs.ConnectScreen.SetActive(false)));

        EnterInRoom er = Ui("PasswordScreen", c, false).AddComponent<EnterInRoom>();
        er.RoomHeader = Txt("RoomHeader", er.transform);
        L("password", er);
        er.Password = Field("Password", er.transform);
        er.Message = Txt("PasswordMessage", er.transform, "", false);
        L("connect", Btn("Enter", er.transform, er.TryConnect));
        L("back", Btn("PasswordBack", er.transform, () => er.gameObject.SetActive(false)));
        // The row template is tied to this password screen, so a row's password button opens er.
        rs.Block = Prefabs.RoomRow(er);

        CheckMultiplayerVersion v = Ui("VersionCheck", c).AddComponent<CheckMultiplayerVersion>();
        // Both texts start inactive. L hands back the Ui object itself.
        v.wait_text = L("checking_version", Ui("WaitText", v.transform, false));
        v.update_text = L("update_available", Ui("UpdateText", v.transform, false));
        v.go_update = L("update", Btn("GoUpdate", v.transform, v.GoUpdate, false));
    }

    /// <summary>
    /// Builds the lobby. It uses view ID 1 and caps the player count at MaxPlayers.
    /// </summary>
    static void Lobby()
    {
        Transform c = Canvas();
        Lobby l = Ui("Lobby", c).AddComponent<Lobby>();
        l.gameObject.AddComponent<PhotonView>().viewID = 1;
        l.NameLabel = Txt("RoomName", c);
        l.List = Ui("Players", c).AddComponent<PlayerListInLobby>();
        l.List.Label = Txt("PlayerList", l.List.transform);
        l.play = Anim(Btn("Play", c, l.PlayButton));
        L("play", l.play);
        l.exit = Anim(Btn("Exit", c, l.Exit));
        L("exit", l.exit);
        l.loading = Txt("Loading", c, "Loading...", false).gameObject;
        l.PlayersCount = Prefabs.MaxPlayers;
    }

    /// <summary>
    /// Adds a label Image named after the button plus "Label" and an inactive child named after it
    /// plus "Block".
    /// </summary>
    static TextAnimation Anim(Button b)
    {
        TextAnimation a = b.gameObject.AddComponent<TextAnimation>();
        a.label = Img(b.name + "Label", b.transform);
        a.block = Ui(b.name + "Block", b.transform, false);
        return a;
    }

    static GameObject L(string param, Component parent)
    {
        return L(param, parent.gameObject);
    }

    /// <summary>
    /// Adds a Text child named "Label_" plus param whose TranslationLabel gets param. The parent is
    /// returned so calls can be chained.
    /// </summary>
    static GameObject L(string param, GameObject parent)
    {
        Txt("Label_" + param, parent.transform).gameObject.AddComponent<TranslationLabel>().Parameter = param;
        return parent;
    }

    /// <summary>
    /// The image type is Filled, so callers can show progress through its fill settings.
    /// </summary>
    static Image Filled(string name, Transform parent, bool active = true)
    {
        Image i = Img(name, parent, active);
        i.type = Image.Type.Filled;
        return i;
    }
}
