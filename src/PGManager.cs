/*
 * Runs online matchmaking on the GameSparks SDK, using PGGameSparksManager for the connection and
 * UI_Manager for screens. Each AuthCall variant first checks network access, then signs in when
 * the connection state is NoConnectionToGS or GameOver. A successful sign-in starts one of three
 * flows: random matchmaking, creating a challenge or joining one. A match-found message starts a
 * real-time session. A match-not-found message leads to a bot game, a return home or the closing
 * of a table search, depending on tableId and the UI state. The screen is kept awake, and the old
 * timeout comes back on pause, quit or destroy.
 */
using UnityEngine;
using UnityEngine.UI;
using GameSparks.Api.Messages;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;
using System.Collections;
using System;
using System.Linq;

public class PGManager : MonoBehaviour
{
    public GameObject seeking;
    /// <summary>
    /// Set in Awake to whichever instance woke most recently.
    /// </summary>
    public static PGManager Instance { get; private set; }
    public string UserName { get; private set; }
    public string OpponentName { get; private set; }
    public string OpponentID { get; private set; }
    public string ShortUserName
    {
        get
        {
            return UserName;
        }
    }
    public string ShortOpponentName
    {
        get
        {
            return OpponentName;
        }
    }

    /// <summary>
    /// Holds the last gsAvailable value passed to AuthCall or AuthCall3.
    /// </summary>
    public static bool GSAvailable { get; private set; }
    /// <summary>
    /// Starts true in Awake. It turns false when AuthCall or AuthCall3 runs with gsAvailable false
    /// while the state is neither NoConnectionToGS nor GameOver, and only FinishSyncTime sets it
    /// back to true.
    /// </summary>
    public static bool SyncTimeFinished { get; private set; }

    /// <summary>
    /// The screen timeout saved in Awake before NeverSleep is forced, so it can be restored later.
    /// </summary>
    private int initialSleepTime;
    /// <summary>
    /// Session info built from the latest MatchFoundMessage and read by ScheduleNewRTSession.
    /// </summary>
    private RTSessionInfo tempRTSessionInfo;
    private float timer;
    public Text te;
    private string myAvatarURL;
    private string opponentAvatarURL;
    private bool waitingForResync;
    private bool isStart;

    public void frbdList()
    {
        // Runs only when a Facebook token is stored: it connects to GameSparks with that token and
        // the fixed segment data, and on success asks for the game friend list and logs its count.
        if (MyPref.getFBToken() != string.Empty)
        {
            string data = "{\"data\": \"abc\"}";

            GSRequestData segments = new GSRequestData(data);
            new FacebookConnectRequest().SetAccessToken(MyPref.getFBToken()).SetSegments(segments).Send((authResp) => {
                if (!authResp.HasErrors)
                {
                    Debug.Log("herere");
                    new ListGameFriendsRequest().Send((response) => {
                        if (response.HasErrors)
                        {
                            Debug.Log("hghgjhgh");
                            // On an error the friend-list callback returns before reading Friends.
                            return;
                        }

                        GSEnumerable<ListGameFriendsResponse._Player> friends = response.Friends;
                      
                        Debug.Log(friends.Count());
                    });
                }
            });
        }
    }
    private void Awake()
    {
        SyncTimeFinished = true;
        // Orthographic mode sorts transparent objects by distance along the camera's view
        // direction instead of distance to the camera position.
        Camera.main.transparencySortMode = TransparencySortMode.Orthographic;
        Application.targetFrameRate = 60;

        Instance = this;

        initialSleepTime = Screen.sleepTimeout;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        Input.multiTouchEnabled = false;
    }

