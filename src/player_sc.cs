/*
 * Runs a four-seat, turn-based board game. Each frame, Update calls Handle_player for the seat
 * held in playerChance, and Handle_player drives that seat's MyPlayer through the stages held in
 * playerProgress. The waiting stage clears the seat's dice and picks the next seat; offline, it
 * highlights that seat through setPlayerVisibility and returns to strike. Online, only seats 0 and
 * 2 take part: their piece states are packed into a Vector3 array and potted counts into a
 * Vector2, then sent through PGGameSparksManager.nextTurn, and playNextTurn or setMyTurn unpack a
 * received state and hand control to the seat mapped from the peer id. Update also ends an online
 * game after a long disconnect and passes the turn once the shared timer passes 25. INIT picks the
 * board before play, and replay resets seats and pieces for a new round.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
public class player_sc : MonoBehaviour {
	
	/// <summary>
	/// Stages of one seat's turn, stored in playerProgress; Handle_player runs the code for the
	/// current stage once per frame until something else assigns a new stage.
	/// </summary>
	public enum playerHandle {strike=0, striking, thinking, colliding, movement,waiting};
	
	/// <summary>
	/// The order matters: each value is cast to and from a seat index, so yellow is seat 0, blue 1,
	/// red 2 and green 3, matching Players, dicePos and playersAvatar.
	/// </summary>
	enum playertype { yellow, blue, red , green};

	/// <summary>
	/// Whose turn it is; Update maps it to a seat index for Handle_player.
	/// </summary>
	playertype playerChance;
	public playerHandle playerProgress;

	/// <summary>
	/// Indexed by seat 0 to 3; online play reads and writes only seats 0 and 2.
	/// </summary>
	public MyPlayer[] Players;

	public UI_Manager uiManager;

	/// <summary>
	/// Dice position for each seat, applied by setPlayerVisibility when a seat's turn starts.
	/// </summary>
	public Vector3[] dicePos;
	

	public GameObject[] playersAvatar;
	

	/// <summary>
	/// Filled when a disconnect decides the game, and cleared by replay.
	/// </summary>
	public List<MyPlayer> winner = new List<MyPlayer>();

	public GameObject dice,grid;
 
	/// <summary>
	/// startingPlayer is the seat that moves first after INIT or replay.
	/// </summary>
	public int PlayerIndex , startingPlayer ;

	public SpriteRenderer ludoSprite;

	public Sprite[] boards;

	/// <summary>
	/// Seat of the local player; in a game against AI, the device vibrates when the turn reaches
	/// this seat.
	/// </summary>
	public int myIndex;

	/// <summary>
	/// Counted up every frame in Handle_player; the movement stage resets it, and the colliding
	/// stage resets it once it passes 4 s.
	/// </summary>
	float myTimer = 0;
	
	/// <summary>
	/// Paces online turn messages in the waiting stage; playNextTurn and setMyTurn reset it to 0.
	/// </summary>
	float timer = 0;

	/// <summary>
	/// Counts seconds while isOnceOwn is set; after 70 s, Update clears both.
	/// </summary>
	float timerTickTick = 0f;

	/// <summary>
	/// Ensures the 25-unit turn timeout in Update fires only once; playNextTurn, setMyTurn and the
	/// online waiting branch clear it again.
	/// </summary>
	bool isOnce = false;

	bool isOnceOwn = false;

	public List<MyPlayer> Previous = new List<MyPlayer>();

	/// <summary>
	/// Number of seats the waiting stage cycles through with modulo.
	/// </summary>
	int MaxPlayer = 4;

	/// <summary>
	/// Seat highlighted most recently, so setPlayerVisibility can dim it; it starts at 1, so the
	/// first call dims seat 1's avatar.
	/// </summary>
	int prev = 1;

	/// <summary>
	/// Seconds of continuous disconnection in an online game; it goes back to 0 on any frame that
	/// is not both disconnected and online.
	/// </summary>
	float disconnectTime;

    /// <summary>
    /// Seat that gets the turn from the last received turn message: peer 1 maps to seat 0, any
    /// other peer to seat 2. It stays -1 until a message arrives.
    /// </summary>
    int newGenIndex = -1;

    /// <summary>
    /// Must run before play starts. MyPref.getBoard() must index both boards and one of the first
    /// four grid children, because it selects both the board sprite and the node grid.
    /// </summary>
    public void INIT()
    {
		setPlayerVisibility(startingPlayer);

		playerChance = (playertype)startingPlayer;
		playerProgress = playerHandle.strike;


		ludoSprite.sprite = boards[MyPref.getBoard()];


		// Only the grid child for the chosen board stays active; IsBoardNode and the piece
		// placement in playNextTurn read node positions from that same child.
		for (int i = 0; i < 4; i++)
		{

			if (i == MyPref.getBoard())
			{
				grid.transform.GetChild(i).gameObject.SetActive(true);
			}
			else
			{
				grid.transform.GetChild(i).gameObject.SetActive(false);
			}
		}
	}

    /// <summary>
    /// Runs one frame of the given seat's turn. Every stage except waiting only forwards to the
    /// seat's MyPlayer; waiting ends the turn and decides who plays next.
    /// </summary>
    void Handle_player(int index)
    {
		
		myTimer += Time.deltaTime;

		switch(playerProgress)
        {

            // Called every frame while in strike, so the seat keeps polling for input and keeps
            // its collider enabled until MyPlayer moves the stage on.
            case playerHandle.strike:
											Players[index].HandleTouch();
											Players[index].enableCollider();
                                            
			break;

			case playerHandle.striking:
											Players[index].HandleStriking();
											break;

			// Resets the shared turn timer each frame while thinking, so the 25-unit timeout in
			// Update cannot fire during this stage.
			case playerHandle.thinking:
											PGGameSparksManager.Instance.myTimer = 0;
											Players[index].thinking();
										    break;

			case playerHandle.movement:     myTimer = 0;
											Players[index].HandleMovement();
											break;
			// Resetting here only stops myTimer from growing without bound; handleColliding runs
			// in either case.
			case playerHandle.colliding:	if(myTimer > 4f)
											{
												myTimer = 0f;
											}

											Players[index].handleColliding();

											break;

			// Runs every frame for as long as playerProgress stays waiting, so each step below
			// must be safe to repeat.
			case playerHandle.waiting:	


											// Clears this seat's dice numbers and destroys its
											// dice objects, so the next turn starts with none.
											Players[index].diceNo.Clear();

											for(int i =0; i < Players[index].diceValues.Count ; i++)
											{
												Destroy(Players[index].diceValues[i]);
											}
											Players[index].diceValues.Clear();


											Players[index].disableCollider();


											// A puck whose overlap check is left on would go on
											// testing collisions after the turn ends, so it is
											// switched off first.
											if(Players[index].selectedPuck != null)
											Players[index].selectedPuck.GetComponent<puck>().checkOverlap = false;

																				// Next seat in rotation, wrapping round with the
																				// seat count; for example, seat 3 gives (3 + 1) % 4
																				// = 0.
																				int newIndex = index + 1;

																				newIndex = newIndex % MaxPlayer;



																				// An unplayable seat is skipped without leaving
																				// waiting: it becomes current, so next frame this
																				// same block runs for it and advances again.
																				// Unplayable seats are passed over one per frame
																				// this way.
																				if( !Players[newIndex].isPlayable)
																				{
																					playerChance = (playertype) newIndex;
																					playerProgress = playerHandle.waiting;
																				}

																				else if(Players[newIndex].isPlayable)
																				{
																					 // A seat with more than three potted pieces is
																					 // skipped in the same way as an unplayable one.
																					 if (Players[newIndex].pottedCount > 3)
																					 {
																					     playerChance = (playertype)newIndex;
																					     playerProgress = playerHandle.waiting;
																					 }

																						else if(uiManager.isOnline)
																						{
																							// Online, the local state is not changed here. The
																							// turn is passed by message, and this seat stays in
																							// waiting until playNextTurn or setMyTurn switches
																							// the stage.
																							if(PGGameSparksManager.Instance.currentPeerr == PGGameSparksManager.Instance.GetMyPeerId() )
																							{

																								
																						isOnce = false;
																								// newIndex now holds the receiving peer id, not a
																								// seat: peer 1 sends to 2, and any other peer sends
																								// to 1.
																								newIndex = PGGameSparksManager.Instance.GetMyPeerId() == 1? 2 : 1;
																							

																									// The first send happens after 1 s in waiting.
																									// Setting timer to 0.5 afterwards means the same
																									// state is sent again every further 0.5 s while the
																									// stage is unchanged.
																									timer += Time.deltaTime;

																									if(timer > 1)
																									{
																											// Packs both online seats into one array: x holds
																											// seat 0's piece j and y holds seat 2's piece j. An
																											// open, active piece stores its previousCount node;
																											// otherwise it stores -2 if inactive, then -1 if not
																											// open. The later check wins, so an inactive piece
																											// that is not open is sent as -1.
																											Vector3[] arrayOfPiecesPos = new Vector3[4];

																						                    Vector2 pottedCount = new Vector2(0, 0);

																						                    MyPlayer player1 = Players[0];


																						                    pottedCount.x = player1.pottedCount;

																											for(int j =0 ; j < player1.myPuck1.transform.childCount;j++)
																											{
																												puck piece = player1.myPuck1.transform.GetChild(j).GetComponent<puck>();

																												if(piece.isOpen && piece.gameObject.activeSelf)
																												{
																													arrayOfPiecesPos[j] = new Vector3(piece.previousCount,0,0);
																												}
																												else
																												{
																													if(!piece.gameObject.activeSelf)
																														arrayOfPiecesPos[j] = new Vector3(-2,0,0);

																													if(!piece.isOpen)
																														arrayOfPiecesPos[j] = new Vector3(-1,0,0);
																												}
																											}

																											// Rewrites each slot keeping the x that seat 0 set
																											// and filling in y for seat 2's piece with the same
																											// index.
																											MyPlayer player2 = Players[2];

																						                    pottedCount.y = player2.pottedCount;

																											for(int j =0 ; j < player2.myPuck1.transform.childCount;j++)
																											{
																												puck piece = player2.myPuck1.transform.GetChild(j).GetComponent<puck>();

																												if(piece.isOpen && piece.gameObject.activeSelf)
																												{
																													arrayOfPiecesPos[j] = new Vector3(arrayOfPiecesPos[j].x,piece.previousCount,0);
																												}
																												else
																												{
																													if(!piece.gameObject.activeSelf)
																														arrayOfPiecesPos[j] = new Vector3(arrayOfPiecesPos[j].x,-2,0);

																													if(!piece.isOpen)
																														arrayOfPiecesPos[j] = new Vector3(arrayOfPiecesPos[j].x,-1,0);
																												}
																											}
																											
																											// Potted counts travel beside the array, with seat 0
																											// in x and seat 2 in y, so the receiver can restore
																											// both.
																											PGGameSparksManager.Instance.nextTurn(newIndex,arrayOfPiecesPos, pottedCount);
																											timer = 0.50f;
																									}
																							}
																							else
																							{
																								// When the turn does not belong to this peer, the
																								// message is sent with this peer's own id every 1.5
																								// s; the array and potted counts are built the same
																								// way as above.
																								timer += Time.deltaTime;

																								if(timer > 1.5f)
																								{
																									timer = 0;

																							isOnce = false;
																									newIndex = PGGameSparksManager.Instance.GetMyPeerId();

																									Vector3[] arrayOfPiecesPos = new Vector3[4];

																					            Vector2 pottedCount = new Vector2(0, 0);

																					            MyPlayer player1 = Players[0];


																					            pottedCount.x = player1.pottedCount;

																									for(int j =0 ; j < player1.myPuck1.transform.childCount;j++)
																									{
																										puck piece = player1.myPuck1.transform.GetChild(j).GetComponent<puck>();

																										if(piece.isOpen && piece.gameObject.activeSelf)
																										{
																											arrayOfPiecesPos[j] = new Vector3(piece.previousCount,0,0);
																										}
																										else
																										{
																											if(!piece.gameObject.activeSelf)
																												arrayOfPiecesPos[j] = new Vector3(-2,0,0);

																											if(!piece.isOpen)
																												arrayOfPiecesPos[j] = new Vector3(-1,0,0);
																										}
																									}

																									MyPlayer player2 = Players[2];

																					            pottedCount.y = player2.pottedCount;

																									for(int j =0 ; j < player2.myPuck1.transform.childCount;j++)
																									{
																										puck piece = player2.myPuck1.transform.GetChild(j).GetComponent<puck>();

																										if(piece.isOpen && piece.gameObject.activeSelf)
																										{
																											arrayOfPiecesPos[j] = new Vector3(arrayOfPiecesPos[j].x,piece.previousCount,0);
																										}
																										else
																										{
																											if(!piece.gameObject.activeSelf)
																												arrayOfPiecesPos[j] = new Vector3(arrayOfPiecesPos[j].x,-2,0);

																											if(!piece.isOpen)
																												arrayOfPiecesPos[j] = new Vector3(arrayOfPiecesPos[j].x,-1,0);
																										}
																									}
																									

																									PGGameSparksManager.Instance.nextTurn(newIndex,arrayOfPiecesPos, pottedCount);
																								}

																							}
																						}


																					else
																					{


																					        // Without braces, this condition guards only the
																					        // vibration, so the turn handover below happens
																					        // whatever it evaluates to.
																					        if (uiManager.isWithAI && newIndex == myIndex)
					                                                                        if (MyPref.getVib()) Handheld.Vibrate();

																								// Offline handover: the next seat becomes current,
																								// its avatar and dice are highlighted, and its turn
																								// restarts at strike.
																								playerChance = (playertype)newIndex;
																						
																						
																					        setPlayerVisibility(newIndex);

																							playerProgress = playerHandle.strike;
																					}

																				}


										break;
		}		
    }


	/// <summary>
	/// True only when node is a valid child index of the active board's grid, so a received value
	/// can be used with GetChild without going out of range.
	/// </summary>
	private bool IsBoardNode(int node)
	{
		return node >= 0 && node < grid.transform.GetChild(MyPref.getBoard()).childCount;
	}

	/// <summary>
	/// True only when pottedCount can index pottedPuck, checked before that slot's sprite is set.
	/// </summary>
	private static bool IsPottedSlot(MyPlayer player)
	{
		return player.pottedCount >= 0 && player.pottedCount < player.pottedPuck.Count();
	}

    /// <summary>
    /// Potted counts of the two online seats, seat 0 in x and seat 2 in y, in the same layout as
    /// the turn messages.
    /// </summary>
    public Vector2 getPottedCount()
    {
		 Vector2 pottedCount = new Vector2(0, 0);

					            MyPlayer player1 = Players[0];


					            pottedCount.x = player1.pottedCount;

			MyPlayer player2 = Players[2];

			pottedCount.y = player2.pottedCount;
			return pottedCount;
	}

	/// <summary>
	/// Builds the same per-piece array as the waiting stage, with seat 0 in x and seat 2 in y,
	/// using codes -2 and -1 for pieces not on the board.
	/// </summary>
	public Vector3[] getPuckPos()
	{
		

											Vector3[] arrayOfPiecesPos = new Vector3[4];

						                    MyPlayer player1 = Players[0];

											for(int j =0 ; j < player1.myPuck1.transform.childCount;j++)
											{
												puck piece = player1.myPuck1.transform.GetChild(j).GetComponent<puck>();

												// Slots past a seat's child count keep 0 in that
												// component, because the array starts zeroed.
												if(piece.isOpen && piece.gameObject.activeSelf)
												{
													arrayOfPiecesPos[j] = new Vector3(piece.previousCount,0,0);
												}
												else
												{
													if(!piece.gameObject.activeSelf)
														arrayOfPiecesPos[j] = new Vector3(-2,0,0);

													if(!piece.isOpen)
														arrayOfPiecesPos[j] = new Vector3(-1,0,0);
												}
											}

						                    MyPlayer player2 = Players[2];

											for(int j =0 ; j < player2.myPuck1.transform.childCount;j++)
											{
												puck piece = player2.myPuck1.transform.GetChild(j).GetComponent<puck>();

												if(piece.isOpen && piece.gameObject.activeSelf)
												{
													arrayOfPiecesPos[j] = new Vector3(arrayOfPiecesPos[j].x,piece.previousCount,0);
												}
												else
												{
													if(!piece.gameObject.activeSelf)
														arrayOfPiecesPos[j] = new Vector3(arrayOfPiecesPos[j].x,-2,0);

													if(!piece.isOpen)
														arrayOfPiecesPos[j] = new Vector3(arrayOfPiecesPos[j].x,-1,0);
												}
											}

											return arrayOfPiecesPos;
	}

	/// <summary>
	/// Applies a received turn message. Both seats' dice are cleared, the opponent's pieces and
	/// potted count are taken from the message when the turn passes to this peer, and control goes
	/// to the seat mapped from currentPeer.
	/// </summary>
	public void playNextTurn(int currentPeer, Vector3[] puckPos, Vector2 pottedCount)
	{
		uiManager.hideWaitingdia();

											// Clearing isOnce lets the 25-unit timeout in Update
											// fire again for the new turn.
											isOnce = false;

						// Resetting the shared timer makes the new turn start with a full timeout.
						PGGameSparksManager.Instance.myTimer = 0;

		                                                        
		                    // Null entries are skipped because a dice object may already have been
		                    // destroyed; the list is then emptied.
		                    for(int j =0 ;  j < Players[0].diceValues.Count; j++)
		                    { 
		                        if(Players[0].diceValues[j] != null)
		                            Destroy(Players[0].diceValues[j]);
		                    }

		                    Players[0].diceValues.Clear();

		                    Players[0].stopAnimation();



		                    for(int j =0;  j < Players[2].diceValues.Count; j++)
		                    {
		                        if(Players[2].diceValues[j] != null)
		                        Destroy(Players[2].diceValues[j]);

		                    }

		                    Players[2].diceValues.Clear();

		                    Players[2].stopAnimation();


                    // Restarts the waiting-stage send timer, so a later waiting phase starts
                    // counting from zero.
                    timer = 0;

                    if(currentPeer == PGGameSparksManager.Instance.GetMyPeerId())
                        if (MyPref.getVib()) Handheld.Vibrate();

		                    // Peer 1 owns seat 0, and any other peer owns seat 2.
		                    if(currentPeer == 1)
		                        newGenIndex = 0;
		                    else
		                        newGenIndex = 2;


		                    // State is applied only when the turn moves to this peer. Then the
		                    // sender's seat is the other one: newGenIndex 2 means this peer is not
		                    // peer 1, so seat 0 is updated from x; otherwise seat 2 is updated
		                    // from y.
		                    if(currentPeer == PGGameSparksManager.Instance.GetMyPeerId())
		                    {

		                        if(newGenIndex == 2)
		                        {
		                            MyPlayer player = Players[0];

		                            Debug.Log(player.tag);
		                            player.pottedCount =(int) pottedCount.x;

		                            // Bounded by both the piece count and the array length, so a
		                            // shorter message leaves the remaining pieces untouched.
		                            for(int i =0 ; i < player.myPuck1.transform.childCount && i < puckPos.Length;i++)
		                            {
		                                // A valid node for an active piece moves it onto that node
		                                // of the current board. For example, x = 12 puts the piece
		                                // on grid child 12 and sets its previousCount to 12.
		                                if((int) puckPos[i].x != -1 && (int)puckPos[i].x != -2 && IsBoardNode((int)puckPos[i].x) && player.myPuck1.transform.GetChild(i).gameObject.activeSelf)
		                                {
		                                    player.myPuck1.transform.GetChild(i).position = grid.transform.GetChild(MyPref.getBoard()).transform.GetChild((int)puckPos[i].x).transform.position;
		                                    player.myPuck1.transform.GetChild(i).GetComponent<puck>().previousCount = (int) puckPos[i].x;

		                                    Debug.Log(player.myPuck1.transform.GetChild(i).GetComponent<puck>().previousCount);


		                                    puck puck = player.myPuck1.transform.GetChild(i).GetComponent<puck>();

		                                    // A node at or after the seat's startHome and before
		                                    // this piece's endHome marks the piece as home.
		                                    if((int) puckPos[i].x >= player.startHome && (int) puckPos[i].x < player.myPuck1.transform.GetChild(i).GetComponent<puck>().endHome)
		                                    {
		                                        player.myPuck1.transform.GetChild(i).GetComponent<puck>().isHome = true;
		                                    }
		                                }
		                                else if((int)puckPos[i].x == -2)
		                                {
		                                    // Code -2 removes a piece only once: the isIn and
		                                    // activeSelf checks keep a repeated message from
		                                    // counting it again. The sprite slot at the received
		                                    // pottedCount is then filled.
		                                    if(player.myPuck1.transform.GetChild(i).gameObject.activeSelf  && !player.myPuck1.transform.GetChild(i).GetComponent<puck>().isIn)
		                                    {
		                                        player.myPuck1.transform.GetChild(i).GetComponent<puck>().isIn = true;
		                                        player.myPuck1.transform.GetChild(i).gameObject.SetActive(false);
		                                        if(IsPottedSlot(player))
		                                        player.pottedPuck[player.pottedCount].sprite = player.sprite;
		                                    }
		                                }
											else if((int) puckPos[i].x == -1)
											{
												// Code -1 puts the piece back at its stored
												// previousPos.
												player.myPuck1.transform.GetChild(i).transform.position = player.myPuck1.transform.GetChild(i).GetComponent<puck>().previousPos;
                                            }
		                            }
		                        }
		                        else
		                        {
		                            // Mirror of the seat 0 branch, reading y for seat 2's pieces
		                            // and potted count.
		                            MyPlayer player = Players[2];

		                            Debug.Log(player.tag);

		                            player.pottedCount =(int) pottedCount.y;


		                            for(int i =0 ; i < player.myPuck1.transform.childCount && i < puckPos.Length;i++)
		                            {
		                                if((int) puckPos[i].y != -1 && (int) puckPos[i].y != -2 && IsBoardNode((int)puckPos[i].y) && player.myPuck1.transform.GetChild(i).gameObject.activeSelf)
		                                {
		                                    player.myPuck1.transform.GetChild(i).position = grid.transform.GetChild(MyPref.getBoard()).transform.GetChild((int)puckPos[i].y).transform.position;
		                                    player.myPuck1.transform.GetChild(i).GetComponent<puck>().previousCount = (int) puckPos[i].y;

		                                    Debug.Log(player.myPuck1.transform.GetChild(i).GetComponent<puck>().previousCount);


		                                    puck puck = player.myPuck1.transform.GetChild(i).GetComponent<puck>();

		                                    if((int) puckPos[i].y >= player.startHome && (int)puckPos[i].y < player.myPuck1.transform.GetChild(i).GetComponent<puck>().endHome)
		                                    {
		                                        player.myPuck1.transform.GetChild(i).GetComponent<puck>().isHome = true;
		                                    }
		                                }
		                                else  if((int)puckPos[i].y == -2)
		                                {
		                                    if(player.myPuck1.transform.GetChild(i).gameObject.activeSelf  && !player.myPuck1.transform.GetChild(i).GetComponent<puck>().isIn)
		                                    {
		                                        player.myPuck1.transform.GetChild(i).GetComponent<puck>().isIn = true;
		                                       player.myPuck1.transform.GetChild(i).gameObject.SetActive(false);
		                                        if(IsPottedSlot(player))
		                                        player.pottedPuck[player.pottedCount].sprite = player.sprite;
		                                    }
		                                }
											else  if((int)puckPos[i].y == -1)
											{
												player.myPuck1.transform.GetChild(i).transform.position = player.myPuck1.transform.GetChild(i).GetComponent<puck>().previousPos;
											}
                                            
		                            }
		                        }
		                    }


        // Records whose turn it now is. The waiting stage and the timeout in Update compare this
        // with the local peer id to decide who sends.
        PGGameSparksManager.Instance.currentPeerr =currentPeer;

        // Restarts the turn at strike for the mapped seat, and moves the highlight and dice there.
        playerProgress = playerHandle.strike;


        playerChance = (playertype) newGenIndex;


		setPlayerVisibility(newGenIndex);


	}

	/// <summary>
	/// This body matches playNextTurn apart from logging. It handles an incoming turn message: it
	/// clears both seats' dice, applies the sender's piece state and passes control to the seat
	/// mapped from currentPeer.
	/// </summary>
	public void setMyTurn(int currentPeer, Vector3[] puckPos, Vector2 pottedCount)
	{
		uiManager.hideWaitingdia();

											isOnce = false;

						PGGameSparksManager.Instance.myTimer = 0;

		                                                        
		                    for(int j =0 ; j < Players[0].diceValues.Count; j++)
		                    { 
		                        if(Players[0].diceValues[j] != null)
		                            Destroy(Players[0].diceValues[j]);
		                    }

		                    Players[0].diceValues.Clear();

		                    Players[0].stopAnimation();



		                    for(int j =0;  j < Players[2].diceValues.Count; j++)
		                    {
		                        if(Players[2].diceValues[j] != null)
		                        Destroy(Players[2].diceValues[j]);

		                    }

		                    Players[2].diceValues.Clear();

		                    Players[2].stopAnimation();


                    timer = 0;

					// Logs the sender and local peer ids, which is the only logging before the
					// vibration check in this copy.
					Debug.Log(currentPeer + "  " + PGGameSparksManager.Instance.GetMyPeerId());
                    if(currentPeer == PGGameSparksManager.Instance.GetMyPeerId())
                        if (MyPref.getVib()) Handheld.Vibrate();

		                    if(currentPeer == 1)
		                        newGenIndex = 0;
		                    else
		                        newGenIndex = 2;


		                    if(currentPeer == PGGameSparksManager.Instance.GetMyPeerId())
		                    {

		                        if(newGenIndex == 2)
		                        {
		                            MyPlayer player = Players[0];

		                            Debug.Log(player.tag);
		                            player.pottedCount =(int) pottedCount.x;

		                            for(int i =0 ; i < player.myPuck1.transform.childCount && i < puckPos.Length;i++)
		                            {
		                                if((int) puckPos[i].x != -1 && (int)puckPos[i].x != -2 && IsBoardNode((int)puckPos[i].x) && player.myPuck1.transform.GetChild(i).gameObject.activeSelf)
		                                {
		                                    player.myPuck1.transform.GetChild(i).position = grid.transform.GetChild(MyPref.getBoard()).transform.GetChild((int)puckPos[i].x).transform.position;
		                                    player.myPuck1.transform.GetChild(i).GetComponent<puck>().previousCount = (int) puckPos[i].x;

		                                    Debug.Log(player.myPuck1.transform.GetChild(i).GetComponent<puck>().previousCount);


		                                    puck puck = player.myPuck1.transform.GetChild(i).GetComponent<puck>();

		                                    if((int) puckPos[i].x >= player.startHome && (int) puckPos[i].x < player.myPuck1.transform.GetChild(i).GetComponent<puck>().endHome)
		                                    {
		                                        player.myPuck1.transform.GetChild(i).GetComponent<puck>().isHome = true;
		                                    }
		                                }
		                                else if((int)puckPos[i].x == -2)
		                                {
		                                    if(player.myPuck1.transform.GetChild(i).gameObject.activeSelf  && !player.myPuck1.transform.GetChild(i).GetComponent<puck>().isIn)
		                                    {
		                                        player.myPuck1.transform.GetChild(i).GetComponent<puck>().isIn = true;
		                                        player.myPuck1.transform.GetChild(i).gameObject.SetActive(false);
		                                        if(IsPottedSlot(player))
		                                        player.pottedPuck[player.pottedCount].sprite = player.sprite;
		                                    }
		                                }
											else if((int) puckPos[i].x == -1)
											{
												player.myPuck1.transform.GetChild(i).transform.position = player.myPuck1.transform.GetChild(i).GetComponent<puck>().previousPos;
                                            }
		                            }
		                        }
		                        else
		                        {
		                            MyPlayer player = Players[2];

		                            player.pottedCount =(int) pottedCount.y;


		                            for(int i =0 ; i < player.myPuck1.transform.childCount && i < puckPos.Length;i++)
		                            {
		                                if((int) puckPos[i].y != -1 && (int) puckPos[i].y != -2 && IsBoardNode((int)puckPos[i].y) && player.myPuck1.transform.GetChild(i).gameObject.activeSelf)
		                                {
		                                    player.myPuck1.transform.GetChild(i).position = grid.transform.GetChild(MyPref.getBoard()).transform.GetChild((int)puckPos[i].y).transform.position;
		                                    player.myPuck1.transform.GetChild(i).GetComponent<puck>().previousCount = (int) puckPos[i].y;


		                                    puck puck = player.myPuck1.transform.GetChild(i).GetComponent<puck>();

		                                    // Uses the puck fetched just above for endHome; the
		                                    // home test is the same as in playNextTurn.
		                                    if((int) puckPos[i].y >= player.startHome && (int)puckPos[i].y < puck.endHome)
		                                    {
		                                        player.myPuck1.transform.GetChild(i).GetComponent<puck>().isHome = true;
		                                    }
		                                }
		                                else  if((int)puckPos[i].y == -2)
		                                {
		                                    if(player.myPuck1.transform.GetChild(i).gameObject.activeSelf  && !player.myPuck1.transform.GetChild(i).GetComponent<puck>().isIn)
		                                    {
		                                        player.myPuck1.transform.GetChild(i).GetComponent<puck>().isIn = true;
		                                       player.myPuck1.transform.GetChild(i).gameObject.SetActive(false);
		                                        if(IsPottedSlot(player))
		                                        player.pottedPuck[player.pottedCount].sprite = player.sprite;
		                                    }
		                                }
											else  if((int)puckPos[i].y == -1)
											{
												player.myPuck1.transform.GetChild(i).transform.position = player.myPuck1.transform.GetChild(i).GetComponent<puck>().previousPos;
											}
                                            
		                            }
		                        }
		                    }


        PGGameSparksManager.Instance.currentPeerr =currentPeer;

        playerProgress = playerHandle.strike;


        playerChance = (playertype) newGenIndex;


		setPlayerVisibility(newGenIndex);


	}

    // Update is called once per frame
    void Update()
    {
		// While isOnceOwn is set, seconds accumulate, and the flag and the counter clear after 70
		// s.
		if(isOnceOwn)
		{

                timerTickTick += Time.deltaTime;
                if(timerTickTick> 70)
                {
                    timerTickTick = 0;
                    isOnceOwn = false;
                }
        }


		// Set on every frame, so the frame-rate cap stays at 60 even if something else changes it.
		Application.targetFrameRate = 60;

		// Turn processing halts while the winner screen is shown or the game is paused; the
		// disconnect and timeout checks below still run.
		if(!uiManager.winner.activeSelf)
		if(!UI_Manager.isPause)
        switch(playerChance)
        {

            case playertype.yellow:     Handle_player(0);
                                        break;

            case playertype.blue:       Handle_player(1);
                                        break;

            case playertype.red:        Handle_player(2);
                                        break;

            case playertype.green:      Handle_player(3);
                                        break;

        }


		// The counter grows only while disconnected in an online game; any other frame resets it,
		// so only an unbroken outage reaches 20 s.
		if(UI_Manager.isDisconnected && uiManager.isOnline)
		{
			disconnectTime += Time.deltaTime;

			// After 20 s of continuous disconnect in a running online game, the remaining peer's
			// seat wins: if peer 1 dropped, seat 2 wins, otherwise seat 0. The timer starts from
			// zero again as soon as the connection returns.
			if(disconnectTime > 20f)
			{
				// Picks the seat of the peer that remained: a disconnected peer 1 means seat 2,
				// any other peer means seat 0.
				winner.Add(Players[uiManager.disconnectedPeer == 1? 2 : 0]);

				uiManager.winnerScreen(winner);
				disconnectTime = 0f;
                // Setting disconnectedPeer to -1 marks the disconnect as handled. The game is over
                // (the winner screen clears isOnline), so no other winner is added.
                uiManager.disconnectedPeer = -1;

			}
		}
		else
		disconnectTime = 0;



		// Turn timeout: myTimer is reset by the thinking stage and by each received turn message,
		// so passing 25 means the turn stalled.
		if(PGGameSparksManager.Instance.myTimer > 25)
		{

			// isOnce makes this block run once per turn rather than every frame after the limit.
			if(!isOnce)
			{


				isOnce = true;
				// Only the peer whose turn it is sends the handover; the other peer only shows the
				// waiting dialog below.
				if(PGGameSparksManager.Instance.currentPeerr == PGGameSparksManager.Instance.GetMyPeerId() )
				{

				// Receiving peer id (1 sends to 2, any other peer sends to 1), followed by the
				// same state packing as the waiting stage.
				int newIndex = PGGameSparksManager.Instance.GetMyPeerId() == 1? 2 : 1;
				Vector3[] arrayOfPiecesPos = new Vector3[4];

						                    Vector2 pottedCount = new Vector2(0, 0);

						                    MyPlayer player1 = Players[0];


						                    pottedCount.x = player1.pottedCount;

				for(int j =0 ; j < player1.myPuck1.transform.childCount;j++)
				{
					puck piece = player1.myPuck1.transform.GetChild(j).GetComponent<puck>();

					if(piece.isOpen && piece.gameObject.activeSelf)
					{
						arrayOfPiecesPos[j] = new Vector3(piece.previousCount,0,0);
					}
					else
					{
						if(!piece.gameObject.activeSelf)
							arrayOfPiecesPos[j] = new Vector3(-2,0,0);

						if(!piece.isOpen)
							arrayOfPiecesPos[j] = new Vector3(-1,0,0);
					}
				}

						                    MyPlayer player2 = Players[2];

						                    pottedCount.y = player2.pottedCount;

											for(int j =0 ; j < player2.myPuck1.transform.childCount;j++)
											{
												puck piece = player2.myPuck1.transform.GetChild(j).GetComponent<puck>();

												if(piece.isOpen && piece.gameObject.activeSelf)
												{
													arrayOfPiecesPos[j] = new Vector3(arrayOfPiecesPos[j].x,piece.previousCount,0);
												}
												else
												{
													if(!piece.gameObject.activeSelf)
														arrayOfPiecesPos[j] = new Vector3(arrayOfPiecesPos[j].x,-2,0);

													if(!piece.isOpen)
														arrayOfPiecesPos[j] = new Vector3(arrayOfPiecesPos[j].x,-1,0);
												}
											}


						                    PGGameSparksManager.Instance.nextTurn(newIndex,arrayOfPiecesPos, pottedCount);
					// Highlights the seat that receives the turn: peer 1 is seat 0 and peer 2 is
					// seat 2.
					setPlayerVisibility(newIndex == 1 ? 0 : 2); 
				}


				// Shown on both peers when the timeout fires, whether or not this peer sent the
				// handover.
				uiManager.showWaitingdia(-1);

			}
		}
    }


    /// <summary>
    /// Gives the turn's visual focus to one seat. The dice move to that seat's position, the avatar
    /// previously highlighted is greyed with its two extra children hidden, and the given seat's
    /// avatar turns white and shows them.
    /// </summary>
    public void setPlayerVisibility(int index)
    {
		uiManager.readyPopUp.SetActive(false);
        dice.transform.position = dicePos[index];

		// A value of -1 in prev would skip the dimming step.
		if(prev != -1)
        {
            playersAvatar[prev].transform.GetChild(0).GetChild(0).GetChild(0).GetChild(0).GetComponent<Image>().color = Color.gray;

            playersAvatar[prev].transform.GetChild(1).gameObject.SetActive(false);

			playersAvatar[prev].transform.GetChild(3).gameObject.SetActive(false);
        }

		// Stored before highlighting, so the next call dims this seat.
		prev = index;

        // Depends on a fixed child layout in each avatar: four levels down holds the Image that is
        // tinted, and children 1 and 3 are toggled.
        playersAvatar[index].transform.GetChild(0).GetChild(0).GetChild(0).GetChild(0).GetComponent<Image>().color = Color.white;

        playersAvatar[index].transform.GetChild(1).gameObject.SetActive(true);

        playersAvatar[index].transform.GetChild(3).gameObject.SetActive(true);
		
    }

	/// <summary>
	/// Restarts a round in place: the turn goes back to startingPlayer at strike, the winner lists
	/// are cleared, the play screen comes back and each seat and its pieces are reset.
	/// </summary>
	public void replay()
    {
		isOnceOwn = false;
        setPlayerVisibility(startingPlayer);
		playerChance =  (playertype) startingPlayer;
		playerProgress = playerHandle.strike;
		winner.Clear();
		Previous.Clear();

		this.gameObject.SetActive(true);
		uiManager.playScreen.SetActive(true);
		uiManager.winner.SetActive(false);

		// Restores normal time in case the game was left paused or stopped.
		Time.timeScale = 1;

		for(int i =0 ;i < MaxPlayer;i++)
		{
			Players[i].reset();

			// Expects each seat's first four children to carry a puck component.
			for(int j =0 ; j < 4; j++)
			{
				// A piece whose previousPos is still Vector3.zero has never stored a position, so
				// resetToOriginal is called only on pieces that have one.
				if(Players[i].transform.GetChild(j).gameObject.GetComponent<puck>().previousPos !=  Vector3.zero)
				{
					Players[i].transform.GetChild(j).gameObject.GetComponent<puck>().resetToOriginal();
				}

				// Every piece is reactivated, including ones that were hidden when potted.
				Players[i].transform.GetChild(j).gameObject.GetComponent<puck>().gameObject.SetActive(true);
			}
		}
	}
}
