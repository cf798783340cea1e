/*
 * Connects a Unity Ludo match to GameSparks: it signs the player in, runs matchmaking on a table
 * tag, opens the real-time session and moves game events between the two peers as numbered
 * packets. Outgoing helpers each write an RTData packet under one op code, and OnPacketReceived
 * reads the same field numbers back and hands them to UI_Manager or the player_sc on the right
 * board slot. Update and the packet handlers share myTimer, aliveTimer and playerReady to detect a
 * silent peer, and end the game after a minute without traffic. The order is AuthenticateUser,
 * then a Find call, then StartNewRTSession, whose ready callback sends the opening handshake.
 */
using UnityEngine;
using System.Collections;
using Facebook.Unity;
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Api.Messages;
using System;
using System.Collections.Generic;
using GameSparks;
using GameSparks.RT;
using System.Linq;
using UnityEngine.UI;
/// <summary>
/// Kept alive across scene loads as a single instance, reachable through Instance once Awake has
/// run.
/// </summary>
public class PGGameSparksManager : MonoBehaviour
{
    public delegate void AuthCallback(AuthenticationResponse _authResp);
    public delegate void RegCallback(RegistrationResponse _authResp);
    UI_Manager uiManager;
    public string tableId = string.Empty;
    /// <summary>
    /// Peer id last written by nextTurnRcvd; starts at 1.
    /// </summary>
    public int currentPeerr=1;
    private static PGGameSparksManager instance;
    /// <summary>
    /// Returns the stored instance, or null before any Awake has run.
    /// </summary>
    public static PGGameSparksManager Instance
    {
        get
        {
            if (instance != null)
            {
                return instance;
            }
            return null;
        }
    }

    private GameSparksRTUnity gameSparksRTUnity;
    private RTSessionInfo sessionInfo;
    public MatchFoundMessage matchFoundMessage;
    /// <summary>
    /// Coroutine handle for SendKeepAlive.
    /// </summary>
    private Coroutine keepAliveTimer;
    public string nameS;
    /// <summary>
    /// Static so it outlives the object; set only by a successful authentication and used by
    /// GetMyPeerId to find this user in the player lists.
    /// </summary>
    private static string userId = string.Empty;
    public PGManagerState State { get; private set; }
    public bool UserReady { get; private set; }
    public bool OpponentReady { get; private set; }
    /// <summary>
    /// Peer 1 takes board slot 0 and the other peer takes slot 2, as chosen in the 120 handler.
    /// </summary>
    public bool UserIsFirstPeer { get { return GetMyPeerId() == 1; } }
    /// <summary>
    /// Unix seconds recorded when the app is paused; compared on resume.
    /// </summary>
    int pauseTime;

    public GameSparksRTUnity GetRTSession()
    {
        return gameSparksRTUnity;
    }

    public RTSessionInfo GetSessionInfo()
    {
        return sessionInfo;
    }

