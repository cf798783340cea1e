/*
 * Keeps a stake picked from five fixed coin amounts and shares it through the static coin field,
 * with a payout label showing twice the stake. onPlus and onMinus step an index through the table
 * and hide the button at each end. No and reset go back to the smallest stake, and No also clears
 * the table flag on whichever UI manager is present and closes this panel.
 */
using GameSparks.Api.Messages;
using GameSparks.Core;
using UnityEngine;
using UnityEngine.UI;

public class Bet : MonoBehaviour
{
    public Text text;
    public Text winAMount;
    public GameObject plus;
    public GameObject min;
    /// <summary>
    /// Static, so other scripts can read the current stake without holding a reference to this
    /// panel.
    /// </summary>
    public static int coin;
    private int coinIndex;
    private int[] coins = new int[] {500, 1000, 2000, 5000, 10000};
	// Use this for initialization
	void Start ()
    {
        coin = coins[coinIndex];
        text.text = coin + "Coins";
	}
	
	public void onPlus()
    {
        // The index stops at 4, the last slot; a press at index 3 moves to 10000 and hides plus.
        if(coinIndex<4)
        {
            coinIndex++;
        }
        if (coinIndex == 4)
        {
            plus.SetActive(false);
        }
        min.SetActive(true);
        coin = coins[coinIndex];
        text.text = coin + "";
        // The payout is twice the stake, e.g. a 2000 stake shows 4000.
        winAMount.text = coin *2 + "";
    }
    public void onMinus()
    {
        if (coinIndex > 0)
        {
            coinIndex--;
        }
        if (coinIndex == 0)
        {
            min.SetActive(false);
        }
        plus.SetActive(true);
        coin = coins[coinIndex];
        text.text = coin + "";
        winAMount.text = coin * 2 + "";
    }
    public void No()
    {
        // Tries UI_Manager first and falls back to UI_ManagerSnake when the scene has no
        // UI_Manager.
        if(FindObjectOfType<UI_Manager>() != null)
        {
            FindObjectOfType<UI_Manager>().isTable = false;
        }
        else
        {
            FindObjectOfType<UI_ManagerSnake>().isTable = false;
        }
       
        min.SetActive(false);
        coinIndex = 0;
        coin = coins[coinIndex];
        text.text = coin + "";
        winAMount.text = coin * 2 + "";
        gameObject.SetActive(false);
    }
    public void reset()
    {
        min.SetActive(false);
        plus.SetActive(true);
        coinIndex = 0;
        coin = coins[coinIndex];
        text.text = coin + "";
        winAMount.text = coin * 2 + "";
    }
}
