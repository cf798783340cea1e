/*
 * Drives one playing piece: its per-board sprite and start position, a pulsing highlight while it
 * can move, a walk back to start when sent home, and a flight to the win spot when it finishes.
 * INIT must run first, as it caches the colliders and records previousPos and the starting isHome,
 * player_start and roundcomplete flags that reset and resetToOriginal restore. Update picks one
 * mode each frame from isIn, isReset and the open flags.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class puck : MonoBehaviour
{
    public bool isOpen = false, isAnimated =false, isOpenState=false;
    public int previousCount, startIndex, endIndex , endHome, nextcount, remainingNo;
    public bool isHome, player_start, roundcomplete;
    BoxCollider2D boxCollider;
    public CircleCollider2D circleCollider;

    public string tag;
    public bool checkOverlap = false;
    public Vector3 previousPos;


    public float maxScale = 1f;
    public Vector3[] puckInitPos;
    public bool isReset;

    public MyPlayer player;

    bool savedIsHome, savedPlayerStart, savedRoundcomplete;
    public bool isIn;
    public Vector3 winPos;
    public int count;
    public int  layerNo;
    public Sprite[] puckSprite;
    public GameObject particle;
    float angle;
    /// <summary>
    /// Restores the saved flags and start index and lowers the player's open count by one, but
    /// leaves the position alone. The isReset walk in Update moves the piece.
    /// </summary>
    public void reset()
    {
        if (boxCollider != null)
        {

            boxCollider.enabled = false;
            circleCollider.enabled = true;
        }
        player.openPuckCount--;
        previousCount = startIndex;
        remainingNo = 0;
        isHome = savedIsHome;
        player_start = savedPlayerStart; 
        roundcomplete = savedRoundcomplete;
        canWalk = true;
    }

    /// <summary>
    /// Full restart: it also zeroes count and the player's open count, jumps straight to
    /// previousPos and sets this piece's potted slot to the current board's empty sprite.
    /// </summary>
    public void resetToOriginal()
    {
        if (boxCollider != null)
        {

            boxCollider.enabled = false;
            circleCollider.enabled = true;
        }
        isIn = false;
        count = 0;
        isOpen = false;
        player.openPuckCount = 0;
        previousCount = startIndex;
        remainingNo = 0;
        isHome = savedIsHome;
        player_start = savedPlayerStart;
        roundcomplete = savedRoundcomplete;
        transform.position = previousPos;
        player.pottedPuck[pottedCount].sprite = player.empty[MyPref.getBoard()];
    }
    public void INIT() {

        if (puckSprite.Length > 0)
        {

            GetComponent<SpriteRenderer>().sprite = puckSprite[MyPref.getBoard()];
        }
        isOpen = false;
        isAnimated = false;
        isOpenState = false;
        boxCollider = this.GetComponent<BoxCollider2D>();
        circleCollider = this.GetComponent<CircleCollider2D>();

        if (boxCollider != null){

            boxCollider.enabled = false;
            circleCollider.enabled = true;
        }

        previousCount = startIndex;
        nextcount = previousCount;
        if (puckInitPos.Length > 0)
        {

            this.transform.localPosition = puckInitPos[MyPref.getBoard()];
        }
        previousPos = this.transform.position;
        savedIsHome = isHome;
        savedPlayerStart = player_start;
        savedRoundcomplete = roundcomplete;



    }


    bool canWalk = true;
    IEnumerator NextMove() {
        yield return new WaitForSeconds(0.02f);
        nextcount--;
        // Board squares are indexed 0 to 51, so stepping back from 0 wraps to 51.
        if (nextcount < 0) {

            nextcount = 51;
        }
        canWalk = true;
    }

    public int pottedCount;
    float ypos;
    // Update is called once per frame
    void Update()
    {if(isIn )
        {
            this.transform.position = Vector3.MoveTowards(this.transform.position,winPos,Time.deltaTime*30);
            this.transform.localScale = Vector3.MoveTowards(this.transform.localScale,Vector3.one*0.25f,Time.deltaTime*10);
            // MoveTowards lands exactly on its target, so this match ends the flight. Deactivating
            // the object also stops Update.
            if (this.transform.position == winPos)
            {
                this.gameObject.SetActive(false);
                player.pottedPuck[pottedCount].sprite = player.sprite;
                player.pottedPuck[pottedCount].gameObject.transform.localScale = Vector3.one*0.25f;
            }
            return;
        }
        if (isReset == true)
        {
            // On reaching its own start square it heads straight for previousPos; canWalk stays
            // false, so the square-by-square walk stops.
            if (nextcount == startIndex) {
                this.transform.position = Vector3.MoveTowards(this.transform.position, previousPos, Time.deltaTime * 30);
                canWalk = false;
            }
            // Steps backward one grid child at a time under the current board's child and lowers
            // nextcount only on arriving at a square, so the piece follows the board path instead
            // of cutting across.
            if (this.transform.position != player.plyer.grid.transform.GetChild(MyPref.getBoard()).transform.GetChild(startIndex).transform.position&&canWalk)
            {
                this.transform.position = Vector3.MoveTowards(this.transform.position, player.plyer.grid.transform.GetChild(MyPref.getBoard()).transform.GetChild(nextcount).transform.position, Time.deltaTime * 60);

                if (this.transform.position == player.plyer.grid.transform.GetChild(MyPref.getBoard()).transform.GetChild(nextcount).transform.position)
                {
                    nextcount--;
                    if (nextcount < 0)
                    {

                        nextcount = 51;
                    }
                }
            }
            isOpen = false;


            if (this.transform.position == previousPos)
            {
                isReset = false;
                player.isSwitch = false;
            }

        }
        else if (isOpen == true && isAnimated == true || isOpenState)
        {
            // The pulse runs only while the move count would not carry the piece past endHome.
            // Otherwise control falls through and the normal look is restored.
            if (this.previousCount + count <= endHome)
            {
                if (boxCollider != null && !boxCollider.enabled)
                {

                    boxCollider.enabled = true;
                }
                if (boxCollider != null && circleCollider.enabled)
                {

                    circleCollider.enabled = false;
                }
                angle += 5;
                angle %= 180;
                // The angle climbs 5 per frame and wraps at 180, so the sine rises from 0 to 1 and
                // falls back. At 90 degrees scale is 0.4 and the piece is 1.2 × maxScale. At 0 it
                // is 0.8 × maxScale.
                float scale = Mathf.Sin(angle * Mathf.Deg2Rad) * 0.4f;
                // The old order is saved only while it is not 10, so later frames do not overwrite
                // it with the raised value set below.
                if (GetComponent<SpriteRenderer>().sortingOrder != 10)
                {

                    layerNo = GetComponent<SpriteRenderer>().sortingOrder;
                }
                GetComponent<SpriteRenderer>().sortingOrder = 10;
                this.transform.localScale = new Vector3((scale + 0.8f) * maxScale, (scale + 0.8f) * maxScale, (scale + 0.8f) * maxScale);

                return;
            }
        }
        // Reached in reset mode and whenever the piece is not pulsing, so these frames restore
        // full scale, the saved sorting order and the circle collider.
        angle = 0;
        GetComponent<SpriteRenderer>().sortingOrder = layerNo;

        this.transform.localScale = new Vector3(maxScale, maxScale, maxScale);
        if (boxCollider != null && boxCollider.enabled)
        {

            boxCollider.enabled = false;
        }
        if (boxCollider != null && !circleCollider.enabled)
        {

            circleCollider.enabled = true;
        }
    }


}
