/*
 * Tests the player name and the score sync through the running game. The name test types into the
 * name prompt once loading completes, then checks that the result is stored and reloads. The sync
 * test runs a score server on a free local port and seeds a rival score. It then checks what the
 * game sends, what it brings back, and what it keeps when the server cannot be reached.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using BasicXNAProject;
using Microsoft.Xna.Framework.Input;
using ScoresLib.Model;
using ScoresLib.Store;
using Xunit;

public class LeaderboardTests
{
    [Fact]
    public void NamePromptTakesItsKeysAndTheSavedNameLoads()
    {
        string typed = null, active = null, loaded = null;
        bool emptyEnterChanged = true;
        bool done = GameDriver.Run((game, frame) =>
        {
            HighScoreManager highScores = game.highScoreManager;
            if (!game.contentLoader.IsLoadComplete)
                return false;
            // typed stays null until the keys are sent, so they go in only on the first loaded
            // frame.
            if (typed == null)
            {
                highScores.ProcessKeys(new KeyboardState(Keys.Enter));
                // Enter with an empty name must not mark anything dirty or set a name.
                emptyEnterChanged = highScores.isDirty || highScores.playerName != string.Empty;
                Keys[][] presses = { new[] { Keys.LeftShift, Keys.A }, new[] { Keys.N }, new[] { Keys.LeftShift, Keys.N }, new[] { Keys.Space }, new[] { Keys.D7 }, new[] { Keys.X }, new[] { Keys.Back } };
                // Each press is a separate state. A, N, N, space and 7 give "ANN 7" whatever the
                // shift, and X is erased by Back. Of the 14 B's only 11 fit, making the
                // 16-character name.
                foreach (Keys[] keys in presses.Concat(Enumerable.Repeat(new[] { Keys.B }, 14)))
                    highScores.ProcessKeys(new KeyboardState(keys));
                highScores.ProcessKeys(new KeyboardState(Keys.Enter));
                typed = highScores.playerName;
                return false;
            }
            if (!game.titleMenu.IsOpen)
                return false;
            // The typed name became the active gamertag; clearing it and calling LoadPlayerName
            // restores it from the save.
            active = game.saveGameManager.mActivePlayerGamertag;
            highScores.playerName = string.Empty;
            highScores.LoadPlayerName();
            loaded = highScores.playerName;
            return true;
        });

        Assert.True(done);
        Assert.False(emptyEnterChanged);
        Assert.Equal("ANN 7BBBBBBBBBBB", typed);
        Assert.Equal(typed, active);
        Assert.Equal(typed, loaded);
    }

    [Fact]
    public void SyncSendsHardBestTimesAndBringsTheBoardsBack()
    {
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        string url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        ScoreServer.Program.Listen(url);
        AsyncHttpScoreStore server = new AsyncHttpScoreStore { ServerUrl = url, APIKey = "key" };
        // The rival's hard-mode time is placed on the server before the game starts, for the sync
        // to bring back.
        server.Put("335217979393625", new Score { UserId = "rival", FriendlyName = "Rival", Value = 33.5 });
        float rival = 0, rivalWhileDown = 0;
        string log = null;
        bool done;
        Environment.SetEnvironmentVariable("SCORES_URL", url);
        try
        {
            done = GameDriver.Run((game, frame) =>
            {
                if (frame == 1)
                    game.highScoreManager.playerName = "Tester";
                if (!game.titleMenu.IsOpen)
                    return false;
                SaveData mine = game.saveGameManager.GetThisPlayerSaveData();
                // The step runs every frame, so the times are set and the sync requested only
                // once, after which the marker value 10 is in place.
                if (mine.mrBestBossKillTime[5] != 10f)
                {
                    mine.mrBestBossKillTimeHard[4] = 44.25f;
                    mine.mrBestBossKillTime[5] = 10f;
                    game.highScoreManager.RequestSync();
                }
                // Later frames wait until the sync has created the rival's save data.
                if (game.saveGameManager.GetSaveData("Rival") == null)
                    return false;
                rival = game.saveGameManager.GetSaveData("Rival").mrBestBossKillTimeHard[4];

                // Port 1 has no server; after ResetStore the next sync goes to it, fails, and
                // logs.
                Environment.SetEnvironmentVariable("SCORES_URL", "http://127.0.0.1:1");
                game.highScoreManager.ResetStore();
                TextWriter console = Console.Out;
                StringWriter output = new StringWriter();
                Console.SetOut(output);
                game.highScoreManager.SyncScores();
                Console.SetOut(console);
                log = output.ToString();
                rivalWhileDown = game.saveGameManager.GetSaveData("Rival").mrBestBossKillTimeHard[4];
                return true;
            });
        }
        finally
        {
            Environment.SetEnvironmentVariable("SCORES_URL", null);
        }

        Assert.True(done);
        Assert.Equal(33.5f, rival);
        Assert.Equal("44.25", server.GetBoard("335217979393625", 0, 10).Single(s => s.UserId == "Tester").Value);
        // A second board gets nothing from this sync.
        Assert.Empty(server.GetBoard("335217979393463", 0, 10));
        Assert.Contains("Score Servers Down", log);
        // The rival's time stays 33.5 after the failed sync.
        Assert.Equal(33.5f, rivalWhileDown);
    }
}
