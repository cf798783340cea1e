/*
 * Plays two-seat games against the bot through the same command words the program reads, with
 * SceneTest's helpers finding objects by name and advancing frames. Seat 0 is the yellow side the
 * tests play and seat 2 the red bot. Each test fixes dice results with Seed, arranges pieces with
 * Place, then checks piece state, dice position, trays, the winner panel and stored coins.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>A game against the bot, driven as the start drives it: botPlay, taps and frames.</summary>
public class GameTests : SceneTest
{
    /// <summary>
    /// Games start from 5000 coins: starting a bot game takes 500 (4500), and a win adds 1000
    /// (5500).
    /// </summary>
    public GameTests() : base("{\"coins\":5000}") { }

    static player_sc game => C<player_sc>("GM");
    static puck P(string name) => C<puck>(name);

    // Seeds Random so that the next roll gives the value, then taps the dice and lets it land.
    static void Roll(int value)
    {
        Seed(r => r.Next(1, 7) == value);
        Program.Run(new[] { "tap", "dice" });
        Frames(0.7f);
    }

    [Fact]
    public void BotPlayStartsTwoSeatGame()
    {
        Do("UI_Manager botPlay");
        Assert.True(game.Players[0].isPlayable && game.Players[2].isPlayable);
        Assert.False(game.Players[1].isPlayable || game.Players[3].isPlayable);
        Assert.True(O("Play").activeSelf && !O("Home").activeSelf);
        Assert.Equal("board0", C<SpriteRenderer>("board").sprite.name);
        Assert.All(game.Players[0].GetComponentsInChildren(), p => Assert.False(p.isOpen));
        Assert.Equal(4500, MyPref.getCoins());
        Assert.Equal(game.dicePos[0], O("dice").transform.position);
    }

    [Fact]
    public void SixOpensPieceAndRollsAgain()
    {
        Do("UI_Manager botPlay");
        Roll(6);
        // A six is kept in diceNo and sets strike, so the same player rolls again; the following 3
        // ends in thinking, where a piece must be chosen.
        Assert.Equal(new[] { 6 }, game.Players[0].diceNo);
        Assert.Equal(player_sc.playerHandle.strike, game.playerProgress);
        Roll(3);
        Assert.Equal(player_sc.playerHandle.thinking, game.playerProgress);
        Assert.True(P("yellow1").isOpenState);
        // The first tap spends the six opening yellow1 at count 0; the second spends the 3, moving
        // it from 0 to 3, after which the dice moves to seat 2.
        Do("tap yellow1");
        Frames(0.2f);
        Assert.True(P("yellow1").isOpen);
        Assert.Equal(0, P("yellow1").previousCount);
        Assert.True(P("yellow1").isAnimated);
        Assert.False(P("yellow2").isOpenState);
        Do("tap yellow1");
        Frames(1f);
        Assert.Equal(3, P("yellow1").previousCount);
        Assert.Equal(game.dicePos[2], O("dice").transform.position);
    }

    [Fact]
    public void NoLegalMovePassesTurn()
    {
        Do("UI_Manager botPlay");
        // A 3 from count 56 has no legal landing and the yard pieces need a six, so the turn
        // passes straight to red with diceNo empty.
        Place("yellow1", 56);
        Roll(3);
        Frames(0.2f);
        Assert.Empty(game.Players[0].diceNo);
        Assert.Equal(game.dicePos[2], O("dice").transform.position);
        Assert.True(O("red turn").activeSelf);
        Assert.False(O("yellow turn").activeSelf);
    }

    [Fact]
    public void LandingOnOpponentSendsItHome()
    {
        Do("UI_Manager botPlay");
        Place("yellow1", 2);
        Place("red1", 5);
        // Set by hand to match red1 being out, so the capture can be seen taking the count back to
        // 0.
        game.Players[2].openPuckCount = 1;
        Roll(3);
        // yellow1 moves 2 + 3 = 5 onto red1, so the capture sound prints and red1 returns to its
        // yard position, where its count reads 26.
        var screen = Output(() => { Do("tap yellow1"); Frames(2f); });
        Assert.Contains("[sound] capture", screen);
        Assert.Equal(5, P("yellow1").previousCount);
        Assert.False(P("red1").isOpen);
        Assert.False(P("red1").isReset);
        Assert.Equal(P("red1").previousPos, O("red1").transform.position);
        Assert.Equal(26, P("red1").previousCount);
        Assert.Equal(0, game.Players[2].openPuckCount);
    }

    [Fact]
    public void PottingFillsTrayAndFourthWins()
    {
        Do("UI_Manager botPlay");
        var me = game.Players[0];
        me.pottedCount = 2;
        O("yellow3").SetActive(false);
        O("yellow4").SetActive(false);
        Place("yellow1", 50);
        Place("yellow2", 52);
        Roll(6);
        Roll(5);
        Do("tap yellow1");
        Frames(1.5f);
        Assert.True(P("yellow1").isIn);
        Assert.False(O("yellow1").activeSelf);
        // The third potted piece fills tray 3, and tray 4 keeps its empty picture until the
        // fourth.
        Assert.Equal("yellow piece", C<Image>("yellow tray3").sprite.name);
        Assert.Equal("empty0", C<Image>("yellow tray4").sprite.name);
        Assert.Equal(3, me.pottedCount);
        Assert.False(O("winner").activeSelf);
        Do("tap yellow2");
        Frames(1.5f);
        Assert.True(O("winner").activeSelf);
        Assert.Equal("You won", Text("winnerText"));
        Assert.Equal(5500, MyPref.getCoins());
        Assert.Equal(1, MyPref.getAICOUNT());
    }

    [Fact]
    public void BotWinCreditsNothing()
    {
        // Red moves first, so the bot rolls and moves with no tap during the four seconds of
        // frames.
        Do("set GM startingPlayer 2", "UI_Manager botPlay");
        game.Players[2].pottedCount = 3;
        Place("red1", 66);
        for (int i = 2; i <= 4; i++) O("red" + i).SetActive(false);
        Seed(r => r.Next(1, 7) == 3);
        Frames(4f);
        Assert.True(O("winner").activeSelf);
        Assert.Equal("Computer won", Text("winnerText"));
        // A bot win leaves the 4500 unchanged and the win count at 0, while the total of bot games
        // still rises to 1.
        Assert.Equal(4500, MyPref.getCoins());
        Assert.Equal(0, MyPref.getAICOUNT());
        Assert.Equal(1, MyPref.getAICOUNTTOTAL());
    }

    [Fact]
    public void ReplayResetsAndHomeStopsGame()
    {
        Do("UI_Manager botPlay");
        Roll(6);
        Roll(2);
        Do("tap yellow1");
        Frames(0.2f);
        Do("tap yellow1");
        Frames(1f);
        Do("GM replay");
        // Replay puts every piece of both seats back in the yard and clears diceNo, ready for a
        // fresh first roll.
        Assert.All(game.Players.SelectMany(p => p.GetComponentsInChildren()), p => Assert.False(p.isOpen || p.isIn));
        Assert.Equal(P("yellow1").previousPos, O("yellow1").transform.position);
        Assert.Empty(game.Players[0].diceNo);
        Assert.Equal(player_sc.playerHandle.strike, game.playerProgress);
        Do("UI_Manager yesPlay");
        Assert.False(O("GM").activeSelf);
        Assert.True(O("Home").activeSelf);
        Assert.False(C<UI_Manager>("UI_Manager").isWithAI);
    }

    [Fact]
    public void ChatOfflineShowsAtSeatZero()
    {
        // Offline, sendMsg shows the typed text in seat 0's bubble and closes the chat panel.
        Do("UI_Manager botPlay", "chat SetActive true", "set chatInput text hello", "PGGameSparksManager sendMsg chatInput");
        Assert.Equal("hello", Text("yellow chat"));
        Assert.True(O("yellow chat").activeSelf);
        Assert.False(O("chat").activeSelf);
    }
}

static class SeatExtensions
{
    /// <summary>
    /// Takes the puck of each direct child of myPuck1's transform, in child order; deeper
    /// descendants are not included.
    /// </summary>
    public static puck[] GetComponentsInChildren(this MyPlayer p) =>
        p.myPuck1.transform.Cast<Transform>().Select(t => t.GetComponent<puck>()).ToArray();
}
