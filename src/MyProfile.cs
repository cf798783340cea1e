/*
 * Shows a player's profile panel. Init puts "-" placeholders in the texts, shows the load
 * indicator and posts player_id through API_Manager, passing response as the callback. response
 * parses API_Manager.Results, hides both loading indicators and, when status is "1", fills the
 * texts and starts a coroutine that downloads the profile picture. playerId and aiCount must be
 * set before Init.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class MyProfile : MonoBehaviour {
    public GameServerAPI API_Manager;
    public Text newcoinsText,newnameText,newcountryText,totalWining,gameWin,aiWin,rankTxt;
	public Image newPIc;
	public string playerId,aiCount;
	public GameObject load;

	/// <summary>
	/// Without a connection nothing changes, so the previous values stay on screen.
	/// </summary>
	public void Init(){
        if (UI_Manager.HasConnection ()) {
			load.SetActive(true);
			newcoinsText.text = "-";
			rankTxt.text = "-";

			// aiWin is taken from the local aiCount field, not from the server reply.
			aiWin.text = aiCount;
			newnameText.text = "-";
			totalWining.text ="-";
			newcountryText.text ="-";
			gameWin.text = "-/-";

			Dictionary<string, string> postData = new Dictionary<string, string> ();
			postData.Add ("player_id", playerId);

			string url = "http://www.gameserver.example/app_data/ludo_game_api_web/api/public/player/info";
			API_Manager.POST (url, postData, response);
		}
	}
	private void response()
	{
		API_Manager.loading.SetActive(false);
		load.SetActive (false);
        JSONObject getData = new JSONObject(API_Manager.Results);
		// ToString keeps the JSON quotes around string values, so they are stripped before
		// comparing with "1".
		string status = getData.GetField ("status").ToString ().Replace ("\"", string.Empty);
		JSONObject info = getData.GetField ("info");
		if (status == "1") {
			string full_name = info.GetField ("full_name").ToString ().Replace ("\"", string.Empty);
            // Backslashes are also removed, so an escaped "\/" in the picture URL becomes "/".
            string profile_pic = info.GetField ("profile_pic").ToString ().Replace ("\"", string.Empty).Replace("\\",string.Empty);
			string level = info.GetField ("level").ToString ().Replace ("\"", string.Empty);
			string rank = info.GetField ("rank").ToString ().Replace ("\"", string.Empty);
			string total_earn = info.GetField ("total_earn").ToString ().Replace ("\"", string.Empty);
			string current_gold = info.GetField ("current_gold").ToString ().Replace ("\"", string.Empty);
			string country = info.GetField ("country").ToString ().Replace ("\"", string.Empty);
			string country_flag = info.GetField ("country_flag").ToString ().Replace ("\"", string.Empty);
			string game_won = info.GetField ("game_won").ToString ().Replace ("\"", string.Empty);
			string game_lost = info.GetField ("game_lost").ToString ().Replace ("\"", string.Empty);
			string xp = info.GetField ("xp").ToString ().Replace ("\"", string.Empty);

			newcoinsText.text = current_gold;
			rankTxt.text = rank;

			aiWin.text = aiCount;
			newnameText.text = full_name;
			totalWining.text = total_earn;
			newcountryText.text = country;
			// Shows wins over games played, for example game_won 3 and game_lost 2 give "3/5".
			gameWin.text = game_won + "/" + (int.Parse (game_won) + int.Parse (game_lost));
            // StartCoroutine needs an active object, so the picture is skipped when the panel is
            // closed.
            if (gameObject.activeSelf) { 
				StartCoroutine (downloadPicture (profile_pic, newPIc));
			}
		}
    }

	IEnumerator downloadPicture(string url, Image imageToDisplay)
	{
		WWW www = new WWW (url);  //Create www which will download the image
		yield return www;           //Wait until the image is downloaded

		if (www.error == null)       //If there is no error
		{
			// The pivot (0,0) puts the sprite's origin at its bottom-left corner, and on error the
			// old sprite stays.
			imageToDisplay.sprite = Sprite.Create (www.texture, new Rect (0, 0, www.texture.width, www.texture.height), new Vector2(0,0));
		}

	}

	public void close()
	{
		// Only hides the panel, so the texts keep their values until the next Init.
		gameObject.SetActive (false);
	}
}
