/*
 * Runs online games between this test process and a second copy of the program started through
 * Client, both using a local server process. Messages the program writes to standard error are
 * caught in log and serve as progress marks. The other side advances only when sent wait and show
 * commands, and its state is read from the text each show prints, which ends with a coins line;
 * Match, RunOther and UntilShown keep the two sides in step this way.
 */
using System;
using System.Diagnostics;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>Sign-in, matchmaking and the online game over the backend stand-in. This process is
/// one player (peer 1, seat 0: it asks for the match first); a process of the start is the other.</summary>
public class OnlineTests : SceneTest
{
    const string Ben = "{\"coins\":3000,\"playerId\":\"2\",\"name\":\"Ben\"}";
    readonly Process server = StartServer(5);
    readonly StringWriter log = new StringWriter();
    readonly TextWriter stderr = Console.Error;
    Client other;

    /// <summary>
    /// Standard error goes to log from construction on, so sign-in and match messages can be waited
    /// for.
    /// </summary>
    public OnlineTests() : base("{\"coins\":3000,\"playerId\":\"1\",\"name\":\"Asha\"}") => Console.SetError(log);

    public override void Dispose()
    {
        Console.SetError(stderr);
        other?.Dispose();
        server.Kill();
        server.WaitForExit();
        base.Dispose();
    }

    static player_sc game => C<player_sc>("GM");
    static puck P(string name) => C<puck>(name);

    // Both ask for a quick match, this side first; once the other client's game is up, it runs its commands.
    void Match(params string[] then)
    {
        StartOther();
        Do("PGManager AuthCall");
        // Waiting for the match message before the other side signs in makes this side ask first,
        // giving it peer 1 and seat 0.
        Until(() => log.ToString().Contains("Match strt"));
        other.Send("PGManager AuthCall");
        // This side is in the game once GM is active; the other is once its printout names Asha at
        // the yellow seat.
        RunOther(() => O("GM").activeSelf && other.Output.Contains("yellow name \"Asha\""));
        other.Send(then);
    }

    // Starts the other client and waits until it is up: its first show has printed.
    void StartOther()
    {
        other = new Client(Ben, "show");
        Until(() => other.Output.Contains("\ncoins "), 60);
    }

    // Runs the other client half a second at a time, showing each, until the condition holds; then forgets its output.
    void RunOther(Func<bool> condition) => Until(() =>
    {
        // The condition is read before clearing, so it sees the last complete show; if it fails,
        // the other side runs half a second more and the loop waits for that show's coins line.
        bool done = condition();
        other.Clear();
        if (!done) { other.Send("wait 0.5", "show"); Until(() => other.Output.Contains("\ncoins ")); }
        return done;
    });

    // Waits until the other client has printed the text and then the closing coins line of that show.
    void UntilShown(string text) => Until(() =>
    {
        var output = other.Output;
        int at = output.IndexOf(text);
        // The coins line must come after the text, so the show holding the text has printed to the
        // end.
        return at >= 0 && output.IndexOf("\ncoins ", at) >= 0;
    });

    void RollOnline(int value)
    {
        Seed(r => r.Next(1, 7) == value);
        Do("tap dice");
        // Thinking means the dice has landed and a piece must be chosen; a six would give strike
        // instead, so only other values suit here.
        Until(() => game.playerProgress == player_sc.playerHandle.thinking);
    }

    [Fact]
    public void NoInternetShowsNetworkError()
    {
        Application.internetReachability = NetworkReachability.NotReachable;
        Do("PGManager AuthCall");
        Assert.True(O("NetworkError").activeSelf);
        Assert.StartsWith("No Internet Connection", Text("NetworkError text"));
        Assert.False(O("seeking").activeSelf);
        Engine.Run(1);
        Assert.DoesNotContain("authenticated", log.ToString());
    }

    [Fact]
    public void FailedSignInClosesSearch()
    {
        server.Kill();
        server.WaitForExit();
        Do("PGManager AuthCall");
        Until(() => !O("seeking").activeSelf);
        Assert.True(O("NetworkError").activeSelf);
        Assert.DoesNotContain("Match strt", log.ToString());
    }

