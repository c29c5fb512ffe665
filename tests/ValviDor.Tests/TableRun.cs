using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>The table as the program reaches it, for the overlay and tutorial tests: a fresh program
/// (JobRun) with the table's server rules, the saved sign-in, the lobby, quick play.</summary>
static class Table
{
    /// <summary>The path of a rules or push file under Player/rules.</summary>
    public static string Rules(string name)
    {
        return JobRun.Repository(Path.Combine("Player", "rules", name));
    }

    /// <summary>A rules file: the named rules with these rules in front (the first rule for a code wins).</summary>
    public static string RulesWith(string name, string rulesJson)
    {
        string rules = File.ReadAllText(Rules(name));
        int start = rules.IndexOf('[') + 1;
        return JobRun.Rules(rules.Substring(0, start) + rulesJson + "," + rules.Substring(start));
    }

    /// <summary>Starts the program at Loading with these rules (and the game's table state reset) and
    /// waits in the lobby.</summary>
    public static void Lobby(string rules)
    {
        JobRun.Reset(rules);
        Host.Start("Loading");
        Host.Wait(3);
        Assert.Equal(1, Application.loadedLevel);
    }

    /// <summary>Quick play from the lobby's classic rooms: seated at the dealt table.</summary>
    public static void Enter(string rules = null)
    {
        Lobby(rules ?? Rules("table.json"));
        Host.Execute("send \"UI Root/ModeSelectButtons\" EnterClassic");
        Host.Execute("tap \"UI Root/zoneList/DepthPanel/QuickGameButton\"");
        Host.Wait(2);
        Assert.Equal(3, Application.loadedLevel);
    }

    /// <summary>The replies a rules file gives to the first rule for this request, as a push file's JSON.</summary>
    public static string Replies(string name, string on)
    {
        using (System.Text.Json.JsonDocument doc = System.Text.Json.JsonDocument.Parse(File.ReadAllText(Rules(name))))
            foreach (System.Text.Json.JsonElement rule in doc.RootElement.GetProperty("rules").EnumerateArray())
                if (rule.GetProperty("on").GetString() == on)
                    return rule.GetProperty("reply").GetRawText();
        throw new ArgumentException(on);
    }

    /// <summary>The server pushes these replies now (the "push" command's JSON array).</summary>
    public static void Push(string json)
    {
        string file = Path.Combine(Path.GetTempPath(), "ValviDor.Tests.push." + Guid.NewGuid().ToString("N") + ".json");
        File.WriteAllText(file, json);
        Host.Execute("push " + file);
        File.Delete(file);
    }
}
