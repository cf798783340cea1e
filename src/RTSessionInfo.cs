/*
 * Copies the host, port, access token and every participant's id and peer id out of a
 * MatchFoundMessage once, at construction, and returns them through getters. GetPlayerList hands
 * back the same List on every call.
 */
using System.Collections.Generic;
using GameSparks.Api.Messages;

/// <summary>
/// The real-time session that a found match names: its address, access token and players.
/// </summary>
public class RTSessionInfo
{
    public class RTPlayer
    {
        public string id;
        public int peerId;
    }

    private string hostURL;
    private string accessToken;
    private int portID;
    private List<RTPlayer> playerList = new List<RTPlayer>();

    public RTSessionInfo(MatchFoundMessage _message)
    {
        portID = (int)_message.Port;
        hostURL = _message.Host;
        accessToken = _message.AccessToken;
        foreach (MatchFoundMessage._Participant p in _message.Participants)
        {
            // PeerId.Value throws if a participant arrives without a peer id.
            playerList.Add(new RTPlayer { id = p.Id, peerId = p.PeerId.Value });
        }
    }

    public string GetHostURL() { return hostURL; }
    public string GetAccessToken() { return accessToken; }
    public int GetPortID() { return portID; }
    public List<RTPlayer> GetPlayerList() { return playerList; }
}
