/*
 * Tests parts of the game apart from the fight: quitting through the window and the debug log, the
 * resource table, string scoring, and loading the boss stats lists. Console output is captured by
 * swapping Console.Out. The boss stats are read from Content files in the current directory, which
 * one test points at a temporary folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using BasicXNAProject;
using Xunit;

public class HelperTests
{
    /// <summary>
    /// Console.Out is put back in finally, so a throwing action still restores the output; whatever
    /// was written is returned.
    /// </summary>
    static string Logged(Action action)
    {
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(console);
        }
        return output.ToString();
    }

    [Fact]
    public void ClosingTheWindowQuitsAndDebugLogRunsFromStartToQuit()
    {
        GameContext seen = null;
        // The step never returns true, so the run ends only through Sdl.Quit closing the window,
        // and Run reports false.
        bool done = GameDriver.Run((game, frame) =>
        {
            if (frame == 1)
                game.highScoreManager.playerName = "Tester";
            seen = game;
            if (game.titleMenu.IsOpen)
                Sdl.Quit();
            return false;
        });

        Assert.False(done);
        Assert.True(seen.highScoreManager.stopRequested);
        // debug.log is read from the current directory with blank lines dropped, so the first and
        // last entries can be compared directly.
        string[] lines = File.ReadAllLines("debug.log").Where(line => line.Length > 0).ToArray();
        Assert.Equal("IxmeNia", lines[0]);
        Assert.Contains("Records loaded: 1", lines);
        Assert.Equal("Debug file closed.", lines.Last());
    }

    [Fact]
    public void ResourceTableLogsItsEntriesAndUnlocksOne()
    {
        ResourceTable table = null;
        string log = Logged(() => table = new ResourceTable(null));

        Assert.Contains("33" + StringTable.GetString(409033986) + "1650", log);
        Assert.Equal(33, table.entries.Length);
        Assert.All(table.entries, entry => Assert.Equal((50, false), (entry.priority, entry.isEnabled)));
        table.SetLocked(ResourceTable.ResourceKind.SkullHoarder, false);
        // Unlocking SkullHoarder enables only the Crate entry, and locking it again disables every
        // entry.
        Assert.Equal(new[] { (int)ResourceTable.ResourceKind.Crate }, Enumerable.Range(0, 33).Where(i => table.entries[i].isEnabled));
        table.SetLocked(ResourceTable.ResourceKind.SkullHoarder, true);
        Assert.DoesNotContain(table.entries, entry => entry.isEnabled);
    }

    [Fact]
    public void StringMatcherScoresWrappedCharactersAndFindsByScore()
    {
        StringMatcher matcher = new StringMatcher();
        matcher.AddEntry("ab");
        matcher.AddEntry("b");

        // Each character scores (entry char × key char)², with the key wrapping around; with 'a' =
        // 97 and 'b' = 98 this gives (97·97)² + (98·97)².
        Assert.Equal(97 * 97 * 97 * 97 + 97 * 97 * 98 * 98, StringMatcher.ComputeScore("ab", "a"));
        Assert.Equal(0, StringMatcher.ComputeScore(null, "a"));
        Assert.Equal((0L, 0L), (StringMatcher.ComputeScore("", "a"), StringMatcher.ComputeScore("a", "")));
        // Twenty 'z's score 20 × (122·122)²; U+0101 is code 257, giving (257·97)².
        Assert.Equal(20L * 122 * 122 * 122 * 122, StringMatcher.ComputeScore(new string('z', 20), "z"));
        Assert.Equal(257L * 257 * 97 * 97, StringMatcher.ComputeScore("\u0101", "a"));
        // The entry "b" scores (98·97)² against "a" and is found; (97·97)² matches no whole entry
        // score, since "ab" scores the sum.
        Assert.True(matcher.FindByScore(98 * 98 * 97 * 97, "a"));
        Assert.False(matcher.FindByScore(97 * 97 * 97 * 97, "a"));
    }

    [Fact]
    public void BossStatsLoadBothListsAndLogEachBossDps()
    {
        BossController boss = null;
        // Even with a null game, both lists load from the Content XML files and are logged.
        string log = Logged(() => boss = new BossController(null));
        List<MonsterStats> normal = boss.Monsters;
        boss.SelectHardMonsters();

        Assert.Equal(12, normal.Count);
        Assert.Equal(12, boss.Monsters.Count);
        Assert.NotSame(normal, boss.Monsters);
        foreach (MonsterStats stats in normal.Concat(boss.Monsters))
            Assert.Contains(stats.Name + "-DPS: " + (stats.Damage / stats.SwingTime).ToString("0.00"), log);
        Assert.Contains("HARD_MONSTERSTATS[0] " + normal[0].Name, log);
        Assert.Contains("EASY_MONSTERSTATS[0] " + boss.Monsters[0].Name, log);
    }

    [Fact]
    public void BossStatsTurnAZeroIdleAnimSpeedIntoFour()
    {
        // Both lists hold one boss whose IdleAnimSpeed is not set. The current directory is
        // switched so the constructor reads these files, and it is restored in finally.
        string folder = Directory.CreateTempSubdirectory().FullName;
        Directory.CreateDirectory(Path.Combine(folder, "Content"));
        foreach (string name in new[] { "MonsterStatsHard.xml", "MonsterStatsEasy.xml" })
            using (Stream file = File.Create(Path.Combine(folder, "Content", name)))
                new XmlSerializer(typeof(List<MonsterStats>)).Serialize(file, new List<MonsterStats> { new MonsterStats { Name = "Zero", Damage = 30, SwingTime = 2 } });
        string working = Directory.GetCurrentDirectory();
        Directory.SetCurrentDirectory(folder);
        BossController boss;
        try
        {
            boss = new BossController(null);
        }
        finally
        {
            Directory.SetCurrentDirectory(working);
        }

        Assert.Equal(4f, boss.Monsters[0].IdleAnimSpeed);
        boss.SelectHardMonsters();
        Assert.Equal(4f, boss.Monsters[0].IdleAnimSpeed);
    }
}