    private void Start()
    {

        // Plain assignment replaces any earlier not-found listener, while the found listener is
        // added with +=.
        MatchNotFoundMessage.Listener = (MatchNotFoundMessage message) =>
        {
            // Clears the guard so a later Restart can search again; the user is disconnected from
            // GameSparks before the UI picks the next step.
            MatchmakingIsInProcess = false;
            PGGameSparksManager.Instance.DisconnectUser();
            Debug.Log("assddf");
            timer = 0;
            // An empty tableId means a normal search. If the seeking pop-up is still open, a draw
            // above 0.6 (about 40% of cases) starts a bot game when no table flow is active;
            // otherwise the player goes home and sees showSession2.
            if (PGGameSparksManager.Instance.tableId == string.Empty)
            {
                if (FindObjectOfType<UI_Manager>().seekingPopUp.activeSelf)
                {
                    if (UnityEngine.Random.Range(0f, 1f) > 0.6f && !FindObjectOfType<UI_Manager>().isTable)
                    {

                        FindObjectOfType<UI_Manager>().botPlay();
                        FindObjectOfType<UI_Manager>().session.SetActive(false);
                        FindObjectOfType<UI_Manager>().jonTableObj.SetActive(false);
                    }
                    else
                    {
                        FindObjectOfType<UI_Manager>().seekingPopUp.SetActive(false);
                        FindObjectOfType<UI_Manager>().onHome();
                        FindObjectOfType<UI_Manager>().showSession2();
                    }
                }

            }
            else
            {
                // With a tableId set, the table flow closes only when isTable is true. tableId is
                // then cleared, so the next failure takes the normal-search branch.
                if (FindObjectOfType<UI_Manager>().isTable)
                {
                    FindObjectOfType<UI_Manager>().seekingPopUp.SetActive(false);
                    FindObjectOfType<UI_Manager>().table.SetActive(false);
                    FindObjectOfType<UI_Manager>().onHome();
                    FindObjectOfType<UI_Manager>().showSession();
                    PGGameSparksManager.Instance.tableId = string.Empty;
                }
            }
        };
        MatchFoundMessage.Listener += OnMatchFound;
    }

    private void Update()
    {
    }

    public void FinishSyncTime()
    {
        SyncTimeFinished = true;
    }

    private void OnRegistration(GameSparks.Api.Responses.RegistrationResponse _resp)
    {
        AuthCall();
    }

    /// <summary>
    /// Without a connection it fills in the error pop-up text, replays its "Setting" animation from
    /// the start and returns before GSAvailable changes.
    /// </summary>
    public void AuthCall(bool gsAvailable = true)
    {
        if (!UI_Manager.HasConnection())
        {
            FindObjectOfType<UI_Manager>().NetworkError.transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<Text>().text = "No Internet Connection, Please enable wifi or mobile data.";
            FindObjectOfType<UI_Manager>().NetworkError.GetComponent<Animator>().Play("Setting", -1, 0);
            FindObjectOfType<UI_Manager>().NetworkError.SetActive(true);
            return;
        }
        if (gsAvailable && !GSAvailable)
        {
        }

        GSAvailable = gsAvailable;

        if (gsAvailable)
        {
            // Sign-in starts only from NoConnectionToGS or GameOver, so a call while connected or
            // mid-game changes only GSAvailable.
            if (PGManagerState.NoConnectionToGS == PGGameSparksManager.Instance.State || PGGameSparksManager.Instance.State == PGManagerState.GameOver)
            {
                seeking.SetActive(true);
                PGGameSparksManager.Instance.AuthenticateUser(OnAuthentication);
            }
        }
        else
        {
            // With gsAvailable false and a session in any other state, time sync is marked
            // unfinished until FinishSyncTime runs.
            if (PGManagerState.NoConnectionToGS != PGGameSparksManager.Instance.State && PGGameSparksManager.Instance.State != PGManagerState.GameOver)
            {
                SyncTimeFinished = false;
            }
            PGGameSparksManager.Instance.Log("GS not available. Probably Internet is gone.");
        }
    }

