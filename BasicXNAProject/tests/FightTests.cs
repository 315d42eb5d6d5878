/*
 * Drives the real game to test the boss fight. Some tests play whole fights started from the title
 * menu; others call the boss's rules directly on its controller. Every run goes through
 * GameDriver, which calls the step once per frame until it returns true. AtTitle waits for loading
 * and the title menu, then runs its checks once in that frame. Private timers and the animation
 * state are read by reflection. One test answers the game's score posts on a local HTTP listener,
 * which the game reaches through the SCORES_URL environment variable.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using BasicXNAProject;
using Xunit;
using BossId = BossController.BossId;

/// <summary>
/// The boss fight: a whole fight through GameContext, then the boss's rules, each group in one run of the game
/// that waits at the title menu while the test drives the boss itself.
/// </summary>
public class FightTests
{
    /// <summary>
    /// Reads a non-public instance field by its exact name on the object's runtime type; a wrong
    /// name makes GetField return null and the read throw.
    /// </summary>
    static T Field<T>(object owner, string name)
    {
        return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
    }

    /// <summary>
    /// Runs the game to its title menu, then the test's checks once.
    /// </summary>
    static void AtTitle(Action<GameContext> checks)
    {
        // Run returns false if the 20000-frame limit passes first, so a title menu that never
        // opens fails here rather than hanging.
        Assert.True(GameDriver.Run((game, frame) =>
        {
            // The name is set on the first frame, as in the other runs here, so no name has to be
            // typed.
            if (frame == 1)
                game.highScoreManager.playerName = "Tester";
            if (!game.contentLoader.IsLoadComplete || !game.titleMenu.IsOpen)
                return false;
            checks(game);
            return true;
        }));
    }

    [Fact]
    public void AFightEndsAtTheBossDeathWithItsBestTimeAndAtTheTankDeathWithout()
    {
        // State 0 waits for the title menu and starts a fight, state 1 waits for the end menu
        // after the win, and state 2 waits for it after the loss. The step sees every frame, so
        // each branch runs only once.
        int state = 0;
        float fightTime = 0f, best = 0f, bestAfterLoss = 0f;
        bool bossDead = false, bossDeadAfterLoss = true, tankAlive = true;
        bool done = GameDriver.Run((game, frame) =>
        {
            if (frame == 1)
                game.highScoreManager.playerName = "Tester";
            if (state == 0 && game.contentLoader.IsLoadComplete && game.titleMenu.IsOpen)
            {
                game.selectedBoss = (int)BossId.WrenchBot;
                game.titleMenu.SetOpen(false);
                game.doStartFight();
                game.boss.GetStats().mrHealth = 200f;
                state = 1;
            }
            else if (state == 1 && game.endMenu.IsOpen)
            {
                fightTime = game.boss.FightTime;
                bossDead = game.boss.IsDead();
                best = game.saveGameManager.GetThisPlayerSaveData().mrBestBossKillTime[0];
                // FightAgain, and this time the tank falls.
                game.endMenu.SetOpen(false);
                game.doStartFight();
                // The huge hit kills the first tank at once, so the second fight ends with the
                // boss still alive.
                game.encounter.Tanks[0].TakeDamage(100000f);
                state = 2;
            }
            else if (state == 2 && game.endMenu.IsOpen)
            {
                bossDeadAfterLoss = game.boss.IsDead();
                tankAlive = game.encounter.HasLivingTank();
                bestAfterLoss = game.saveGameManager.GetThisPlayerSaveData().mrBestBossKillTime[0];
                return true;
            }
            return false;
        });

        Assert.True(done);
        Assert.True(bossDead);
        Assert.True(fightTime > 0f);
        Assert.Equal(fightTime, best);
        Assert.False(bossDeadAfterLoss);
        Assert.False(tankAlive);
        // A lost fight leaves the stored best time as the win set it.
        Assert.Equal(best, bestAfterLoss);
    }

    [Fact]
    public void TakeDamageHonoursImmunityShieldAndMultiplierAndEndsTheFightOnce()
    {
        // The score server's stand-in for this run: it keeps what the game asks of it.
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        // Binding to port 0 makes the system pick a free port; the listener is stopped so that
        // HttpListener can take that port.
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        HttpListener server = new HttpListener();
        server.Prefixes.Add("http://127.0.0.1:" + port + "/");
        server.Start();
        List<string> posts = new List<string>();
        server.BeginGetContext(Serve, null);
        // Each finished request re-arms BeginGetContext; once the server is closed, EndGetContext
        // throws and the loop stops.
        void Serve(IAsyncResult result)
        {
            HttpListenerContext context;
            try { context = server.EndGetContext(result); } catch (Exception) { return; }
            if (context.Request.HttpMethod == "POST")
                lock (posts) posts.Add(context.Request.Url.Query);
            context.Response.Close();
            server.BeginGetContext(Serve, null);
        }
        // The previous value is kept and put back in the finally block.
        string scoresUrl = Environment.GetEnvironmentVariable("SCORES_URL");
        Environment.SetEnvironmentVariable("SCORES_URL", "http://127.0.0.1:" + port);
        try
        {
            AtTitle(game =>
            {
                BossController boss = game.boss;
                // Maurader's ability shields it for a second.
                boss.Monsters[(int)BossId.Maurader].SpecialAbilityCoolTime = 0.1f;
                boss.SelectMonster((int)BossId.Maurader);
                // With a 0.1 s cool-down, a 0.2 s step starts the ability, so the first 100 is
                // ignored. A further 1.1 s ends the one-second shield, and the next hit lands in
                // full.
                boss.Update(0.2f);
                boss.TakeDamage(100f);
                Assert.Equal(boss.GetStats().MaxHealth, boss.GetStats().mrHealth);
                boss.Update(1.1f);
                boss.TakeDamage(100f);
                Assert.Equal(boss.GetStats().MaxHealth - 100f, boss.GetStats().mrHealth);

                // GearBoltGiant takes 1% while its ability runs.
                boss.Monsters[(int)BossId.GearBoltGiant].SpecialAbilityCoolTime = 0.1f;
                boss.SelectMonster((int)BossId.GearBoltGiant);
                boss.Update(0.2f);
                boss.TakeDamage(1000f);
                // While the ability runs, 1000 damage removes only 10, which is 1% of it.
                Assert.Equal(boss.GetStats().MaxHealth - 10f, boss.GetStats().mrHealth);

                // With boss 11 chosen and a member busy, hits are multiplied by its tweak scalar.
                game.selectedBoss = (int)BossId.SteamVillains;
                boss.SelectMonster(game.selectedBoss);
                game.encounter.Tanks[0].ActivityTimer = 1f;
                boss.TakeDamage(100f);
                Assert.Equal(boss.GetStats().MaxHealth - 100f * boss.GetStats().SpecialAbilityTweakScalar, boss.GetStats().mrHealth);
                game.encounter.Tanks[0].ActivityTimer = 0f;
                // Putting selectedBoss back to 0 keeps the multiplier out of the kills that
                // follow.
                game.selectedBoss = 0;

                // A slower kill leaves the best time; a faster one takes its place; the dead boss is not killed again.
                SaveData save = game.saveGameManager.GetThisPlayerSaveData();
                save.mrBestBossKillTime[0] = 4f;
                boss.SelectMonster(0);
                // FightTime is set directly to the kill time under test; 5 is slower than the
                // stored 4, so 4 stays.
                boss.FightTime = 5f;
                boss.TakeDamage(100000f);
                Assert.True(boss.IsDead());
                Assert.Contains(boss.GetStats().Name, game.statusLine);
                Assert.Equal(4f, save.mrBestBossKillTime[0]);
                // SelectMonster revives the boss and zeroes FightTime.
                boss.SelectMonster(0);
                Assert.False(boss.IsDead());
                Assert.Equal(0f, boss.FightTime);
                boss.FightTime = 3f;
                boss.TakeDamage(100000f);
                Assert.Equal(3f, save.mrBestBossKillTime[0]);
                // The boss is already dead from the 3 s kill, so this 2 s hit changes nothing.
                boss.FightTime = 2f;
                boss.TakeDamage(100000f);
                Assert.Equal(3f, save.mrBestBossKillTime[0]);

                // In hard mode the time goes to the hard table and to the score server.
                game.hardMode = true;
                boss.SelectMonster(0);
                boss.FightTime = 12.5f;
                boss.TakeDamage(100000f);
                Assert.Equal(12.5f, save.mrBestBossKillTimeHard[0]);
                Assert.Equal(3f, save.mrBestBossKillTime[0]);
            });
            // The post arrives asynchronously, so the test waits up to 600 × 100 ms, that is 60 s,
            // for it.
            for (int i = 0; i < 600 && posts.Count == 0; i++)
                System.Threading.Thread.Sleep(100);
            // Only the hard-mode kill is posted, so exactly one request is expected, carrying its
            // board and the value 12.5.
            string post = Assert.Single(posts);
            Assert.Contains("boardId=335217979393617", post);
            Assert.Contains("value=12.5", post);
        }
        finally
        {
            Environment.SetEnvironmentVariable("SCORES_URL", scoresUrl);
            server.Close();
        }
    }

    [Fact]
    public void TheBossAnimatesSwingsRetargetsAndRunsItsAbilityCycle()
    {
        AtTitle(game =>
        {
            BossController boss = game.boss;
            // A local function, so each check reads the current value of currentMotion rather than
            // a copy taken once.
            ContentLoader.MotionState Motion() => Field<ContentLoader.MotionState>(boss, "currentMotion");

            // SetAnimState: a locked animation keeps its place unless interrupted; Attack never replaces the ability.
            boss.SelectMonster(0);
            boss.SetAnimState(ContentLoader.MotionState.Hit, true);
            boss.SetAnimState(ContentLoader.MotionState.Attack, false);
            // The locked Hit keeps its place against a non-interrupting Attack; after a 0.6 s
            // update it no longer does.
            Assert.Equal(ContentLoader.MotionState.Hit, Motion());
            boss.Update(0.6f);
            boss.SetAnimState(ContentLoader.MotionState.Attack, false);
            Assert.Equal(ContentLoader.MotionState.Attack, Motion());
            boss.SetAnimState(ContentLoader.MotionState.SpecialPowerActivate, true);
            boss.SetAnimState(ContentLoader.MotionState.Attack, true);
            // Even an interrupting Attack cannot replace SpecialPowerActivate, while an
            // interrupting Hit can.
            Assert.Equal(ContentLoader.MotionState.SpecialPowerActivate, Motion());
            boss.SetAnimState(ContentLoader.MotionState.Hit, true);
            Assert.Equal(ContentLoader.MotionState.Hit, Motion());

            // Retargeting: a member must beat the held target's threat; the console line goes to statusLine.
            Encounter party = game.encounter;
            party.Reset();
            boss.SelectMonster(0);
            party.DamageDealers[0].Threat = 100f;
            boss.Update(0.01f);
            Assert.Contains("DPS", game.statusLine);
            party.Healers[0].Threat = 200f;
            boss.Update(0.01f);
            Assert.Contains("support", game.statusLine);
            // A threat of 200 only ties the healer's 200, which is not enough, so the target
            // stays; 300 beats it.
            party.Tanks[0].Threat = 200f;
            boss.Update(0.01f);
            Assert.Contains("support", game.statusLine);
            party.Tanks[0].Threat = 300f;
            boss.Update(0.01f);
            Assert.Contains("tank", game.statusLine);

            // The swing lands on the tank alone, four times as hard while another member is the target.
            float damage = boss.GetStats().Damage;
            party.DamageDealers[0].Threat = 1000f;
            // One swing time plus 0.01 s makes exactly one swing. With the DPS at 1000 threat as
            // the target, the tank takes 4 × Damage and the others take none.
            boss.Update(boss.GetStats().SwingTime + 0.01f);
            Assert.Equal(4f * damage, party.Tanks[0].Stats.PendingDamage);
            Assert.Equal(0f, party.DamageDealers[0].tuning.PendingDamage);
            Assert.Equal(0f, party.Healers[0].Stats.PendingDamage);
            party.Tanks[0].Threat = 5000f;
            boss.Update(boss.GetStats().SwingTime + 0.01f);
            // Pending damage adds up: once the tank leads at 5000 threat, the next swing adds 1 ×
            // Damage, so 4 + 1 = 5.
            Assert.Equal(5f * damage, party.Tanks[0].Stats.PendingDamage);

            // The ability: its cool-down runs down, it starts, runs its length, ends, and the cool-down reloads.
            MonsterStats stats = boss.Monsters[(int)BossId.Scavenger];
            stats.SpecialAbilityCoolTime = 1f;
            stats.SpecialAbilityLength = 0.5f;
            boss.SelectMonster((int)BossId.Scavenger);
            boss.Update(0.5f);
            // With a 1 s cool-down, 0.5 s of update leaves 0.5 s before the trigger.
            Assert.Equal(0.5f, Field<float>(boss, "mrTimeWhenSpecialAbilityTriggers"), 3);
            Assert.NotEqual(ContentLoader.MotionState.SpecialPowerActivate, Motion());
            boss.Update(0.6f);
            Assert.Equal(ContentLoader.MotionState.SpecialPowerActivate, Motion());
            // The 0.6 s step crosses the trigger and counts in full toward the time in the
            // ability.
            Assert.Equal(0.6f, Field<float>(boss, "mrTimeInSpecialAbility"), 3);
            boss.Update(0.3f);
            // A further 0.3 s makes 0.9 s, past the 0.5 s length. The ability ends, the cool-down
            // reloads to 1, and the time in the ability returns to 0.
            Assert.Equal(1f, Field<float>(boss, "mrTimeWhenSpecialAbilityTriggers"));
            Assert.Equal(0f, Field<float>(boss, "mrTimeInSpecialAbility"));

            // The difficulty picks the list for the next boss chosen, not the one already chosen.
            List<MonsterStats> normal = boss.Monsters;
            boss.SelectMonster(0);
            boss.SelectHardMonsters();
            Assert.NotSame(normal, boss.Monsters);
            // SelectHardMonsters swaps the list, but the current boss keeps its normal stats until
            // SelectMonster is called again.
            Assert.Same(normal[0], boss.GetStats());
            boss.SelectMonster(0);
            Assert.Same(boss.Monsters[0], boss.GetStats());
            for (int i = 0; i < 12; i++)
                Assert.True(boss.Monsters[i].MaxHealth > normal[i].MaxHealth);
            boss.SelectNormalMonsters();
            Assert.Same(normal, boss.Monsters);
        });
    }
}
