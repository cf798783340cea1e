/*
 * Slides a carousel of board previews across the screen and lets the player pick or buy a board,
 * with purchases and the choice kept through MyPref. Every frame each board eases toward its entry
 * in boardPos. next and prevs push the current board off to one side and put the new one at screen
 * centre, then refresh the checkmark, the arrow buttons and the buy button with its price from
 * coinVal. Board 0 is marked unlocked at every Start, and buying spends coins through the
 * UI_Manager's API_Manager before the board is unlocked.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChooseBoard : MonoBehaviour {
    public GameObject[] boards;
    public Vector3[] boardPos;
    private float posY;
    private float posX;
    private int currentIndex;
    public Image click;
    public Sprite check,uncheck;
    public GameObject nextI,prevI;
    public GameObject buy;
    /// <summary>
    /// Price for each board index; board 0 costs nothing.
    /// </summary>
    private int[] coinVal = new int[] {0,1000,2000,5000};
    // Use this for initialization
    void Start ()
    {
        MyPref.setBoardUnlock(0);

        if (MyPref.getBoard()==0)
        {
            click.sprite = check;
        }
        else
        {
            click.sprite = uncheck;
        }
        // Screen centre in pixels; e.g. on 1920x1080 a board rests at (960,540), off-screen right
        // is (2880,540) and off-screen left is (-960,540).
        posX = Screen.width / 2;
        posY = Screen.height / 2;
        boardPos[0] = new Vector3(posX, posY, 0);
        boardPos[1] = new Vector3(posX+Screen.width, posY, 0);
        boardPos[2] = new Vector3(posX+Screen.width, posY, 0);
    }
	
	// Update is called once per frame
	void Update ()
    {
        for(int i =0;i<4;i++)
        {
            // The lerp factor is deltaTime*5; at 60 fps that is about 0.083, so each frame closes
            // roughly 8% of the remaining gap and the slide eases out.
            boards[i].transform.position = Vector3.Lerp(boards[i].transform.position, boardPos[i], Time.deltaTime * 5);
            Debug.Log(boards[i].transform.position);
        }
	}
    public void next()
    {
        prevI.SetActive(true);
        // The current board moves to the left slot before the index advances, so the next board
        // can take the centre slot.
        boardPos[currentIndex] = new Vector3(-posX, posY, 0);
        currentIndex++;
        boardPos[currentIndex] = new Vector3(posX, posY, 0);
        if(MyPref.getBoard() == currentIndex)
        {
            click.sprite = check;
        }
        else
        {
            click.sprite = uncheck;
        }
        // Index 3 is the last board, so the forward arrow hides there.
        if(currentIndex>=3)
        {
            nextI.SetActive(false);
        }
        buy.transform.GetChild(0).GetComponent<Text>().text = coinVal[currentIndex]+"";

        if (!MyPref.getBoardUnlock(currentIndex))
        {
            buy.SetActive(true);
        }
        else
        {
            buy.SetActive(false);
        }
    }
    public void choose()
    {
        Debug.Log(currentIndex);
        MyPref.setBoard(currentIndex);
        click.sprite = check;
    }
    public void buyClik()
    {
        // Checks the locally stored balance; the server is then sent the negative price, e.g.
        // -2000 for board 2.
        if(MyPref.getCoins() >= coinVal[currentIndex])
        {
            FindObjectOfType<UI_Manager>().API_Manager.updateGold(-1 * coinVal[currentIndex]);
            MyPref.setBoardUnlock(currentIndex);
            buy.SetActive(false);
        }
        else
        {
            FindObjectOfType<UI_Manager>().noCoins.SetActive(true);
        }
        
    }
    public void prevs()
    {
        nextI.SetActive(true);
        // Going back, the current board returns to the off-screen right slot.
        boardPos[currentIndex] = new Vector3(posX+Screen.width, posY, 0);
        currentIndex--;
       if(MyPref.getBoardUnlock(currentIndex))
        {
            buy.SetActive(true);
        }
        else
        {
            buy.SetActive(false);
        }
        if (currentIndex <= 0)
        {
            prevI.SetActive(false);
        }
        boardPos[currentIndex] = new Vector3(posX, posY, 0);
        if (MyPref.getBoard() == currentIndex)
        {
            click.sprite = check;
        }
        else
        {
            click.sprite = uncheck;
        }

        buy.transform.GetChild(0).GetComponent<Text>().text = coinVal[currentIndex] + "";

        // This check sets the buy button's final state for the new index: it shows only while that
        // board is still locked.
        if (!MyPref.getBoardUnlock(currentIndex))
        {
            buy.SetActive(true);
        }
        else
        {
            buy.SetActive(false);
        }
    }
}
