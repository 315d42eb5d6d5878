/*
 * Tests the save manager's records. The cases cover saving and loading through the running game, a
 * save requested while another is in progress, and the save-and-quit from the title menu. They
 * also cover loading a file with a repeated player or unreadable content, and building rankings.
 * In-game tests run a phase only while the title menu is open and no save or load is requested or
 * running, so each step sees the previous one's result. Records builds a manager with no game and
 * sets one boss time for each named player.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using BasicXNAProject;
using Microsoft.Xna.Framework.Input;
using Xunit;

public class RecordsTests
{
    // Records kept by a save manager that no game runs; "Me" is the active player.
    static SaveGameManager Records(bool hardMode, params (string name, float time)[] players)
    {
        SaveGameManager records = new SaveGameManager(null) { mActivePlayerGamertag = "Me" };
        foreach ((string name, float time) in players)
            (hardMode ? records.AddSaveData(name).mrBestBossKillTimeHard : records.AddSaveData(name).mrBestBossKillTime)[1] = time;
        return records;
    }

    [Fact]
    public void RecordsSaveLoadBackAndResetInTheGame()
    {
        int phase = 0;
        float mine = 0, afterReset = 0;
        float? rival = null, rivalAfterReset = null;
        bool done = GameDriver.Run((game, frame) =>
        {
            if (frame == 1)
                game.highScoreManager.playerName = "Tester";
            SaveGameManager records = game.saveGameManager;
            if (!game.titleMenu.IsOpen || records.mbSaveRequested || records.mSavingThread != null || records.mbLoadRequested)
                return false;
            // phase++ advances each time a phase runs, and every case returns false until the
            // last, so the phases follow one another over gated frames.
            switch (phase++)
            {
                case 0:
                    records.GetThisPlayerSaveData().mrBestBossKillTimeHard[2] = 41.5f;
                    records.AddSaveData("Rival").mrBestBossKillTime[2] = 30f;
                    records.RequestSaveGameData();
                    return false;
                case 1:
                    // Clears the records in memory first, so the values read in phase 2 can only
                    // have come from the file.
                    records.ResetData();
                    records.RequestLoadGameData();
                    return false;
                case 2:
                    mine = records.GetThisPlayerSaveData().mrBestBossKillTimeHard[2];
                    rival = records.GetSaveData("Rival")?.mrBestBossKillTime[2];
                    // A load follows in phase 3; the expected float.MaxValue and missing Rival
                    // show the reset reached the file as well as memory.
                    game.doResetRecords();
                    return false;
                case 3:
                    records.RequestLoadGameData();
                    return false;
                default:
                    afterReset = records.GetThisPlayerSaveData().mrBestBossKillTimeHard[2];
                    rivalAfterReset = records.GetSaveData("Rival")?.mrBestBossKillTime[2];
                    return true;
            }
        });

        Assert.True(done);
        Assert.Equal(41.5f, mine);
        Assert.Equal(30f, rival);
        Assert.Equal(float.MaxValue, afterReset);
        Assert.Null(rivalAfterReset);
    }

    [Fact]
    public void SaveAskedForWhileSavingIsMadeAfterIt()
    {
        int phase = 0;
        List<SaveGameManager.GamerSaveData> kept = null;
        string tag = null;
        bool done = GameDriver.Run((game, frame) =>
        {
            if (frame == 1)
                game.highScoreManager.playerName = "Tester";
            SaveGameManager records = game.saveGameManager;
            // Runs before the gate, because the blocked save keeps mSavingThread set and the gate
            // would otherwise hold the test forever.
            if (phase == 2) // the save started in phase 1 waits on the lock: ask again, then let it go
            {
                records.RequestSaveGameData();
                System.Threading.Monitor.Exit(records.mSaveMutex);
                phase++;
            }
            if (!game.titleMenu.IsOpen || records.mbSaveRequested || records.mSavingThread != null || records.mbLoadRequested)
                return false;
            switch (phase++)
            {
                case 0:
                    records.GetThisPlayerSaveData().mrBestBossKillTimeHard[2] = 41.5f;
                    records.RequestSaveGameData();
                    return false;
                case 1:
                    records.GetThisPlayerSaveData().mrBestBossKillTimeHard[2] = 50f;
                    // Taken before the request and Update, so the save that Update starts waits on
                    // the lock; phase 2 then asks again while that save is still running.
                    System.Threading.Monitor.Enter(records.mSaveMutex);
                    records.RequestSaveGameData();
                    records.Update();
                    return false;
                default:
                    // each save first copies the file it replaces to .bak: a second save leaves the first one's 50 there
                    string path = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\GamerData.memo.bak";
                    using (Stream file = File.OpenRead(path))
                        kept = (List<SaveGameManager.GamerSaveData>)new XmlSerializer(typeof(List<SaveGameManager.GamerSaveData>)).Deserialize(file);
                    tag = records.mActivePlayerGamertag;
                    return true;
            }
        });

        Assert.True(done);
        // Both saves of the 50 run. Had the second request been dropped, the .bak would be the
        // phase 0 file holding 41.5.
        Assert.Equal(50f, kept.Single(s => s.mGamerTag == tag).mSaveData.mrBestBossKillTimeHard[2]);
    }

    [Fact]
    public void AbandonQuestSavesAndQuits()
    {
        GameContext seen = null;
        bool done = Sdl.Script(game => seen = game,
            Sdl.Do(() => seen.saveGameManager.GetThisPlayerSaveData().mrBestBossKillTimeHard[7] = 52.25f),
            Sdl.Press(Keys.Up), Sdl.Press(Keys.Enter), () => false);

        // The last step never finishes, so the script ends only when the game stops itself, and
        // done is expected to be false.
        Assert.False(done);
        // By the time the game has stopped, the save the item started has finished, and the file
        // holds the time set by the first step.
        Assert.Null(seen.saveGameManager.mSavingThread);
        Assert.True(seen.highScoreManager.stopRequested);
        string path = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\GamerData.memo";
        using (Stream file = File.OpenRead(path))
        {
            var saved = (List<SaveGameManager.GamerSaveData>)new XmlSerializer(typeof(List<SaveGameManager.GamerSaveData>)).Deserialize(file);
            Assert.Equal(52.25f, saved.Single(s => s.mGamerTag == seen.saveGameManager.mActivePlayerGamertag).mSaveData.mrBestBossKillTimeHard[7]);
        }
    }

    [Fact]
    public void LoadKeepsEveryPlayerPastARepeatedNameAndSetsAnUnreadableFileAside()
    {
        // On Unix, .NET takes the ApplicationData folder from XDG_CONFIG_HOME, so the file goes
        // into a fresh temporary directory.
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Directory.CreateTempSubdirectory().FullName);
        string path = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\GamerData.memo";
        SaveGameManager records = Records(true, ("A", 50f), ("B", 30f));
        // A is written twice; the load keeps a single A and B, then adds the active player Me, as
        // the key order shows.
        using (Stream file = File.Create(path))
            new XmlSerializer(typeof(List<SaveGameManager.GamerSaveData>)).Serialize(file,
                new List<SaveGameManager.GamerSaveData> { records.mSaveData["A"], records.mSaveData["A"], records.mSaveData["B"] });

        SaveGameManager loaded = new SaveGameManager(null) { mActivePlayerGamertag = "Me", mPostLoadCallback = () => { } };
        loaded.RequestLoadGameData();
        // Update performs the load that RequestLoadGameData asked for.
        loaded.Update();
        Assert.Equal(new[] { "A", "B", "Me" }, loaded.mGameSaveDataKeys);
        Assert.Equal(30f, loaded.GetSaveData("B").mrBestBossKillTimeHard[1]);

        // Content that isn't valid XML: the load sets it aside as the same name plus .unread,
        // keeping its text.
        File.WriteAllText(path, "<broken");
        loaded.RequestLoadGameData();
        loaded.Update();
        Assert.Equal("<broken", File.ReadAllText(path + ".unread"));
    }

    [Fact]
    public void RankingListOrdersTimesAndGivesTheActivePlayersPlace()
    {
        SaveGameManager records = Records(true, ("A", 50f), ("Me", 40f), ("B", 30f), ("C", float.MaxValue));

        // C's float.MaxValue is left out; B 30, Me 40 and A 50 put the active player at place 1.
        // With no normal-mode times, the list is empty and the place is 0.
        Assert.Equal(1, records.BuildBossRankingList(1, true));
        Assert.Equal(new[] { "B", "Me", "A" }, records.mBossRankingList.Select(item => item.mName));
        Assert.Equal(0, records.BuildBossRankingList(1, false));
        Assert.Empty(records.mBossRankingList);
    }

    [Fact]
    public void RankingInfoGivesBestTimeRankAndPercentile()
    {
        GameContext.BossRankingInfo alone = Records(true, ("Me", 40f)).GetBossRankingInfo(1, true);
        // Alone, Me holds the best time with no lower scores, and the percentile is 0 even with
        // one score compared.
        Assert.Equal((40f, 0, 1, 0f, 40f, "Me"), (alone.mrScore, alone.mnNumScoresBelow, alone.mnNumScoresCompared, alone.mrPercentile, alone.mrBossRank, alone.mstrBossFighterName));

        SaveGameManager records = Records(true, ("A", 50f), ("Me", 40f), ("B", 30f), ("C", 20f), ("D", float.MaxValue));
        GameContext.BossRankingInfo info = records.GetBossRankingInfo(1, true);
        // D's float.MaxValue is left out, so 4 are compared. B and C have lower times than Me's
        // 40, which is 2 of the 3 others and gives 2/3. C's 20 is the best time.
        Assert.Equal((40f, 2, 4, 2f / 3f, 20f, "C"), (info.mrScore, info.mnNumScoresBelow, info.mnNumScoresCompared, info.mrPercentile, info.mrBossRank, info.mstrBossFighterName));
        Assert.Equal(0, records.GetBossRankingInfo(1, false).mnNumScoresCompared);
    }

    [Fact]
    public void SaveDataByIndexIsNullPastTheEnd()
    {
        SaveGameManager records = Records(true, ("Me", 40f));

        // Index 0 is Me, the only player.
        Assert.Equal(40f, records.GetSaveData(0).mrBestBossKillTimeHard[1]);
        Assert.Null(records.GetSaveData(1));
    }
}
