/*
 * Stores the board choice, board unlocks, coins, identity, AI record and the sound, vibration and
 * notification toggles as PlayerPrefs keys. Every getter supplies a default when its key is
 * absent, so a fresh install has 0 coins, board 0 and all three toggles on.
 */
using UnityEngine;

/// <summary>
/// The player's stored preferences, kept in PlayerPrefs.
/// </summary>
public static class MyPref
{
    public static int getBoard()
    {
        return PlayerPrefs.GetInt("board", 0);
    }
    public static void setBoard(int board)
    {
        PlayerPrefs.SetInt("board", board);
    }

    public static bool getBoardUnlock(int board)
    {
        // An unlock is stored as 1, and a missing key reads as locked.
        return PlayerPrefs.GetInt("boardUnlock" + board, 0) == 1;
    }
    public static void setBoardUnlock(int board)
    {
        PlayerPrefs.SetInt("boardUnlock" + board, 1);
    }

    public static int getCoins()
    {
        return PlayerPrefs.GetInt("coins", 0);
    }
    // Adds the change to the stored coins: callers pass e.g. -1000 for a purchase.
    public static void setCoins(int change)
    {
        // Stored 500 plus setCoins(-1000) gives -500.
        PlayerPrefs.SetInt("coins", getCoins() + change);
    }

    public static string getPlayerID()
    {
        return PlayerPrefs.GetString("playerId", "0");
    }

    public static string getFBToken()
    {
        return PlayerPrefs.GetString("fbToken", string.Empty);
    }

    public static string getMyName()
    {
        // Returns null when no name was ever stored, so callers can fall back; UI_Manager uses
        // "You".
        return PlayerPrefs.HasKey("name") ? PlayerPrefs.GetString("name") : null;
    }

    public static string getprofilePicURL()
    {
        return PlayerPrefs.GetString("profilePic", string.Empty);
    }

    // Games won against the AI, and all games played against it.
    public static int getAICOUNT()
    {
        return PlayerPrefs.GetInt("aiCount", 0);
    }
    public static int getAICOUNTTOTAL()
    {
        return PlayerPrefs.GetInt("aiCountTotal", 0);
    }
    public static void addAIGame(bool won)
    {
        // The total rises on every call, the win count only when won is true.
        PlayerPrefs.SetInt("aiCountTotal", getAICOUNTTOTAL() + 1);
        if (won)
        {
            PlayerPrefs.SetInt("aiCount", getAICOUNT() + 1);
        }
    }

    public static bool getSound()
    {
        return PlayerPrefs.GetInt("sound", 1) == 1;
    }
    public static void setSound()
    {
        // Takes no argument: each call flips the stored value between 1 and 0. setVib and
        // setNotification work the same way.
        PlayerPrefs.SetInt("sound", getSound() ? 0 : 1);
    }

    public static bool getVib()
    {
        return PlayerPrefs.GetInt("vib", 1) == 1;
    }
    public static void setVib()
    {
        PlayerPrefs.SetInt("vib", getVib() ? 0 : 1);
    }

    public static bool getNotification()
    {
        return PlayerPrefs.GetInt("notification", 1) == 1;
    }
    public static void setNotification()
    {
        PlayerPrefs.SetInt("notification", getNotification() ? 0 : 1);
    }
}
