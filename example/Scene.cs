// The start's scene: every object that the scripts' fields name, wired as an inspector would,
// with blank placeholder art. Objects are found by name for the typed commands.
using System;
using System.Collections.Generic;
using System.Linq;
using GameSparks.Core;
using UnityEngine;
using UnityEngine.UI;

public static class Scene
{
    /// <summary>
    /// Each name maps to the first GameObject made with it. Program.Find looks objects up here, and
    /// Build clears it first.
    /// </summary>
    public static readonly Dictionary<string, GameObject> named = new Dictionary<string, GameObject>();
    /// <summary>
    /// Seat s takes colour s. It is also the seat's tag and fixes its nodes and corner.
    /// </summary>
    static readonly string[] colours = { "yellow", "blue", "red", "green" };

    /// <summary>
    /// SetParent with false keeps the local position relative to the parent rather than the world
    /// position.
    /// </summary>
    static GameObject make(string name, GameObject parent = null, bool active = true)
    {
        var g = new GameObject(name);
        if (parent != null) g.transform.SetParent(parent.transform, false);
        g.SetActive(active);
        // Duplicates keep the first entry. "node0" is made under each of the four boards, and only
        // grid0's can be found by name.
        if (!named.ContainsKey(name)) named[name] = g;
        return g;
    }

    static Text text(string name, GameObject parent, string value = "")
    {
        var t = make(name, parent).AddComponent<Text>();
        t.text = value;
        return t;
    }

    static Image image(string name, GameObject parent, Sprite sprite = null)
    {
        var i = make(name, parent).AddComponent<Image>();
        i.sprite = sprite;
        return i;
    }

    /// <summary>
    /// Returns a blank texture of the given size, with its pivot at the centre.
    /// </summary>
    public static Sprite art(string name, int width = 100, int height = 100) =>
        Sprite.Create(new Texture2D(width, height) { name = name }, new Rect(0, 0, width, height), new Vector2(.5f, .5f));

    static AudioSource source(GameObject g, string clip)
    {
        var s = g.AddComponent<AudioSource>();
        s.clip = new AudioClip { name = clip };
        return s;
    }

    /// <summary>
    /// Popups start inactive. A null message makes no text child, so the caller adds its own.
    /// </summary>
    static GameObject popup(string name, GameObject parent = null, string message = "")
    {
        var g = make(name, parent, false);
        if (message != null) text(name + " text", g, message);
        return g;
    }

    /// <summary>
    /// Degrees are turned into radians, and z stays 0. For example, polar(6, 225) is about (-4.24,
    /// -4.24).
    /// </summary>
    static Vector3 polar(float radius, float degrees) =>
        new Vector3(radius * (float)Math.Cos(degrees * Math.PI / 180), radius * (float)Math.Sin(degrees * Math.PI / 180));

    // The track runs clockwise round a circle of 52 squares; seat s enters at square 13*s and its
    // home column (6 nodes, the last one endHome) runs toward the centre.
    static Vector3 square(int i) => polar(6, 225 - i * 360f / 52);

