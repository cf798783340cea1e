/*
 * Switches between the home screen, the board and the popups, and starts and ends matches. botPlay
 * and playOnline both pick two seats and call startGame, which hides the lobby popups, shows only
 * those two seats, then calls replay, INIT on every piece and INIT on player_sc. winnerScreen
 * names the winner, pays the local winner twice the bet and records AI games, while onHome clears
 * the mode flags. isBot, isPause and isDisconnected are static, so all instances share them, and
 * Awake resets them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Screens, popups and the start and end of a game, against the bot or online.
/// </summary>
public class UI_Manager : MonoBehaviour
{
    public GameObject homeScreen, playScreen, GM, winner, readyPopUp;
    public GameObject seekingPopUp, session, table, jonTableObj, noCoins, NetworkError;
    public GameObject waitingDia, oppoNtwrkError, myNtwrkError, chatDia;
    public Text sessionText, winnerText;
    // Per seat: the name under the avatar and the chat line beside it.
    public Text[] playerNames, chatMsg;
    public GameServerAPI API_Manager;
    public SoundMGR sound;
    public bool isOnline, isWithAI, isTable;
    public static bool isBot, isPause, isDisconnected;
    /// <summary>
    /// -1 means no peer has dropped. showWaitingdia sets this field and hideWaitingdia resets it.
    /// </summary>
    public int disconnectedPeer = -1;
    public string oppoID, oppoAI;

    void Awake()
    {
        isBot = false;
        isPause = false;
        isDisconnected = false;
    }

    void OnApplicationPause(bool pause)
    {
        isPause = pause;
    }

    public static bool HasConnection()
    {
        return Application.internetReachability != NetworkReachability.NotReachable;
    }

    /// <summary>
    /// Looked up on every access, so GM must carry a player_sc.
    /// </summary>
    player_sc game
    {
        get { return GM.GetComponent<player_sc>(); }
    }

    // The bet is taken here; an online game takes it when the names arrive (packet 120).
    public void botPlay()
    {
        isBot = true;
        isWithAI = true;
        isOnline = false;
        // Seats 0 and 2 sit in opposite corners, at 225° and 45°.
        startGame(0, 2);
        playerNames[2].text = "Computer";
        // The bet is deducted here, and winnerScreen pays 2 × Bet.coin on a local win. With a bet
        // of 1000, that is -1000 then +2000, a net gain of 1000.
        API_Manager.updateGold(-Bet.coin);
    }

    public void playOnline(int my, int opo, int start, string pic, string name, string id, string ai)
    {
        isBot = false;
        isWithAI = false;
        isOnline = true;
        PGGameSparksManager.Instance.currentPeerr = 1;
        startGame(my, opo);
        opponentReady(my, opo, name, pic);
    }

    public void opponentReady(int my, int opo, string name, string pic)
    {
        playerNames[opo].text = name;
        if (!string.IsNullOrEmpty(pic))
        {
            // The path from the avatar takes the first child four times (frame, mask, holder,
            // picture), so it depends on the order Scene.Build creates them in.
            StartCoroutine(showPic(pic, game.playersAvatar[opo].transform.GetChild(0).GetChild(0).GetChild(0).GetChild(0).GetComponent<Image>()));
        }
    }

    IEnumerator showPic(string url, Image image)
    {
        WWW www = new WWW(url);
        yield return www;
        // A failed download keeps the old sprite. The new sprite's pivot is its bottom-left
        // corner.
        if (www.error == null)
        {
            image.sprite = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0, 0));
        }
    }

    void startGame(int my, int opo)
    {
        seekingPopUp.SetActive(false);
        session.SetActive(false);
        table.SetActive(false);
        jonTableObj.SetActive(false);
        homeScreen.SetActive(false);
        player_sc g = game;
        g.myIndex = my;
        playerNames[my].text = MyPref.getMyName() ?? "You";
        for (int i = 0; i < 4; i++)
        {
            // If my equals opo, only one seat is active.
            g.Players[i].isPlayable = i == my || i == opo;
            g.Players[i].gameObject.SetActive(g.Players[i].isPlayable);
            g.playersAvatar[i].SetActive(g.Players[i].isPlayable);
            chatMsg[i].gameObject.SetActive(false);
        }
        g.replay();
        foreach (MyPlayer p in g.Players)
        {
            foreach (Transform t in p.myPuck1.transform)
            {
                // Every child of a seat's myPuck1 must carry a puck, or INIT is called on null.
                t.GetComponent<puck>().INIT();
            }
        }
        g.INIT();
    }

    public void winnerScreen(List<MyPlayer> winners)
    {
        player_sc g = game;
        // Only the first entry in the list is announced as the winner.
        MyPlayer w = winners[0];
        bool mine = w == g.Players[g.myIndex];
        winnerText.text = playerNames[System.Array.IndexOf(g.Players, w)].text + " won";
        winner.SetActive(true);
        sound.playWin();
        if (mine)
        {
            // The double payout is made on any local win, online too, but only botPlay deducts the
            // bet in this class.
            API_Manager.updateGold(2 * Bet.coin);
        }
        if (isWithAI)
        {
            // The AI record counts only bot games, since isWithAI is false online.
            MyPref.addAIGame(mine);
        }
        isOnline = false;
        hideWaitingdia();
        PGGameSparksManager.Instance.playerReady = false;
    }

    // The other device's seat has potted its last piece (packet 151).
    public void onlineWin(string name, string tag)
    {
        player_sc g = game;
        // A tag that matches no seat gives null, so IndexOf returns -1 and the name lookup throws.
        MyPlayer w = System.Array.Find(g.Players, p => p.tag == tag);
        playerNames[System.Array.IndexOf(g.Players, w)].text = name;
        // The winner is appended, so if the list already holds a winner, winners[0] is still that
        // earlier one.
        g.winner.Add(w);
        winnerScreen(g.winner);
    }

    // Peer 1 sits at seat 0, peer 2 at seat 2.
    public void showMsg(int peer, string text)
    {
        // Any peer other than 1 maps to seat 2.
        Text t = chatMsg[peer == 1 ? 0 : 2];
        t.text = text;
        t.gameObject.SetActive(true);
    }

    public void hideChatDia()
    {
        chatDia.SetActive(false);
    }

    public void onHome()
    {
        GM.SetActive(false);
        playScreen.SetActive(false);
        winner.SetActive(false);
        hideWaitingdia();
        homeScreen.SetActive(true);
        isOnline = false;
        isWithAI = false;
        isBot = false;
        // The real-time connection is left as it is; yesPlay disconnects before calling this.
        PGGameSparksManager.Instance.playerReady = false;
    }

    // Leaves the running game for the home screen.
    public void yesPlay()
    {
        PGGameSparksManager.Instance.DisconnectUser();
        onHome();
    }

    public void showSession()
    {
        sessionText.text = "Nobody joined your table.";
        session.SetActive(true);
    }

    public void showSession2()
    {
        sessionText.text = "No opponent found, please try again.";
        session.SetActive(true);
    }

    // A peer id marks that peer's link as dropped; -1 only shows the dialog.
    public void showWaitingdia(int peer)
    {
        waitingDia.SetActive(true);
        // With -1, isDisconnected keeps its current value.
        if (peer != -1)
        {
            isDisconnected = true;
            disconnectedPeer = peer;
        }
    }

    public void hideWaitingdia()
    {
        waitingDia.SetActive(false);
        isDisconnected = false;
        disconnectedPeer = -1;
    }

    public void showOpoNtwrkError()
    {
        oppoNtwrkError.SetActive(true);
    }

    public void hideOpoNtwrkError()
    {
        oppoNtwrkError.SetActive(false);
    }

    public void showMyNtwrkError()
    {
        myNtwrkError.SetActive(true);
    }

    public void hideMyNtwrkError()
    {
        myNtwrkError.SetActive(false);
    }
}
