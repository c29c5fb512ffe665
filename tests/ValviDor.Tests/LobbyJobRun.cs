using System;
using System.IO;
using UnityEngine;

/// <summary>The lobby jobs' start: a fresh program with the lobby rules (Player/rules/lobby.json),
/// (or the rules file given), signed in with the saved account and waiting in the lobby.</summary>
static class LobbyJobRun
{
    public static void Lobby(string rules = null)
    {
        JobRun.Reset(rules ?? RulesFile("lobby.json"));
        ValviDor.Model.GameMsgCenter.Instance.Destory();
        ValviDor.MainGame.SJPoolManager.Instance.Destory();
        global::Lobby.Match.MatchLobbyPanel.Type = global::Lobby.Match.MatchType.Olympic;
        // The friend manager is made once a process; the host reset dropped the last test's.
        typeof(FriendManager).GetField("_already_created", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, false);
        JobRun.Lobby();
    }

    public static string RulesFile(string name)
    {
        return JobRun.Repository(Path.Combine("Player", "rules", name));
    }

}

/// <summary>A lobby job test ends its scene as a scene change does, so the lobby's objects drop their
/// subscriptions to the session's events before the next test.</summary>
public abstract class LobbyJobTest : IDisposable
{
    public void Dispose()
    {
        Host.Start("Splash");
        Host.Out = null;
    }
}