    public static void Build()
    {
        // Clearing the map lets a second Build start without names from the previous scene.
        named.Clear();
        var camera = make("Main Camera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        // GSPump drains the network callback queue in each Update, so server responses run inside
        // a frame.
        make("GSPump").AddComponent<GSPump>();

        var soundObject = make("SoundMGR");
        var sound = soundObject.AddComponent<SoundMGR>();
        // Four AudioSources share this object, and the remaining fields are bare clips.
        sound.music = source(soundObject, "dice");
        sound.source = source(soundObject, "effects");
        sound.snake = source(soundObject, "snake");
        sound.ladder = source(soundObject, "ladder");
        sound.click = new AudioClip { name = "click" };
        sound.win = new AudioClip { name = "win" };
        sound.puck = new AudioClip { name = "step" };
        sound.marnewali = new AudioClip { name = "capture" };
        sound.inSound = new AudioClip { name = "potted" };

        var uiObject = make("UI_Manager");
        var ui = uiObject.AddComponent<UI_Manager>();
        ui.sound = sound;
        var api = make("API_Manager").AddComponent<GameServerAPI>();
        api.loading = make("loading", null, false);
        // The coin label is filled from the stored coins once, at build time.
        api.coin = text("coinText", null, MyPref.getCoins() + "");
        api.msg = text("msg", null);
        ui.API_Manager = api;

        var home = make("Home");
        ui.homeScreen = home;
        var betObject = make("Bet", home);
        var bet = betObject.AddComponent<Bet>();
        bet.text = text("betText", betObject);
        bet.winAMount = text("winAmount", betObject, "1000");
        bet.plus = make("plus", betObject);
        // The plus button starts shown and the minus button hidden.
        bet.min = make("minus", betObject, false);

        ui.seekingPopUp = popup("seeking", null, "Searching for an opponent...");
        // The session popup has no text of its own; its message goes into sessionText.
        ui.session = popup("session", null, null);
        ui.sessionText = text("sessionText", ui.session);
        ui.table = popup("table", null, "Waiting for your friend to join the table...");
        ui.jonTableObj = popup("joinTable", null, "Enter the table id");
        ui.noCoins = popup("noCoins", null, "Not enough coins");
        // The noCoins popup gets an autoDismiss with a fill image.
        ui.noCoins.AddComponent<autoDismiss>().fill = image("noCoins fill", ui.noCoins);
        var network = popup("NetworkError", null, null);
        // The network error text sits three levels down: popup, panel, box, text.
        text("NetworkError text", make("NetworkError box", make("NetworkError panel", network)));
        network.AddComponent<Animator>();
        ui.NetworkError = network;
        ui.waitingDia = popup("waiting", null, "Waiting for the opponent...");
        ui.oppoNtwrkError = popup("oppoNetworkError", null, "Opponent's network is weak");
        ui.myNtwrkError = popup("myNetworkError", null, "Your network is weak");
        ui.chatDia = popup("chat", null, null);
        text("chatInput", ui.chatDia);
        make("chatOuter", ui.chatDia).AddComponent<hideChatOuter>();
        ui.readyPopUp = popup("ready", null, "Ready?");
        ui.winner = popup("winner", null, null);
        ui.winnerText = text("winnerText", ui.winner);

        var manager = make("PGManager").AddComponent<PGManager>();
        manager.seeking = ui.seekingPopUp;
        manager.te = text("te", null);
        make("PGGameSparksManager").AddComponent<PGGameSparksManager>();

        var check = art("check");
        var uncheck = art("uncheck");
        var settingsObject = make("Settings", null, false);
        var settings = settingsObject.AddComponent<Settings>();
        settings.check = check;
        settings.uncheck = uncheck;
        settings.sound = image("soundToggle", settingsObject);
        settings.vib = image("vibrationToggle", settingsObject);
        settings.notification = image("notificationToggle", settingsObject);
        // Only notification2 starts with a sprite (check). The other toggles start empty.
        settings.notification2 = image("notification2Toggle", settingsObject, check);

        var chooseObject = make("ChooseBoard", null, false);
        var choose = chooseObject.AddComponent<ChooseBoard>();
        choose.boards = Enumerable.Range(0, 4).Select(i => make("boardPreview" + i, chooseObject)).ToArray();
        // The board preview positions stay at zero vectors.
        choose.boardPos = new Vector3[4];
        choose.click = image("chooseCheck", chooseObject);
        choose.check = check;
        choose.uncheck = uncheck;
        choose.nextI = make("next", chooseObject);
        // prev and buy start hidden, and next starts shown.
        choose.prevI = make("prev", chooseObject, false);
        choose.buy = make("buy", chooseObject, false);
        text("price", choose.buy);

        var profileObject = make("Profile", null, false);
        var profile = profileObject.AddComponent<MyProfile>();
        profile.API_Manager = api;
        profile.newcoinsText = text("profileCoins", profileObject);
        profile.newnameText = text("profileName", profileObject);
        profile.newcountryText = text("profileCountry", profileObject);
        profile.totalWining = text("profileEarned", profileObject);
        profile.gameWin = text("profileGames", profileObject);
        profile.aiWin = text("profileAIWins", profileObject);
        profile.rankTxt = text("profileRank", profileObject);
        profile.newPIc = image("profilePicture", profileObject, art("placeholder"));
        profile.load = make("profileLoading", profileObject, false);

        var background = make("background");
        background.AddComponent<SpriteRenderer>().sprite = art("background", 1080, 1920);
        background.AddComponent<fitToScreen>();

        ui.playScreen = make("Play", null, false);
        var gm = make("GM", null, false);
        ui.GM = gm;
        var game = gm.AddComponent<player_sc>();
        game.uiManager = ui;
        game.ludoSprite = make("board", gm).AddComponent<SpriteRenderer>();
        game.boards = Enumerable.Range(0, 4).Select(i => art("board" + i, 1080, 1080)).ToArray();
        // grid holds grid0 to grid3, one per board, with 76 nodes each.
        game.grid = make("grid", gm);
        for (int b = 0; b < 4; b++)
        {
            var nodes = make("grid" + b, game.grid);
            // Square i lies on radius 6 at 225 - 6.92i degrees. Square 13 sits at 135°, the angle
            // of seat 1's corner.
            for (int i = 0; i < 52; i++) make("node" + i, nodes).transform.localPosition = square(i);
            // Home node 52+6s+k lies on the ray at square 13s+51's angle, one square before the
            // seat's entry, since 52 squares make 360°. Its radius is 5 - 0.9k: 5 at k=0 down to
            // 0.5 at k=5. Seat 1 gets nodes 58 to 63.
            for (int s = 0; s < 4; s++)
                for (int k = 0; k < 6; k++)
                    make("node" + (52 + 6 * s + k), nodes).transform.localPosition = polar(5 - k * 0.9f, 225 - (13 * s + 51) * 360f / 52);
        }
        game.dice = make("dice", gm);
        game.dice.AddComponent<SpriteRenderer>();
        game.dice.AddComponent<BoxCollider2D>();
        // temp_rotation starts disabled.
        game.dice.AddComponent<temp_rotation>().enabled = false;
        game.dice.AddComponent<dice>();
        // Face n is faces[n-1], because the sprites are named dice1 to dice6.
        var faces = Enumerable.Range(1, 6).Select(i => art("dice" + i)).ToArray();
        // All seats share these four empty sprites.
        var empty = Enumerable.Range(0, 4).Select(i => art("empty" + i)).ToArray();

        game.Players = new MyPlayer[4];
        game.playersAvatar = new GameObject[4];
        game.dicePos = new Vector3[4];
        ui.playerNames = new Text[4];
        ui.chatMsg = new Text[4];
        for (int s = 0; s < 4; s++)
        {
            string c = colours[s];
            // The corner angle 225 - 90s equals the angle of the seat's entry square 13s: 225°,
            // 135°, 45° and -45° for seats 0 to 3.
            var corner = polar(11, 225 - 90 * s);
            // Along the same ray, the dice sits at 1.3 times the corner, the tray at 1.15 and the
            // avatar at 1.5.
            game.dicePos[s] = corner * 1.3f;
            var avatar = make(c + " avatar", ui.playScreen);
            avatar.transform.position = corner * 1.5f;
            // The nesting is frame, mask, holder, picture, and frame is the avatar's first child.
            // UI_Manager.opponentReady reaches the picture by taking GetChild(0) four times, so
            // this order must stay.
            image(c + " picture", make(c + " holder", make(c + " mask", make(c + " frame", avatar))), art("avatar"));
            make(c + " turn", avatar, false);
            ui.playerNames[s] = text(c + " name", avatar, c);
            make(c + " timer", avatar, false);
            ui.chatMsg[s] = text(c + " chat", avatar);
            // The chat line dismisses itself through autoDismiss.
            ui.chatMsg[s].gameObject.AddComponent<autoDismiss>();

            var seat = make(c, gm);
            // The tag is the colour; UI_Manager.onlineWin finds the winning seat by it.
            seat.tag = c;
            var player = seat.AddComponent<MyPlayer>();
            game.Players[s] = player;
            player.plyer = game;
            // The seat itself is myPuck1. UI_Manager.startGame calls INIT on a puck on every child
            // of it, so only pieces may be parented here.
            player.myPuck1 = seat;
            player.sound = sound;
            // The first home node is 52+6s, for example 64 for seat 2.
            player.startHome = 52 + 6 * s;
            player.sprite = art(c + " piece");
            player.empty = empty;
            player.diceFaces = faces;
            player.pottedPuck = new Image[4];
            for (int k = 0; k < 4; k++)
            {
                var piece = make(c + (k + 1), seat);
                piece.AddComponent<SpriteRenderer>();
                piece.AddComponent<BoxCollider2D>();
                piece.AddComponent<CircleCollider2D>();
                var p = piece.AddComponent<puck>();
                p.player = player;
                // Pieces enter the track at square 13s.
                p.startIndex = 13 * s;
                // The last track square before home is (13s+50) mod 52: 50 for seat 0 and 11 for
                // seat 1.
                p.endIndex = (13 * s + 50) % 52;
                // The last home node is 52+6s+5: 57 for seat 0 and 63 for seat 1.
                p.endHome = 52 + 6 * s + 5;
                p.roundcomplete = s == 0;
                p.puckSprite = Enumerable.Repeat(player.sprite, 4).ToArray();
                // Yard spots sit ±0.6 from the corner: k=0 at (-.6,-.6), k=1 at (.6,-.6), k=2 at
                // (-.6,.6), k=3 at (.6,.6). The same spot is repeated in all four entries.
                p.puckInitPos = Enumerable.Repeat(corner + new Vector3(k % 2 * 1.2f - .6f, k / 2 * 1.2f - .6f), 4).ToArray();
                // Each piece starts on entry 0 of its yard positions.
                piece.transform.localPosition = p.puckInitPos[0];
                player.pottedPuck[k] = image(c + " tray" + (k + 1), avatar, empty[0]);
                // The four tray images are spaced 0.5 apart to the right of 1.15 times the corner.
                player.pottedPuck[k].transform.position = corner * 1.15f + new Vector3(k * .5f, 0);
            }
            game.playersAvatar[s] = avatar;
        }
    }
}
