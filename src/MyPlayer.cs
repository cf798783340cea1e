/*
 * Runs one seat's turn as a state machine that player_sc steps through plyer.playerProgress.
 * HandleTouch starts a roll, and HandleStriking lands it and queues the value in diceNo. thinking
 * offers each queued value to the legal pieces, move and HandleMovement walk the chosen piece, and
 * handleColliding captures pieces, checks for a win and picks the next state. Online, a roll or a
 * move is resent every two seconds until resetDiceRcvd or resetPuck stops it, and the receiving
 * side uses counts to show or apply each one once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One seat: the local player, the bot in a bot game, or the other device's player online (driven
/// only by packets). player_sc runs each turn through these steps.
/// </summary>
public class MyPlayer : MonoBehaviour
{
    public player_sc plyer;
    public GameObject myPuck1;
    public bool isPlayable;
    public int pottedCount, openPuckCount, startHome;
    public Image[] pottedPuck;
    public Sprite sprite;
    public Sprite[] empty;
    public Sprite[] diceFaces;
    public SoundMGR sound;
    public List<int> diceNo = new List<int>();
    public List<GameObject> diceValues = new List<GameObject>();
    public GameObject selectedPuck;
    public bool isSwitch, isDiceRcvd = true, isPuckRcvd = true;
    public int life;
    int roll, moves;
    float timer;
    Coroutine diceSender, puckSender;

    /// <summary>
    /// Index of this seat in plyer.Players, or -1 if it is not listed; isLocal compares it with
    /// plyer.myIndex.
    /// </summary>
    int seat { get { return Array.IndexOf(plyer.Players, this); } }
    bool isLocal { get { return seat == plyer.myIndex; } }
    /// <summary>
    /// Offline, a seat that is not local is neither local nor remote, so it plays by timer as the
    /// bot.
    /// </summary>
    bool isRemote { get { return !isLocal && plyer.uiManager.isOnline; } }
    /// <summary>
    /// Each child of myPuck1 is one piece of this seat, in sibling order.
    /// </summary>
    IEnumerable<puck> pucks { get { return myPuck1.transform.Cast<Transform>().Select(t => t.GetComponent<puck>()); } }

    Vector3 node(int i)
    {
        // The board from MyPref.getBoard() picks a grid child, and i picks its square.
        // HandleMovement treats squares 0–51 as the track, wrapping with % 52.
        return plyer.grid.transform.GetChild(MyPref.getBoard()).GetChild(i).position;
    }

    GameObject touched()
    {
        // Only a press in this very frame counts; the result is whatever 2D collider lies under
        // the pointer.
        if (!Input.GetMouseButtonDown(0))
        {
            return null;
        }
        Collider2D c = Physics2D.OverlapPoint(Camera.main.ScreenToWorldPoint(Input.mousePosition));
        return c == null ? null : c.gameObject;
    }

    IEnumerator resend(Action send)
    {
        // Loops until StopCoroutine, or StopAllCoroutines in reset, ends it.
        while (true)
        {
            send();
            yield return new WaitForSeconds(2);
        }
    }

    // The local player taps the dice; the bot rolls after a second. The dice spins while it rolls.
    public void HandleTouch()
    {
        // Short-circuiting means only a non-local seat adds to timer, so the bot rolls once a
        // second has built up, while the local player needs a tap on the dice.
        if (isRemote || isSwitch || (isLocal ? touched() != plyer.dice : (timer += Time.deltaTime) < 1))
        {
            return;
        }
        timer = 0;
        // The int overload excludes the upper bound, so the roll is 1 to 6.
        roll = UnityEngine.Random.Range(1, 7);
        plyer.dice.GetComponent<temp_rotation>().enabled = true;
        sound.playDices();
        plyer.playerProgress = player_sc.playerHandle.striking;
        if (plyer.uiManager.isOnline)
        {
            // The lambda captures these copies, so every resend carries the same value. n is the
            // index of this roll in diceNo.
            int no = roll, n = diceNo.Count;
            isDiceRcvd = false;
            diceSender = StartCoroutine(resend(() => PGGameSparksManager.Instance.diceNo(no, n)));
        }
    }

    public void HandleStriking()
    {
        // The dice spins for at least 0.6 s, and online it keeps spinning until isDiceRcvd is
        // true.
        if ((timer += Time.deltaTime) < 0.6f || !isDiceRcvd)
        {
            return;
        }
        timer = 0;
        resetDiceRcvd();
        showDice(roll);
        diceNo.Add(roll);
        // A six rolls again before any piece moves, so values pile up in diceNo.
        plyer.playerProgress = roll == 6 ? player_sc.playerHandle.strike : player_sc.playerHandle.thinking;
    }

    void showDice(int no)
    {
        plyer.dice.GetComponent<SpriteRenderer>().sprite = diceFaces[no - 1];
        // diceValues.Count also tells onlineDiceNo how many rolls have been shown.
        GameObject face = new GameObject(tag + " dice " + no);
        face.AddComponent<Image>().sprite = diceFaces[no - 1];
        diceValues.Add(face);
    }

    // The dice has landed (online: the other device has its value).
    public void resetDiceRcvd()
    {
        if (diceSender != null)
        {
            StopCoroutine(diceSender);
        }
        plyer.dice.GetComponent<temp_rotation>().enabled = false;
        plyer.dice.transform.rotation = Quaternion.identity;
        sound.stopDices();
    }

    // Each value in turn: the pieces it can move pulse until one is chosen; a value that moves
    // nothing is dropped, and with no values left the turn passes on.
    public void thinking()
    {
        if (diceNo.Count == 0)
        {
            plyer.playerProgress = player_sc.playerHandle.waiting;
            return;
        }
        int v = diceNo[0];
        // Yard pieces need a 6. Open pieces may not overshoot endHome: a piece 3 squares short of
        // it is not legal for v = 4.
        List<puck> legal = pucks.Where(p => p.gameObject.activeSelf && !p.isIn && !p.isReset && (p.isOpen ? p.previousCount + v <= p.endHome : v == 6)).ToList();
        if (legal.Count == 0)
        {
            // The value that moves nothing is dropped; the next frame tries the next one.
            diceNo.RemoveAt(0);
            return;
        }
        foreach (puck p in legal)
        {
            p.count = v;
            p.isAnimated = p.isOpen;
            p.isOpenState = !p.isOpen;
        }
        // The bot picks a random legal piece after 0.8 s.
        GameObject chosen = isLocal ? touched() : (timer += Time.deltaTime) > 0.8f ? legal[UnityEngine.Random.Range(0, legal.Count)].gameObject : null;
        puck pick = chosen == null ? null : chosen.GetComponent<puck>();
        // A tap on nothing or on a piece that is not legal keeps the turn waiting.
        if (pick == null || !legal.Contains(pick))
        {
            return;
        }
        timer = 0;
        stopAnimation();
        diceNo.RemoveAt(0);
        if (plyer.uiManager.isOnline)
        {
            // The state is captured before move changes it; n lets the receiver drop repeats.
            int n = ++moves, index = pick.transform.GetSiblingIndex(), from = pick.previousCount;
            bool home = pick.isHome, round = pick.roundcomplete, start = pick.player_start;
            isPuckRcvd = false;
            puckSender = StartCoroutine(resend(() => PGGameSparksManager.Instance.setPuck(v, pick.name, n, index, from, home, false, round, start)));
        }
        move(pick, v);
    }

    // A piece in the yard comes out on its start square; an open one walks v squares.
    void move(puck p, int v)
    {
        selectedPuck = p.gameObject;
        sound.playPuck();
        // A piece leaving the yard lands on startIndex and skips walking.
        if (!p.isOpen)
        {
            p.isOpen = true;
            p.player_start = true;
            openPuckCount++;
            p.previousCount = p.startIndex;
            p.transform.position = node(p.startIndex);
            plyer.playerProgress = player_sc.playerHandle.colliding;
            return;
        }
        p.remainingNo = v;
        plyer.playerProgress = player_sc.playerHandle.movement;
    }

    // Walks the selected piece node by node: round the track, into the home column once round,
    // and into the tray on reaching endHome.
    public void HandleMovement()
    {
        puck p = selectedPuck.GetComponent<puck>();
        // Inside the home column the piece steps +1. At endIndex after a full round it turns into
        // startHome; otherwise it follows the track, 51 → 0.
        int to = p.isHome ? p.previousCount + 1 : p.previousCount == p.endIndex && p.roundcomplete ? startHome : (p.previousCount + 1) % 52;
        // The piece moves 10 units per second; MoveTowards lands exactly on the target, so the
        // equality check ends the step.
        p.transform.position = Vector3.MoveTowards(p.transform.position, node(to), Time.deltaTime * 10);
        if (p.transform.position != node(to))
        {
            return;
        }
        // Reaching square 0 marks the round complete, and reaching startHome marks the piece as
        // home.
        p.roundcomplete |= to == 0;
        p.isHome |= to == startHome;
        p.previousCount = to;
        sound.playPuck();
        // remainingNo counts arrivals, so v = 3 takes three nodes.
        if (--p.remainingNo > 0)
        {
            return;
        }
        // Only a walk ending exactly on endHome pots the piece into tray slot pottedCount.
        if (to == p.endHome)
        {
            p.isIn = true;
            p.pottedCount = pottedCount;
            p.winPos = pottedPuck[pottedCount].transform.position;
            pottedCount++;
            sound.playIN();
        }
        plyer.playerProgress = player_sc.playerHandle.colliding;
    }

    // Landing on another seat's track piece sends it walking home. Four potted pieces win.
    public void handleColliding()
    {
        // Online, the step waits until the other device has acknowledged the move.
        if (!isPuckRcvd)
        {
            return;
        }
        puck p = selectedPuck.GetComponent<puck>();
        // Pieces in the home column or the tray capture nothing.
        if (!p.isHome && !p.isIn)
        {
            foreach (MyPlayer other in plyer.Players.Where(o => o != this && o.isPlayable))
            {
                // A capture matches square indices, so it counts only for another playable seat's
                // open track pieces.
                foreach (puck q in other.pucks.Where(q => q.isOpen && !q.isHome && !q.isReset && q.gameObject.activeSelf && q.previousCount == p.previousCount))
                {
                    q.nextcount = q.previousCount;
                    q.isReset = true;
                    q.reset();
                    // The captured seat's HandleTouch ignores rolls while isSwitch is set.
                    other.isSwitch = true;
                    sound.playMarneWali();
                }
            }
        }
        // A remote seat acknowledges the mirrored move and hands back without checking for a win.
        if (isRemote)
        {
            PGGameSparksManager.Instance.puckRcvd();
            plyer.playerProgress = player_sc.playerHandle.strike;
            return;
        }
        if (pottedCount == 4)
        {
            plyer.winner.Add(this);
            if (plyer.uiManager.isOnline)
            {
                PGGameSparksManager.Instance.setWinner(plyer.uiManager.playerNames[seat].text, tag);
            }
            plyer.uiManager.winnerScreen(plyer.winner);
            return;
        }
        // Values still queued from sixes go back to thinking.
        plyer.playerProgress = diceNo.Count > 0 ? player_sc.playerHandle.thinking : player_sc.playerHandle.waiting;
    }

    // The dice answers taps only on the local player's turn.
    public void enableCollider()
    {
        plyer.dice.GetComponent<Collider2D>().enabled = isLocal;
    }

    public void disableCollider()
    {
        plyer.dice.GetComponent<Collider2D>().enabled = false;
    }

    public void stopAnimation()
    {
        foreach (puck p in pucks)
        {
            p.isAnimated = false;
            p.isOpenState = false;
        }
    }

    public void reset()
    {
        // Stops any resend loops still running.
        StopAllCoroutines();
        pottedCount = 0;
        openPuckCount = 0;
        moves = 0;
        timer = 0;
        diceNo.Clear();
        diceValues.ForEach(Destroy);
        diceValues.Clear();
        selectedPuck = null;
        isSwitch = false;
        isDiceRcvd = true;
        isPuckRcvd = true;
        foreach (Image i in pottedPuck)
        {
            i.sprite = empty[MyPref.getBoard()];
        }
        foreach (puck p in pucks)
        {
            p.isReset = false;
        }
        stopAnimation();
    }

    // The other device rolled (packet 123); a resent value is shown once.
    public void onlineDiceNo(int no, int diceN)
    {
        PGGameSparksManager.Instance.diceNoRcvd();
        // diceN was the sender's diceNo.Count. A first roll arrives with 0 against 0 shown and is
        // displayed; its resend arrives with 0 against 1 and is skipped.
        if (diceN >= diceValues.Count)
        {
            showDice(no);
        }
    }

    // The other device moved a piece (packet 125): the same piece makes the same move here, and
    // the move is answered once made; a resent one is answered at once.
    public void onlineSetPuck(string name, int dice, int diceCount, int index, int nextCount, int isHome, int isIn, int roundcomplete, int player_start)
    {
        // The move was already applied, so it is only acknowledged again to stop the sender.
        if (diceCount <= moves)
        {
            PGGameSparksManager.Instance.puckRcvd();
            return;
        }
        moves = diceCount;
        // Pieces are matched by sibling index, which must agree on both devices.
        puck p = myPuck1.transform.GetChild(index).GetComponent<puck>();
        p.previousCount = nextCount;
        p.isHome = isHome == 1;
        p.isIn = isIn == 1;
        p.roundcomplete = roundcomplete == 1;
        p.player_start = player_start == 1;
        // A piece not yet started stays closed, so move brings it out of the yard; an open one is
        // placed on nextCount and walks dice squares from there.
        p.isOpen = p.player_start;
        if (p.isOpen)
        {
            p.transform.position = node(nextCount);
        }
        move(p, dice);
    }

    public void resetPuck()
    {
        if (puckSender != null)
        {
            StopCoroutine(puckSender);
        }
    }

    public void lifeOnline(int lives)
    {
        life = lives;
    }
}