    [Fact]
    public void QuickMatchAloneFallsBackToBot()
    {
        // With no opponent, a random value above 0.6 leads to a bot game (3000 less the 500 stake
        // is 2500); at or below 0.6 the next test sees the player sent home.
        Seed(r => r.NextDouble() > 0.6);
        Do("PGManager AuthCall");
        Assert.True(O("seeking").activeSelf);
        Until(() => O("GM").activeSelf);
        Assert.True(UI_Manager.isBot);
        Assert.False(O("seeking").activeSelf || O("session").activeSelf || O("joinTable").activeSelf);
        Assert.Equal(2500, MyPref.getCoins());
    }

    [Fact]
    public void QuickMatchAloneGoesHome()
    {
        Seed(r => r.NextDouble() <= 0.6);
        Do("PGManager AuthCall");
        Until(() => O("session").activeSelf);
        Assert.Equal("No opponent found, please try again.", Text("sessionText"));
        Assert.True(O("Home").activeSelf);
        Assert.False(O("seeking").activeSelf || O("GM").activeSelf);
    }

    [Fact]
    public void UnjoinedTableGoesHome()
    {
        // A table T9 that nobody joins ends at home, and the table id is cleared.
        Do("set PGGameSparksManager tableId T9", "set UI_Manager isTable true", "table SetActive true", "PGManager AuthCall2");
        Until(() => O("session").activeSelf);
        Assert.Equal("Nobody joined your table.", Text("sessionText"));
        Assert.False(O("table").activeSelf);
        Assert.Equal("", PGGameSparksManager.Instance.tableId);
    }

    [Fact]
    public void FacebookSignInListsFriendsAndFallsBack()
    {
        // The token the server knows lists friends after herere; the unknown one prints no list,
        // yet plain sign-in still authenticates.
        PlayerPrefs.SetString("fbToken", "fb-token-asha");
        Do("PGManager frbdList");
        Until(() => log.ToString().Contains("herere\n1\n"));
        PlayerPrefs.SetString("fbToken", "unknown");
        Do("PGManager frbdList", "PGManager AuthCall");
        Until(() => log.ToString().Contains("authenticated"));
        Assert.Single(log.ToString().Split("herere")[1..]);
    }

    [Fact]
    public void QuickMatchTwoClientsStartsOnlineGame()
    {
        Match("show");
        Assert.True(C<UI_Manager>("UI_Manager").isOnline);
        Assert.Equal(0, game.myIndex);
        Assert.Equal("Ben", Text("red name"));
        Assert.Equal(2500, MyPref.getCoins());
        Until(() => other.Output.Contains("yellow name \"Asha\"") && other.Output.Contains("coins 2500"));
    }

    [Fact]
    public void TableMeetsJoiner()
    {
        // This side opens table T1 and, once authenticated, the other joins it with AuthCall3.
        StartOther();
        Do("set PGGameSparksManager tableId T1", "set UI_Manager isTable true", "PGManager AuthCall2");
        Until(() => log.ToString().Contains("authenticated\nT1\n"));
        other.Send("set PGGameSparksManager tableId T1", "PGManager AuthCall3");
        RunOther(() => O("GM").activeSelf && other.Output.Contains("yellow name \"Asha\""));
    }

    [Fact]
    public void DroppedLinkWaitsThenWins()
    {
        Match("quit");
        Until(() => O("waiting").activeSelf);
        Assert.True(UI_Manager.isDisconnected);
        // After the other side quits, 21 seconds of frames in half-second steps end the wait and
        // Asha wins: 3000 - 500 + 1000 = 3500.
        Frames(21f, 0.5f);
        Assert.True(O("winner").activeSelf);
        Assert.Equal("Asha won", Text("winnerText"));
        Assert.Equal(3500, MyPref.getCoins());
    }

    [Fact]
    public void LeavingDroppedGameForgetsTheDrop()
    {
        Match("quit");
        Until(() => O("waiting").activeSelf);
        Do("UI_Manager yesPlay");
        Assert.True(O("Home").activeSelf);
        Assert.False(O("waiting").activeSelf || UI_Manager.isDisconnected);
    }