    /// <summary>
    /// Unlike AuthCall, this takes no availability flag and leaves GSAvailable untouched, and a
    /// successful sign-in goes to RestartChallenge.
    /// </summary>
    public void AuthCall2()
    {
        if (!UI_Manager.HasConnection())
        {
            FindObjectOfType<UI_Manager>().NetworkError.transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<Text>().text = "No Internet Connection, Please enable wifi or mobile data.";
            FindObjectOfType<UI_Manager>().NetworkError.GetComponent<Animator>().Play("Setting", -1, 0);
            FindObjectOfType<UI_Manager>().NetworkError.SetActive(true);
            return;
        }
   
        {
            if (PGManagerState.NoConnectionToGS == PGGameSparksManager.Instance.State || PGGameSparksManager.Instance.State == PGManagerState.GameOver)
            {
                seeking.SetActive(true);
                PGGameSparksManager.Instance.AuthenticateUser(OnAuthentication2);
            }
        }
    }


    /// <summary>
    /// Same steps as AuthCall, but a successful sign-in goes to RestartJoin.
    /// </summary>
    public void AuthCall3(bool gsAvailable = true)
    {
        if (!UI_Manager.HasConnection())
        {
            FindObjectOfType<UI_Manager>().NetworkError.transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<Text>().text = "No Internet Connection, Please enable wifi or mobile data.";
            FindObjectOfType<UI_Manager>().NetworkError.GetComponent<Animator>().Play("Setting", -1, 0);
            FindObjectOfType<UI_Manager>().NetworkError.SetActive(true);
            return;
        }
        if (gsAvailable && !GSAvailable)
        {
        }

        GSAvailable = gsAvailable;

        if (gsAvailable)
        {
            if (PGManagerState.NoConnectionToGS == PGGameSparksManager.Instance.State || PGGameSparksManager.Instance.State==PGManagerState.GameOver)
            {
                seeking.SetActive(true);
                PGGameSparksManager.Instance.AuthenticateUser(OnAuthentication3);
            }
        }
        else
        {
            if (PGManagerState.NoConnectionToGS != PGGameSparksManager.Instance.State && PGGameSparksManager.Instance.State != PGManagerState.GameOver)
            {
                SyncTimeFinished = false;
            }
            PGGameSparksManager.Instance.Log("GS not available. Probably Internet is gone.");
        }
    }



    private void OnAuthentication(GameSparks.Api.Responses.AuthenticationResponse _response)
    {
        if (AuthFailed(_response))
            return;

        Restart();
    }
    private void OnAuthentication2(GameSparks.Api.Responses.AuthenticationResponse _response)
    {
        if (AuthFailed(_response))
            return;
        RestartChallenge();
    }
    private void OnAuthentication3(GameSparks.Api.Responses.AuthenticationResponse _response)
    {
        if (AuthFailed(_response))
            return;
        RestartJoin();
    }
    // A failed sign-in closes the search and shows the network error; the state still lets AuthCall try again.
    private bool AuthFailed(GameSparks.Api.Responses.AuthenticationResponse _response)
    {
        if (_response.HasErrors)
        {
            seeking.SetActive(false);
            FindObjectOfType<UI_Manager>().NetworkError.SetActive(true);
        }
        return _response.HasErrors;
    }
    public bool MatchmakingIsInProcess { get; private set; }
    public bool ChallengeIsInProcess { get; private set; }

    private IEnumerator ScheduleMatchMaking()
    {
        // The FindPlayers callback clears the guard and calls Restart, so each time
        // PGGameSparksManager invokes it a new search begins. The yield only makes this a
        // coroutine; the request is issued on its first step.
        PGGameSparksManager.Instance.FindPlayers(() =>
        {

            MatchmakingIsInProcess = false;
            Restart();
        });

        yield return null;
    }
    private IEnumerator ScheduleChallenge()
    {

        // The challenge flow follows the same pattern: its callback calls RestartChallenge, which
        // has no guard check.
        PGGameSparksManager.Instance.FindChallengePlayers(() =>
        {
         
            ChallengeIsInProcess = false;
            RestartChallenge();
        });

        yield return null;
    }
    private IEnumerator JoinChallenge()
    {

        PGGameSparksManager.Instance.AcceptChallengePlayers(() =>
        {

            ChallengeIsInProcess = false;
            RestartJoin();
        });

        yield return null;
    }

