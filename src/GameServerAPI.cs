/*
 * Sends POST requests through Unity's WWW class and passes each reply to a callback through the
 * shared results field. Each POST overload builds the form and starts WaitForRequest only when
 * this object is active, then returns the request. The coroutine stores the reply text, or a
 * failed-status JSON, in results, runs the callback and hides the loading indicator. updateGold
 * records the coin change locally first and then reports it to the server, whose reply refreshes
 * the coin label.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Facebook.Unity;
using System;

public class GameServerAPI : MonoBehaviour
{
    public static GameServerAPI Instance { get; private set; }
    public GameObject loading;
    public Text coin;
    int gold;
    public Text msg;
    void Awake()
    {
      
    }

    /// <summary>
    /// Holds the body of the latest finished request; callbacks take no argument and read it from
    /// here, and each newer request overwrites it.
    /// </summary>
    private string results;
    void complete()
    {
        Debug.Log(results);
    }
    public WWW POST(string url, Dictionary<string, int> post, Action onComplete)
    {
        WWWForm form = new WWWForm();
        foreach (KeyValuePair<string, int> post_arg in post)
        {
            form.AddField(post_arg.Key, post_arg.Value);
        }
        WWW www = new WWW(url, form);
        Debug.Log("APIif (gameObject.activeSelf) Started13");
        // On an inactive object no coroutine starts, so the callback never runs and loading stays
        // as it is; the caller still gets the WWW object back.
        if (gameObject.activeSelf)
        {
            StartCoroutine(WaitForRequest(www, onComplete));
        }
        return www;
    }
    public WWW POST(string url, Dictionary<string, string> post, Action onComplete)
    {
        WWWForm form = new WWWForm();
        foreach (KeyValuePair<string, string> post_arg in post)
        {
            form.AddField(post_arg.Key, post_arg.Value);
        }
        WWW www = new WWW(url, form);
        Debug.Log("API Started13");
        if (gameObject.activeSelf)
        {
            StartCoroutine(WaitForRequest(www, onComplete));
        }
        return www;
    }

    public WWW POST(string url, Action onComplete)
    {
        WWW www = new WWW(url);
        if (gameObject.activeSelf)
        {
            StartCoroutine(WaitForRequest(www, onComplete));
        }

        return www;
    }

    public void updateGold(int gold)
    {
        // gold is whatever the caller passes, such as the negative board price from ChooseBoard;
        // the same value goes to MyPref.setCoins and to the server as gold_amount.
        msg.text = MyPref.getPlayerID() + "pl   gold  " + gold;
        MyPref.setCoins(gold);
        Dictionary<string, int> post = new Dictionary<string, int>();
        // int.Parse throws a FormatException if the stored player id is not a whole number, and
        // then no request is sent.
        post.Add("player_id", int.Parse(MyPref.getPlayerID()));
        post.Add("gold_amount", gold);
        string url = "http://www.game-server.example/app_data/ludo_game_api_web/api/public/player/update_gold";
        POST(url, post, goldResponse);
    }
    void goldResponse()
    {
        // The local balance is shown first, so the label keeps that value when the status is not
        // 1.
        coin.text = MyPref.getCoins() + "";

        JSONObject j = new JSONObject(results);

        msg.text = msg.text + "   " + j.ToString();

        // ToString on a JSON string field keeps its quotes, so they are stripped before the
        // comparison with "1".
        string status = j.GetField("status").ToString().Replace("\"", "");

        if (status == "1")
        {
            string g = j.GetField("gold").ToString().Replace("\"", "");
            coin.text = g;
        }
    }

    public string Results
    {
        get
        {
            return results;
        }
    }

    string results2;

    public string Results2
    {
        get
        {
            return results2;
        }
    }

    IEnumerator WaitForRequest(WWW www, Action onComplete)
    {
        // Yielding a WWW suspends the coroutine until the download finishes.
        yield return www;

        if (www.error == null)
        {
            results = www.text;
        }
        else
        {
            msg.text = msg.text + "  api error  " + www.error;
            Debug.Log("end error");
            // The caller gets a failed status, so it takes down its own marker too.
            results = "{\"status\":\"0\"}";
        }
        // Runs on success and on error alike, then hides the loading overlay.
        onComplete();
        loading.SetActive(false);
    }
}
