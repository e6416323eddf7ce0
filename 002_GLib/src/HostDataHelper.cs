/*
 * Converts Unity's HostData to and from a JSON object text that uses the same ten field names, so
 * text written by one method can be read back by the other. ToJson is an extension method: it
 * builds a dictionary and serializes it with MiniJSON. JsonToHostData parses with CJsonValue and
 * reads each key into a new HostData.
 */
using MiniJSON;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class HostDataHelper
{
    public static string ToJson(this HostData hostData)
    {
        return Json.Serialize(new Dictionary<string, object>
		{
            { "comment", hostData.comment },
            { "connectedPlayers", hostData.connectedPlayers },
            { "gameName", hostData.gameName },
            { "gameType", hostData.gameType },
            { "guid", hostData.guid },
            { "ip", hostData.ip.ToList() },
            { "passwordProtected", hostData.passwordProtected },
            { "playerLimit", hostData.playerLimit },
            { "port", hostData.port },
            { "useNat", hostData.useNat }
        });
    }

    public static HostData JsonToHostData(string json)
    {
        // Null or empty text gives null rather than an empty HostData.
        if (string.IsNullOrEmpty(json)) return null;
        CJsonValue jsonObject = CJsonValue.Parse(json);
        HostData hostData = new HostData
        {
            comment = jsonObject.Get<string>("comment"),
            connectedPlayers = jsonObject.Get<int>("connectedPlayers"),
            gameName = jsonObject.Get<string>("gameName"),
            gameType = jsonObject.Get<string>("gameType"),
            guid = jsonObject.Get<string>("guid"),
            ip = (jsonObject.Get("ip") as List<object>).Select(x => x.ToString()).ToArray(),
            passwordProtected = jsonObject.Get<bool>("passwordProtected"),
            playerLimit = jsonObject.Get<int>("playerLimit"),
            port = jsonObject.Get<int>("port"),
            useNat = jsonObject.Get<bool>("useNat"),
        };
        return hostData;
    }
}
