/*
 * Checks the home-screen panels and helpers without starting a game: bet steps, board choosing and
 * buying, settings that survive a restart, sound output, the auto-hiding coins notice, screen
 * fitting and the command loop. Each test calls panel methods by name through Do and reads back
 * sprite names, texts, active flags and MyPref values.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class HomeTests : SceneTest
{
    [Fact]
    public void BetPanelStepsBetweenLimits()
    {
        // Four steps up reach the 10000 top, where plus hides; the win amount shown is twice the
        // bet.
        Do("Bet onPlus", "Bet onPlus", "Bet onPlus", "Bet onPlus");
        Assert.Equal("10000", Text("betText"));
        Assert.Equal("20000", Text("winAmount"));
        Assert.False(O("plus").activeSelf);
        // Four steps down return to the 500 floor, hiding minus and showing plus again.
        Do("Bet onMinus", "Bet onMinus", "Bet onMinus", "Bet onMinus");
        Assert.Equal(500, Bet.coin);
        Assert.False(O("minus").activeSelf);
        Assert.True(O("plus").activeSelf);
        Do("Bet onPlus", "Bet reset");
        Assert.Equal("500", Text("betText"));
        // Both reset and No put the bet back to 500, and No also closes the panel.
        Do("Bet onPlus", "Bet No");
        Assert.Equal(500, Bet.coin);
        Assert.False(O("Bet").activeSelf);
    }

    [Fact]
    public void BoardPickerStoresChoiceAndShowsPrices()
    {
        // Board 1 is neither chosen nor owned, so it shows unchecked with its 1000 price and a buy
        // button.
        Do("ChooseBoard SetActive true", "ChooseBoard next");
        Assert.Equal("uncheck", C<Image>("chooseCheck").sprite.name);
        Assert.Equal("1000", Text("price"));
        Assert.True(O("buy").activeSelf);
        Do("ChooseBoard choose");
        Assert.Equal(1, MyPref.getBoard());
        Assert.Equal("check", C<Image>("chooseCheck").sprite.name);
        // Board 0 is owned and first, so buy and prev are hidden.
        Do("ChooseBoard prevs");
        Assert.Equal("uncheck", C<Image>("chooseCheck").sprite.name);
        Assert.False(O("buy").activeSelf);
        Assert.False(O("prev").activeSelf);
        Do("ChooseBoard next", "ChooseBoard next", "ChooseBoard next");
        Assert.False(O("next").activeSelf);
        Assert.Equal("5000", Text("price"));
        // Board 3 costs 5000, more than the coins held, so buying shows noCoins and leaves it
        // locked.
        Do("ChooseBoard buyClik");
        Assert.True(O("noCoins").activeSelf);
        Assert.False(MyPref.getBoardUnlock(3));
    }

    [Fact]
    public void SettingsTogglesAreStoredAcrossRestarts()
    {
        Do("Settings SetActive true");
        Assert.Equal("check", C<Image>("soundToggle").sprite.name);
        Do("Settings setSound", "Settings setVibr", "Settings setNotification", "Settings setNotification2");
        Assert.Equal("uncheck", C<Image>("soundToggle").sprite.name);
        Assert.Equal("uncheck", C<Image>("vibrationToggle").sprite.name);
        Assert.Equal("uncheck", C<Image>("notification2Toggle").sprite.name);
        Assert.False(MyPref.getSound() || MyPref.getVib() || MyPref.getNotification());
        // Start runs the start again, so the toggles must come back from the stored preferences.
        Start();
        Do("Settings SetActive true");
        Assert.Equal("uncheck", C<Image>("soundToggle").sprite.name);
        Assert.Equal("uncheck", C<Image>("notificationToggle").sprite.name);
        Do("Settings setSound");
        Assert.Equal("check", C<Image>("soundToggle").sprite.name);
    }

    [Fact]
    public void SoundsPlayOnlyWithSoundOn()
    {
        var sound = C<SoundMGR>("SoundMGR");
        // The second playDices adds no line, and stopDices stops the music source.
        Assert.Equal("[sound] win\n[sound] dice\n", Output(() => { sound.playWin(); sound.playDices(); sound.playDices(); }));
        sound.stopDices();
        Assert.False(sound.music.isPlaying);
        // setSound turns sound off here, after which none of the play methods prints.
        MyPref.setSound();
        Assert.Equal("", Output(() => { sound.playIN(); sound.playClick(); sound.playPuck(); sound.playMarneWali(); sound.playSnake(); sound.playLadder(); }));
    }

    [Fact]
    public void AutoDismissHidesAfterThreeSeconds()
    {
        Do("noCoins SetActive true");
        // After 2.5 of 3 seconds the fill is about 0.83, inside the checked range; one more second
        // passes the limit and hides the notice.
        Frames(2.5f);
        Assert.True(O("noCoins").activeSelf);
        Assert.InRange(C<Image>("noCoins fill").fillAmount, 0.8f, 1f);
        Frames(1f);
        Assert.False(O("noCoins").activeSelf);
    }

    [Fact]
    public void ScreenHelpersWork()
    {
        // fitToScreen: a 10.8 x 19.2 unit sprite on a 10-unit-high camera view.
        Assert.Equal(10f / 19.2f, O("background").transform.localScale.y, 3);
        Do("chatOuter hideChat winner", "chat SetActive true", "chatOuter hideChat chat");
        Assert.False(O("chat").activeSelf);
        // Tapping the dice starts temp_rotation, and a single 0.1-second frame must change the
        // rotation.
        Do("UI_Manager botPlay", "tap dice");
        Assert.True(O("dice").GetComponent<temp_rotation>().enabled);
        var first = O("dice").transform.rotation.ToString();
        Engine.Frame(0.1f);
        Assert.NotEqual(first, O("dice").transform.rotation.ToString());
    }

    [Fact]
    public void StartShowsHomeAndQuits()
    {
        // Run returns true after show and false after quit; the printout has no line that is just
        // GM.
        var screen = Output(() => Assert.True(Program.Run(new[] { "show" })));
        Assert.Contains("Home", screen);
        Assert.Contains("betText \"500Coins\"", screen);
        Assert.DoesNotContain("\nGM\n", screen);
        Assert.False(Program.Run(new[] { "quit" }));
    }
}