    /// <summary>
    /// myTimer counts seconds since the last dice packet (123 or 1233), and aliveTimer counts
    /// seconds since the last heartbeat or turn packet (111, 124, 130); Update ends the online game
    /// when either passes 60.
    /// </summary>
    public float myTimer, aliveTimer;
    public int LastTimerValue { get; private set; }
    /// <summary>
    /// Accumulates frame time so Update sends a heartbeat at most about once a second.
    /// </summary>
    float sendTimer = 0;
    /// <summary>
    /// isOnce ensures the opening 120 packet goes out once per matchmaking attempt; the Find
    /// methods clear it.
    /// </summary>
    bool isFirst, isOnce;
    /// <summary>
    /// Set by the opponent's 120 packet; turns on the timers and heartbeats in Update.
    /// </summary>
    public bool playerReady;
    /// <summary>
    /// The first manager to wake keeps the instance and survives scene changes; any later copy
    /// destroys its whole GameObject. State and UI_Manager are set before that check, so a copy
    /// that is about to be destroyed also looks them up.
    /// </summary>
    void Awake()
    {
		LastTimerValue=15;
        uiManager = FindObjectOfType<UI_Manager>();
        State = PGManagerState.NoConnectionToGS;
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Throws if called before any instance has woken, because it writes through instance directly.
    /// </summary>
    public static void ResetState()
    {
        instance.State = PGManagerState.NoConnectionToGS;
    }

    void Start()
    {
    }

    /// <summary>
    /// Uses a stored Facebook token when there is one, and otherwise signs in by device. If the
    /// Facebook request fails, it falls back to device authentication and passes that response to
    /// the callback instead. The callback also runs when device authentication fails, so callers
    /// must check HasErrors themselves. userId is stored only on success.
    /// </summary>
    public void AuthenticateUser(AuthCallback _authcallback)
    {
        if (MyPref.getFBToken() != string.Empty)
        {
            new FacebookConnectRequest().SetAccessToken(MyPref.getFBToken()).Send((authResp) => {
                if (!authResp.HasErrors)
                {
                    userId = authResp.UserId;
                    _authcallback.Invoke(authResp);
					Debug.Log(MyPref.getCoins());
                }
                else
                {
                    new DeviceAuthenticationRequest()
            .Send((deviceAuthResp) => {
                if (!deviceAuthResp.HasErrors)
                {
                    userId = deviceAuthResp.UserId;
                    Debug.Log("authenticated");
                }
                _authcallback.Invoke(deviceAuthResp);
            });

                }
            });
        }
        else
        {
            new DeviceAuthenticationRequest()
            .Send((authResp) => {
                if (!authResp.HasErrors)
                {
                    userId = authResp.UserId;
                    Debug.Log("authenticated");
                }
                _authcallback.Invoke(authResp);
            });
        }
    }

    /// <summary>
    /// Has an empty body, so the "GSM|" messages passed to it produce no output; only the Debug.Log
    /// calls reach the console.
    /// </summary>
    public void Log(string s)
    {
    }

    /// <summary>
    /// Starts random matchmaking. It drops any open real-time session and clears the ready flags
    /// and isOnce first, so the handshake can run again for the new match. The participant data and
    /// the custom query use the same table tag, so only players who sent that tag are matched
    /// together. Only errors are handled here; onError may be null.
    /// </summary>
    public void FindPlayers(Action onError)
    {

		isOnce = false;
        UserReady = false;
        OpponentReady = false;
        if (gameSparksRTUnity != null)
        {
            gameSparksRTUnity.Disconnect();
        }
        Log("GSM| MatchMaking Started");
		Debug.Log("Match strt");
        
        GSRequestData participantData = new GSRequestData()
            .AddString("table_id", "RANDOMP");
		GSRequestData customQuery = new GSRequestData()
            .AddString("players.participantData.table_id", "RANDOMP");
        new MatchmakingRequest()
        .SetMatchShortCode("LUDO2PL")
        .SetSkill(0)
			 .SetParticipantData(participantData)
			  .SetCustomQuery(customQuery)
        .Send((response) => {
            
            if (response.HasErrors)
            {
                Debug.Log("Match error" + response.Errors.JSON);
                Log("GSM| MatchMaking Error \n" + response.Errors.JSON);

                if (onError != null)
                {
                    onError();
                }
            
            }

        });
    }

    /// <summary>
    /// Same as FindPlayers, except the table tag is tableId with a fixed suffix, so both players
    /// must hold the same tableId to be matched. With tableId "42", both sides send and query
    /// "42ABU".
    /// </summary>
    public void FindChallengePlayers(Action onError)
    {
		

		isOnce = false;
        UserReady = false;
        OpponentReady = false;
        if (gameSparksRTUnity != null)
        {
            gameSparksRTUnity.Disconnect();
        }

		Debug.Log(tableId);
		GSRequestData participantData = new GSRequestData()
			.AddString("table_id", tableId+"ABU");
		GSRequestData customQuery = new GSRequestData()
			.AddString("players.participantData.table_id", tableId+"ABU");
        new MatchmakingRequest()
        .SetMatchShortCode("LUDO2PL")
        .SetSkill(0)
			 .SetParticipantData(participantData)
			  .SetCustomQuery(customQuery)
        .Send((response) => {

            if (response.HasErrors)
            {
                Debug.Log("Match error" + response.Errors.JSON);
                Log("GSM| MatchMaking Error \n" + response.Errors.JSON);

                if (onError != null)
                {
                    onError();
                }

            }
            else{
			Debug.Log("hello");
			}
            });
    }

	

	/// <summary>
	/// Identical in its request to FindChallengePlayers; the accepting side sends the same
	/// tableId-based tag so the two challenge requests meet.
	/// </summary>
	public void AcceptChallengePlayers(Action onError)
    {
		

		isOnce = false;
        UserReady = false;
        OpponentReady = false;
        if (gameSparksRTUnity != null)
        {
            gameSparksRTUnity.Disconnect();
        }

		Debug.Log(tableId);
		GSRequestData participantData = new GSRequestData()
			.AddString("table_id", tableId+"ABU");
		GSRequestData customQuery = new GSRequestData()
			.AddString("players.participantData.table_id", tableId+"ABU");
        new MatchmakingRequest()
        .SetMatchShortCode("LUDO2PL")
        .SetSkill(0)
			 .SetParticipantData(participantData)
			  .SetCustomQuery(customQuery)
        .Send((response) => {

            if (response.HasErrors)
            {
                Debug.Log("Match error" + response.Errors.JSON);
                Log("GSM| MatchMaking Error \n" + response.Errors.JSON);

                if (onError != null)
                {
                    onError();
                }

            }
            });
    }

    /// <summary>
    /// Returns at once if no UI_Manager was found in Awake. It reuses an existing GameSparksRTUnity
    /// component or adds one. It wraps the session's port, host and access token in a
    /// FindMatchResponse so Configure can take them, wires the four session events to this class,
    /// and then connects. The callback is forwarded to OnRTReady and runs on every ready change.
    /// </summary>
    public void StartNewRTSession(RTSessionInfo _info, Action callback)
    {

        Log("GSM| Creating New RT Session Instance...");
        if (uiManager == null)
        {
            return;
        }
        sessionInfo = _info;
        if (gameSparksRTUnity == null)
        {
            gameSparksRTUnity = gameObject.AddComponent<GameSparksRTUnity>();
        }

        GSRequestData data = new GSRequestData()
            .AddNumber("port", _info.GetPortID())
            .AddString("host", _info.GetHostURL())
            .AddString("accessToken", _info.GetAccessToken());

        FindMatchResponse r = new FindMatchResponse(data);

        gameSparksRTUnity.Configure(r,
                                    (peerId) => { OnPlayerConnectedToGame(peerId); },
                                    (peerId) => { OnPlayerDisconnected(peerId); },
                                    (ready) => { OnRTReady(ready, callback); },
                                    (packet) => { OnPacketReceived(packet); });

        gameSparksRTUnity.Connect();

    }

    /// <summary>
    /// While a session component exists, sends op code 397 with no payload once per real-time
    /// second, skipping matchmaking and inactive components. WaitForSecondsRealtime keeps the pace
    /// even when Time.timeScale is 0.
    /// </summary>
    IEnumerator SendKeepAlive()
    {

        while (GetRTSession() != null)
        {
            if (!PGManager.Instance.MatchmakingIsInProcess)
            {

                if (GetRTSession().isActiveAndEnabled)
                    GetRTSession().SendData(397, GameSparksRT.DeliveryIntent.RELIABLE, null);
            }
            yield return new WaitForSecondsRealtime(1);
        }
        yield return null;
    }

    /// <summary>
    /// Runs only after the opponent's 120 packet sets playerReady. aliveTimer grows only while this
    /// device has a connection, so the opponent warning after 3 silent seconds reflects the peer
    /// and not local loss. Every second it sends a 111 heartbeat carrying its own peer id; the
    /// other side resets aliveTimer when that arrives.
    /// </summary>
    void Update()
    {
        if (uiManager == null)
        {
            return;
        }
        if (playerReady == true)
        {
            myTimer += Time.deltaTime;
            if (aliveTimer > 3)
            {
                uiManager.showOpoNtwrkError();
            }

            if (!UI_Manager.HasConnection())
            {
                uiManager.showMyNtwrkError();
            }
            else
            {
                uiManager.hideMyNtwrkError();
                aliveTimer += Time.deltaTime;
            }

            sendTimer += Time.deltaTime;
            if (sendTimer > 1)
            {
                sendTimer = 0;
                using (RTData data = RTData.Get())
                {

                    data.SetInt(1, GetMyPeerId());
                    if (GetRTSession() != null)
                        GetRTSession().SendData(111, GameSparks.RT.GameSparksRT.DeliveryIntent.RELIABLE, data);
                }
            }
        }

        // After more than 60 seconds with no turn or dice traffic, the player in the local slot (0
        // for peer 1, 2 otherwise) is added as winner and the result screen opens. Both timers
        // then go back to zero so the win is not added again on the next frame.
        if (uiManager.isOnline)
        {
            if (aliveTimer > 60 || myTimer > 60)
            {
                uiManager.GM.GetComponent<player_sc>().winner.Add(uiManager.GM.GetComponent<player_sc>().Players[GetMyPeerId() != 1 ? 2 : 0]);
                uiManager.winnerScreen(uiManager.GM.GetComponent<player_sc>().winner);
                myTimer = 0;
                aliveTimer = 0;
            }
        }

    }

    /// <summary>
    /// Looks the user up by userId in the RT session's player list, and falls back to
    /// matchFoundMessage's participants when no session info is stored yet. Requires one of them to
    /// be set and to contain this user.
    /// </summary>
    public int GetMyPeerId()
    {
        if (sessionInfo != null)
        {
            var list = sessionInfo.GetPlayerList();
            return list.Find(u => u.id == userId).peerId;
        }

        var participants = matchFoundMessage.Participants.ToList<MatchFoundMessage._Participant>();
        return participants.Find(u => u.Id == userId).PeerId.Value;
    }

    /// <summary>
    /// Sends the opening 120 handshake. Fields 1 and 2 hold slots 0 and 2, and fields 3 to 6 hold
    /// the name, picture URL, player id and AI counts joined as "count/total", for example "3/10".
    /// The receiver reads fields 3 to 6 and picks slots from its own peer id.
    /// </summary>
    public void setColor(string name)
    {
        using (RTData data = RTData.Get())
        {
            data.SetInt(1, 0);
            data.SetInt(2, 2);
            data.SetString(3, name);
            data.SetString(4, MyPref.getprofilePicURL());
            data.SetString(5, MyPref.getPlayerID());
            data.SetString(6, MyPref.getAICOUNT()+"/"+MyPref.getAICOUNTTOTAL());

            Debug.Log("send");
            gameSparksRTUnity.SendData(120, GameSparks.RT.GameSparksRT.DeliveryIntent.RELIABLE, data);
        }
    }

    /// <summary>
    /// A connecting peer hides the waiting dialog; a disconnecting one shows it with that peer's
    /// id.
    /// </summary>
    private void OnPlayerConnectedToGame(int _peerId)
    {
		
		Debug.Log("herer connected");
        uiManager.hideWaitingdia();
    }

    private void OnPlayerDisconnected(int _peerId)
    {
        Log("GSM| Player" + _peerId + "Disconnected.");
        uiManager.showWaitingdia(_peerId);
    }

    /// <summary>
    /// On ready, resumes game time and schedules the 120 handshake once per match, using a default
    /// name when none is stored. The caller's callback runs whether the session became ready or
    /// not.
    /// </summary>
    private void OnRTReady(bool _isReady, Action callback)
    {
        if (_isReady)
        {
            Log("GSM| RT Session Connected...");
			   Time.timeScale = 1;
			Debug.Log("connected player");
            string name = "Guest_0001";
            if (MyPref.getMyName() != null)
            {
                name = MyPref.getMyName();
            }

            if (GetRTSession() != null && !isOnce)
            {
                StartCoroutine(delayedSetColor(name));
                isOnce = true;
            }
        }
        if (callback != null)
        {
            callback();
        }
    }

    /// <summary>
    /// Waits one second of scaled time before sending; OnRTReady has just set the time scale to 1,
    /// so the wait completes.
    /// </summary>
    IEnumerator delayedSetColor(string name)
    {
        yield return new WaitForSeconds(1f);
        setColor(name);

        yield return null;
    }
    /// <summary>
    /// Online, shows the text locally under this player's peer id and sends it as 131 to be shown
    /// on the other side. Offline, shows it as peer 1. Either way the chat dialog then closes.
    /// </summary>
    public void sendMsg(Text t)
    {
        if (uiManager.isOnline)
        {
            using (RTData data = RTData.Get())
            {
                data.SetInt(1, GetMyPeerId());
                data.SetString(2, t.text);

                uiManager.showMsg(GetMyPeerId(), t.text);
                if (GetRTSession() != null)
                    GetRTSession().SendData(131, GameSparks.RT.GameSparksRT.DeliveryIntent.RELIABLE, data);
            }
        }
        else
        {
            uiManager.showMsg(1, t.text);
        }
        uiManager.hideChatDia();
    }
    /// <summary>
    /// Sends the move as packet 125 after 0.3 seconds, with the four flags encoded as 1 or 0. The
    /// receiver passes fields 2 to 10 in the same order to onlineSetPuck on the opponent slot.
    /// </summary>
    IEnumerator delayedSetPuck(int dice, string name, int diceCount, int index, int nextCount, bool isHome, bool isIn, bool roundcomplete, bool player_start)
    {
        yield return new WaitForSeconds(.3f);
        using (RTData data = RTData.Get())
        {
            data.SetInt(1, GetMyPeerId());
            data.SetString(2, name);
            Log("puck_name" + name);
            data.SetInt(3, dice);
            data.SetInt(4, diceCount);
            data.SetInt(5, index);
            data.SetInt(6, nextCount);
            data.SetInt(7, isHome ? 1 : 0);
            data.SetInt(8, isIn ? 1 : 0);
            data.SetInt(9, roundcomplete ? 1 : 0);
            data.SetInt(10, player_start ? 1 : 0);

            if (GetRTSession() != null)
                GetRTSession().SendData(125, GameSparks.RT.GameSparksRT.DeliveryIntent.RELIABLE, data);
        }
        yield return null;
        }

	/// <summary>
	/// Packet 1255 acknowledges a move; the receiver marks the move as received on its own slot and
	/// resets it.
	/// </summary>
	public void puckRcvd()
    {
        using (RTData data = RTData.Get())
        {
            data.SetInt(1, GetMyPeerId());
            if (GetRTSession() != null)
                GetRTSession().SendData(1255, GameSparks.RT.GameSparksRT.DeliveryIntent.RELIABLE, data);

        }
    }

	/// <summary>
	/// Sends 124 with four piece positions and the potted count, so puckPos needs at least four
	/// entries. The receiver answers with 130 through nextTurnRcvd before playing the turn.
	/// </summary>
	public void nextTurn(int peerId, Vector3[] puckPos, Vector2 pottedCount)
    {
        using (RTData data = RTData.Get())
        {
            data.SetInt(1, peerId);
            data.SetVector3(2, puckPos[0]);
            data.SetVector3(3, puckPos[1]);
            data.SetVector3(4, puckPos[2]);
            data.SetVector3(5, puckPos[3]);
            data.SetVector2(6, pottedCount);

            if (GetRTSession() != null)
                GetRTSession().SendData(124, GameSparks.RT.GameSparksRT.DeliveryIntent.RELIABLE, data);
        }
    }

	/// <summary>
	/// Packet 161 hands the life value to lifeOnline on the receiver's opponent slot.
	/// </summary>
	public void lifeCount(int life)
    {
        using (RTData data = RTData.Get())
        {
            data.SetInt(1, life);
            if (GetRTSession() != null)
                GetRTSession().SendData(161, GameSparks.RT.GameSparksRT.DeliveryIntent.RELIABLE, data);

        }
    }
	
	
	/// <summary>
	/// Records the peer whose turn it is and sends the local positions back as 130; the 130 handler
	/// passes them to setMyTurn.
	/// </summary>
	public void nextTurnRcvd(int peerId, Vector3[] puckPos, Vector2 pottedCount)
    {
        using (RTData data = RTData.Get())
        {
			currentPeerr=peerId;
            data.SetInt(1, peerId);
			data.SetVector3(2, puckPos[0]);
            data.SetVector3(3, puckPos[1]);
            data.SetVector3(4, puckPos[2]);
            data.SetVector3(5, puckPos[3]);
            data.SetVector2(6, pottedCount);
			Log(currentPeerr+"");
			
            if (GetRTSession() != null)
                GetRTSession().SendData(130, GameSparks.RT.GameSparksRT.DeliveryIntent.RELIABLE, data);
        }
    }

    /// <summary>
    /// Packet 150 carries both slots, name, picture, id and AI text; the receiver stores the id and
    /// AI text and calls opponentReady.
    /// </summary>
    public void onReadyClk(int my, int opponent, string myname, string profilePic, string id, string ai)
    {
        using (RTData data = RTData.Get())
        {
            data.SetInt(1, my);
            data.SetInt(2, opponent);
            data.SetString(3, myname);
            data.SetString(4, profilePic);
            data.SetString(5, id);
            data.SetString(6, ai);



            if (GetRTSession() != null)
                GetRTSession().SendData(150, GameSparks.RT.GameSparksRT.DeliveryIntent.RELIABLE, data);
        }
    }

    /// <summary>
    /// Packet 123 carries the sender's peer id; the receiver ignores its own id, resets myTimer and
    /// applies the dice to the opponent slot.
    /// </summary>
    public void diceNo(int no, int diceN)
    {
        using (RTData data = RTData.Get())
        {
            data.SetInt(1, GetMyPeerId());
            data.SetInt(2, no);
            data.SetInt(3, diceN);
            if (GetRTSession() != null)
                GetRTSession().SendData(123, GameSparks.RT.GameSparksRT.DeliveryIntent.RELIABLE, data);
        }
    }
	
	/// <summary>
	/// Packet 1233 acknowledges dice: the receiver resets myTimer and marks the dice as received on
	/// its own slot.
	/// </summary>
	public void diceNoRcvd()
    {
        using (RTData data = RTData.Get())
        {
            data.SetInt(1, GetMyPeerId());
            if (GetRTSession() != null)
                GetRTSession().SendData(1233, GameSparks.RT.GameSparksRT.DeliveryIntent.RELIABLE, data);
        }
    }
    /// <summary>
    /// Packet 151 passes the winner's name and tag to onlineWin on the other side.
    /// </summary>
    public void setWinner(string name, string tag)
    {
        using (RTData data = RTData.Get())
        {
            data.SetString(1, name);
            data.SetString(2, tag);

            if (GetRTSession() != null)
                GetRTSession().SendData(151, GameSparks.RT.GameSparksRT.DeliveryIntent.RELIABLE, data);
        }
    }
    /// <summary>
    /// Delegates to delayedSetPuck so the packet leaves 0.3 seconds later.
    /// </summary>
    public void setPuck(int dice, string name, int diceCount, int index, int nextCount, bool isHome, bool isIn, bool roundcomplete, bool player_start)
    {
        StartCoroutine(delayedSetPuck(dice, name, diceCount, index, nextCount, isHome, isIn, roundcomplete, player_start));
    }

    /// <summary>
    /// Dispatches incoming packets by op code; op codes not listed here are ignored. Messages from
    /// the opponent act on the opponent slot (2 for peer 1, 0 otherwise), and acknowledgements act
    /// on the local slot.
    /// </summary>
    private void OnPacketReceived(RTPacket _packet)
    {
        if (uiManager == null)
        {
            return;
        }
        string name = "other";
        int my, opo;
        my = 0;
        opo = 2;

        switch (_packet.OpCode)
        {
            // Opponent handshake: starts the timers and heartbeats, picks this player's slot from
            // its own peer id, and starts the online game with the opponent's details. It also
            // takes Bet.coin from the gold balance.
            case 120:
                playerReady = true;
                name = _packet.Data.GetString(3);
                uiManager.oppoID = _packet.Data.GetString(5);
                uiManager.oppoAI = _packet.Data.GetString(6);

                if (GetMyPeerId() == 1)
                {
                    Log("My color is  " + _packet.Data.GetInt(1) + "  peer id  " + GetMyPeerId());
                    my = 0;
                    opo = 2;
                }
                else
                {
                    Log("My color is  " + _packet.Data.GetInt(2) + "  peer id  " + GetMyPeerId());
                    my = 2;
                    opo = 0;
                }
                uiManager.playOnline(my, opo, 0, _packet.Data.GetString(4), name, uiManager.oppoID, uiManager.oppoAI);
                uiManager.API_Manager.updateGold(-Bet.coin);

	
                break;
            case 123:
                myTimer = 0;
                if (_packet.Data.GetInt(1) != GetMyPeerId() || _packet.Data.GetInt(1) == null)
                {
                    uiManager.GM.GetComponent<player_sc>().Players[GetMyPeerId() != 1 ? 0 : 2].onlineDiceNo(_packet.Data.GetInt(2).Value, _packet.Data.GetInt(3).Value);
                }
                break;
            // Receipt of the opponent's turn also proves the opponent is alive, so the warning and
            // aliveTimer are reset before the turn is echoed back and played.
            case 124:

                uiManager.hideOpoNtwrkError();
                aliveTimer = 0;
				Vector3[] nextTurnPos=new Vector3[4];
				nextTurnPos[0]=_packet.Data.GetVector3(2).Value;
				nextTurnPos[1]=_packet.Data.GetVector3(3).Value;
				nextTurnPos[2]=_packet.Data.GetVector3(4).Value;
				nextTurnPos[3]=_packet.Data.GetVector3(5).Value;
                nextTurnRcvd(_packet.Data.GetInt(1).Value,uiManager.GM.GetComponent<player_sc>().getPuckPos(),uiManager.GM.GetComponent<player_sc>().getPottedCount());
                uiManager.GM.GetComponent<player_sc>().playNextTurn(_packet.Data.GetInt(1).Value, nextTurnPos, _packet.Data.GetVector2(6).Value);

                break;
            case 130:
                uiManager.hideOpoNtwrkError();
                aliveTimer = 0;
				 Vector3[] myTurnPos=new Vector3[4];
				myTurnPos[0]=_packet.Data.GetVector3(2).Value;
				myTurnPos[1]=_packet.Data.GetVector3(3).Value;
				myTurnPos[2]=_packet.Data.GetVector3(4).Value;
				myTurnPos[3]=_packet.Data.GetVector3(5).Value;
				
                uiManager.GM.GetComponent<player_sc>().setMyTurn(_packet.Data.GetInt(1).Value ,myTurnPos , _packet.Data.GetVector2(6).Value);

                break;
            case 131:
                uiManager.showMsg((int)_packet.Data.GetInt(1), _packet.Data.GetString(2));
                break;
            case 150:

                uiManager.oppoID = _packet.Data.GetString(5);
                uiManager.oppoAI = _packet.Data.GetString(6);

                uiManager.opponentReady((int)_packet.Data.GetInt(1), (int)_packet.Data.GetInt(2), _packet.Data.GetString(3), _packet.Data.GetString(4));


                break;


            case 151:
                uiManager.onlineWin(_packet.Data.GetString(1), _packet.Data.GetString(2));
                break;



            case 125:
                uiManager.GM.GetComponent<player_sc>().Players[GetMyPeerId() != 1 ? 0 : 2].onlineSetPuck(_packet.Data.GetString(2),
                                                                                                _packet.Data.GetInt(3).Value,
                                                                                                _packet.Data.GetInt(4).Value,
                                                                                                _packet.Data.GetInt(5).Value,
                                                                                                _packet.Data.GetInt(6).Value,
                                                                                                _packet.Data.GetInt(7).Value,
                                                                                                _packet.Data.GetInt(8).Value,
                                                                                                _packet.Data.GetInt(9).Value,
                                                                                                _packet.Data.GetInt(10).Value);
                break;


            // Heartbeat from the opponent: clears the warning and restarts the silence count.
            case 111:
                uiManager.hideOpoNtwrkError();
                aliveTimer = 0;
                break;

				  
			 case 1233:
                Debug.Log("1233");
                myTimer = 0;
                uiManager.GM.GetComponent<player_sc>().Players[GetMyPeerId() != 1 ? 2 : 0].resetDiceRcvd();
                uiManager.GM.GetComponent<player_sc>().Players[GetMyPeerId() != 1 ? 2 : 0].isDiceRcvd=true;
				   break;
				   
			case 161:
                uiManager.GM.GetComponent<player_sc>().Players[GetMyPeerId() != 1 ? 0 : 2].lifeOnline(_packet.Data.GetInt(1).Value);
                break;	
				
			case 1255:
                
                uiManager.GM.GetComponent<player_sc>().Players[GetMyPeerId() != 1 ? 2 : 0].isPuckRcvd=true;
				uiManager.GM.GetComponent<player_sc>().Players[GetMyPeerId() != 1 ? 2 : 0].resetPuck();
                break;	

        }
    }

    /// <summary>
    /// Sends 101 with no payload and 0 as the trailing target list.
    /// </summary>
    public void Ready()
    {
        if (GetRTSession() != null)
            GetRTSession().SendData(101, GameSparks.RT.GameSparksRT.DeliveryIntent.RELIABLE, null, 0);
    }

    /// <summary>
    /// Sends the cell coordinates as 310 with 0 as the trailing target list.
    /// </summary>
    public void OpenCell(int x, int y)
    {
        using (RTData data = RTData.Get())
        {
            data.SetInt(1, x);
            data.SetInt(2, y);
            if (GetRTSession() != null)
                GetRTSession().SendData(310, GameSparks.RT.GameSparksRT.DeliveryIntent.RELIABLE, data, 0);
        }
    }

    /// <summary>
    /// Pausing records the time and drops the RT connection. Resuming reconnects the same
    /// component, and if more than 20 seconds passed during a bot or online game, first calls
    /// yesPlay; paused at 1000 and resumed at 1025 gives 25, which triggers it.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            pauseTime = Current();
            Debug.Log(pauseTime);
            if (gameSparksRTUnity != null)
            {
                gameSparksRTUnity.Disconnect();
            }
        }
        else
        {

            if (SecondsElapsed(pauseTime) > 20)
            {
                if (UI_Manager.isBot || uiManager.isOnline)
                {
                    uiManager.yesPlay();
                }
            }
            if (gameSparksRTUnity != null)
            {
                gameSparksRTUnity.Connect();
            }
        }
    }

    /// <summary>
    /// Unlike the Find methods, removes the component entirely and clears the field, so the next
    /// StartNewRTSession adds a fresh one and connectUser does nothing until then.
    /// </summary>
    public void DisconnectUser()
    {
        if (gameSparksRTUnity != null)
        {
            gameSparksRTUnity.Disconnect();
            Destroy(gameSparksRTUnity);

        }

        gameSparksRTUnity = null;

    }

    public void connectUser()
    {
        if (gameSparksRTUnity != null)
        {
            gameSparksRTUnity.Connect();
        }
    }






    /// <summary>
    /// Absolute difference, so a clock that moved backwards still gives a positive count.
    /// </summary>
    public int SecondsElapsed(int t1)
    {
        return Mathf.Abs(Current() - t1);
    }

    /// <summary>
    /// Whole seconds since the Unix epoch in UTC, truncated to int.
    /// </summary>
    public int Current()
    {
        return (int)(DateTime.UtcNow - DateTime.UnixEpoch).TotalSeconds;

    }






}