    private void OnMatchFound(MatchFoundMessage _message)
    {
        // Messages that arrive while this object is inactive are dropped, since a coroutine cannot
        // start on an inactive object.
        if (gameObject.activeSelf )
        {
            PGGameSparksManager.Instance.Log("Match Found!...");

            // The message is kept on PGGameSparksManager and wrapped in tempRTSessionInfo before
            // the session coroutine starts.
            PGGameSparksManager.Instance.matchFoundMessage = _message;

            tempRTSessionInfo = new RTSessionInfo(_message);

            StartCoroutine(ScheduleNewRTSession());

        }

    }
    private IEnumerator imageShow(string url, Image profile)
    {
        // An empty url skips the download; otherwise the whole downloaded texture becomes a sprite
        // with its pivot at the bottom-left corner (0,0).
        if (url != string.Empty)
        {
            WWW www = new WWW(url);
            yield return www;
            PGGameSparksManager.Instance.Log("kk  " + url);
            profile.sprite = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0, 0));
        }
    }

    private IEnumerator ScheduleNewRTSession()
    {
        PGGameSparksManager.Instance.StartNewRTSession(tempRTSessionInfo, () =>
        {   
            // The matchmaking guard clears only when the session-start callback runs.
            MatchmakingIsInProcess = false;
        });

        yield return null;
    }

    public void OnSessionStart(bool userMovesFirst)
    {
    }

    public void OnReady(bool fromUser)
    {
        
    }

    public void OnReadyTimeout()
    {
        
    }

    public void Restart()
    {
        // isStart is set even when a search is already running; the guard then returns without
        // starting a second one.
        isStart = true;
        Debug.Log("kjhjhjhjh");
        if (MatchmakingIsInProcess)
            return;
        MatchmakingIsInProcess = true;

        StartCoroutine(ScheduleMatchMaking());

    }

    public void RestartChallenge()
    {
        StartCoroutine(ScheduleChallenge());
    }
    public void RestartJoin()
    {
        StartCoroutine(JoinChallenge());
    }

    private void OnDestroy()
    {
        // Removes the handler so the static listener no longer calls into this component; the
        // not-found listener was assigned, not added, and is left as is.
        MatchFoundMessage.Listener -= OnMatchFound;
        Screen.sleepTimeout = initialSleepTime;
    }

    private void OnApplicationPause(bool pause)
    {
        // When paused, the saved timeout is restored; on resume, NeverSleep is forced again.
        if (pause)
        {
            Screen.sleepTimeout = initialSleepTime;
        }
        else
        {
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
        }
    }

    private void OnApplicationQuit()
    {
        Screen.sleepTimeout = initialSleepTime;
    }

    //UTILITY
    public void InvokeWithDelay(float delay, Action action)
    {
        // The coroutine runs on this component, so it stops if the object is deactivated or
        // destroyed before the delay ends.
        StartCoroutine(InvokeWithDelayCoroutine(delay, action));
    }

    public static IEnumerator InvokeWithDelayCoroutine(float delay, Action action)
    {
        yield return new WaitForSeconds(delay);
        // A null action is allowed: the wait still happens and nothing runs afterwards.
        if (action != null)
            action();
    }
}

/// <summary>
/// Holds a row index, an active flag and an InputField, and its Start and Update are empty; the
/// field called name hides the inherited Object.name member.
/// </summary>
public class playerRow : MonoBehaviour
{
    public int index;
    public bool isActive;
    public InputField name;
    void Start()
    {
    }

    void Update()
    {
    }
}
