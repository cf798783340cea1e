/*
 * Drives the coin, profile and gold calls against a server process started for each test, then
 * waits for the replies to reach texts and images. WebApiDownTests makes the same calls with no
 * server, checking that loading panels close and errors show.
 */
using System.Diagnostics;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Coins and profiles against the game web API stand-in (a process of stubs/Server).</summary>
public class WebApiTests : SceneTest
{
    readonly Process server = StartServer();

    public WebApiTests() : base("{\"coins\":3000,\"playerId\":\"1\"}") { }

    public override void Dispose()
    {
        server.Kill();
        server.WaitForExit();
        base.Dispose();
    }

    [Fact]
    public void BuyingBoardTakesPriceOnce()
    {
        // Board 1 costs 1000: local coins fall from 3000 to 2000 at once, while coinText later
        // shows the 1500 the server returned and msg its raw reply.
        Do("ChooseBoard SetActive true", "ChooseBoard next", "ChooseBoard buyClik");
        Assert.Equal(2000, MyPref.getCoins());
        Assert.True(MyPref.getBoardUnlock(1));
        Assert.False(O("buy").activeSelf);
        Until(() => Text("coinText") == "1500");
        Assert.Contains("{\"status\":\"1\",\"gold\":\"1500\"}", Text("msg"));
    }

    [Fact]
    public void ProfileShowsServerValues()
    {
        // Until the reply arrives, name and games show dashes with the loading panel up; aiCount
        // is shown as set.
        Do("set Profile playerId 1", "set Profile aiCount 4/9", "Profile SetActive true", "Profile Init");
        Assert.Equal("-", Text("profileName"));
        Assert.Equal("-/-", Text("profileGames"));
        Assert.True(O("profileLoading").activeSelf);
        Until(() => C<Image>("profilePicture").sprite.name == "downloaded");
        Assert.Equal("Asha Rao", Text("profileName"));
        Assert.Equal("7/11", Text("profileGames"));
        Assert.Equal("2500", Text("profileCoins"));
        Assert.Equal("4/9", Text("profileAIWins"));
        Assert.Equal(64, C<Image>("profilePicture").sprite.texture.width);
        Assert.False(O("profileLoading").activeSelf);
        Do("Profile close");
        Assert.False(O("Profile").activeSelf);
    }

    [Fact]
    public void UnknownPlayerKeepsPlaceholders()
    {
        // An id the server does not know keeps the dashes and placeholder picture.
        Do("set Profile playerId 77", "Profile SetActive true", "Profile Init");
        Until(() => !O("profileLoading").activeSelf);
        Assert.Equal("-", Text("profileName"));
        Assert.Equal("placeholder", C<Image>("profilePicture").sprite.name);
        PlayerPrefs.SetString("playerId", "77");
        // For id 77 the gold call adds 5 to the 3000 held, giving 3005.
        Do("API_Manager updateGold 5");
        Until(() => Text("msg").Contains("status"));
        Assert.Equal("3005", Text("coinText"));
    }

    [Fact]
    public void OfflineProfileSendsNothing()
    {
        Do("set Profile playerId 1", "Profile SetActive true");
        // Offline, Init sends no request, so the name stays empty rather than a dash.
        Application.internetReachability = NetworkReachability.NotReachable;
        Do("Profile Init");
        Frames(1f);
        Assert.Equal("", Text("profileName"));
        Assert.False(O("profileLoading").activeSelf);
    }
}

public class WebApiDownTests : SceneTest
{
    [Fact]
    public void UpdateGoldShowsApiError()
    {
        // With no server, local coins read 100 at once, the loading panel closes and msg shows an
        // API error.
        Do("loading SetActive true", "API_Manager updateGold 100");
        Assert.Equal(100, MyPref.getCoins());
        Until(() => !O("loading").activeSelf);
        Assert.Contains("api error", Text("msg"));
    }

    [Fact]
    public void ProfileWithApiDownEndsLoading()
    {
        Do("set Profile playerId 1", "Profile SetActive true", "Profile Init");
        Until(() => !O("profileLoading").activeSelf);
        Assert.Equal("-", Text("profileName"));
    }
}
