/*
 * Wraps one HostData room entry: it starts a ping to the host's first IP, parses the host comment
 * as JSON for a "player" object and records when the room was built; ToString gives a JSON
 * summary.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class Room
{
    //! property
    public HostData hostData { get; private set; }
    public Ping ping { get; private set; }
    public CPvpEntry player { get; private set; }
    public string id { get { return hostData.guid; } }
    //! local variable
    public float updatedTime;
    private DateTime updatedDataTime;

    public Room(HostData hostData)
    {
        this.hostData = hostData;
        ping = new Ping(hostData.ip[0]);

        // Without a "player" key, player stays null; the found object is re-serialized so
        // CPvpEntry.FromJson can read it.
        CJsonValue jsonData = CJsonValue.Parse(hostData.comment);
        object playerEntry = jsonData.Get("player");
        if (playerEntry != null)
        {
            player = new CPvpEntry().FromJson(MiniJSON.Json.Serialize(playerEntry));
        }

        updatedTime = Time.realtimeSinceStartup;
        updatedDataTime = DateTime.Now;
    }

    /// <summary>
    /// Ping shows "-" until done and "&lt;1ms" under one millisecond.
    /// </summary>
    public override string ToString()
    {
        return MiniJSON.Json.Serialize(new Dictionary<string, object>()
        {
            { "ping", ping.isDone ? (ping.time < 1 ? "<1ms" : ping.time.ToString("#ms")) : "-" },
            { "updatedTime", updatedDataTime },
            { "hostData", MiniJSON.Json.Deserialize(HostDataHelper.ToJson(hostData)) },
            { "player", player != null ? MiniJSON.Json.Deserialize(player.ToJson()) : null },
        });
    }
}