    [Fact]
    public void ShortPauseReconnectsLongOneLeaves()
    {
        // The other side's two-second pause reconnects; this side then pauses for 21 real seconds
        // and on resume has left for home.
        Match("pause", "wait 2", "resume", "wait 3");
        Until(() => O("waiting").activeSelf);
        Until(() => !O("waiting").activeSelf && !UI_Manager.isDisconnected);
        Engine.Pause(true);
        System.Threading.Thread.Sleep(21000);
        Engine.Pause(false);
        Assert.True(O("Home").activeSelf);
        Assert.False(O("GM").activeSelf);
    }

    [Fact]
    public void HandoverCarriesMoveAndCapture()
    {
        // The other side puts red1 at count 5 in its own copy and shows twice, the second time
        // eight seconds later, after this side's move.
        Match("set red1 isOpen true", "set red1 player_start true", "set red1 previousCount 5", "set red openPuckCount 1", "show", "wait 8", "show");
        Until(() => other.Output.Contains("red1 [red piece] node 5"));
        Place("yellow1", 2);
        Place("red1", 5);
        // yellow1 goes 2 + 3 = 5 onto red1, so the other printout must show yellow1 at node 5 and
        // red1 in the yard.
        RollOnline(3);
        Do("tap yellow1");
        Until(() => !P("red1").isOpen && O("dice").transform.position == game.dicePos[2]);
        Assert.Equal(5, P("yellow1").previousCount);
        UntilShown("yellow1 [yellow piece] node 5\n    yellow2 [yellow piece] yard");
        Assert.Contains("red1 [red piece] yard\n", other.Output);
    }

    [Fact]
    public void FourthPottedPieceWinsOnBothSides()
    {
        // Both copies count three yellow pieces potted, so yellow1 needs only a 1 from count 56.
        Match("set yellow pottedCount 3", "show", "wait 6", "show");
        Until(() => other.Output.Contains("coins "));
        game.Players[0].pottedCount = 3;
        for (int i = 2; i <= 4; i++) O("yellow" + i).SetActive(false);
        Place("yellow1", 56);
        RollOnline(1);
        Do("tap yellow1");
        Until(() => O("winner").activeSelf);
        Assert.Equal("Asha won", Text("winnerText"));
        Assert.Equal(3500, MyPref.getCoins());
        UntilShown("winnerText \"Asha won\"");
        Assert.Contains("yellow tray4 [yellow piece]", other.Output);
        // The loser keeps 2500 and the winner's 3500 stays put even after the other side quits and
        // the drop wait runs out.
        Assert.EndsWith("coins 2500\n", other.Output);
        other.Send("quit");
        Until(() => UI_Manager.isDisconnected);
        Frames(21f, 0.5f);
        Assert.Equal(3500, MyPref.getCoins());
    }

    [Fact]
    public void ChatReachesBothSides()
    {
        // Ben's message shows in red's bubble here and Asha's in yellow's, and the other printout
        // shows both.
        Match("set chatInput text hi from ben", "PGGameSparksManager sendMsg chatInput", "wait 2", "show");
        Until(() => Text("red chat") == "hi from ben");
        Do("set chatInput text hello", "PGGameSparksManager sendMsg chatInput");
        Assert.Equal("hello", Text("yellow chat"));
        UntilShown("yellow chat \"hello\"");
        Assert.Contains("red chat \"hi from ben\"", other.Output);
    }

    [Fact]
    public void IdleTurnIsHandedOverAndSilenceLoses()
    {
        Match("wait 6");
        // The other side is idle after its six seconds, so after 26 seconds of frames the dice
        // moves to seat 2; the opponent notice shows until it runs again, and 61 more silent
        // seconds give Asha the win.
        Frames(26f, 0.5f);
        Until(() => O("dice").transform.position == game.dicePos[2] && !O("waiting").activeSelf);
        Until(() => O("oppoNetworkError").activeSelf);
        other.Send("wait 2");
        Until(() => !O("oppoNetworkError").activeSelf);
        Frames(61f, 0.5f);
        Assert.True(O("winner").activeSelf);
        Assert.Equal("Asha won", Text("winnerText"));
    }
}
