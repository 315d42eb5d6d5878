using System;
using Xunit;

/// <summary>
/// Every boss's swing effects, special ability and overlays, in both difficulties: each boss is started as
/// the title menu starts it, its cool-down shortened through the stats the game selected, and its frames
/// stepped through the warning window, the ability and past its end.
/// </summary>
public class BossBranchTests
{
    /// <summary>
    /// One frame of the fight as GameContext runs it: the boss, the party and the messages, drawn when asked.
    /// </summary>
    internal static void Frame(GameContext game, float seconds, bool draw)
    {
        game.boss.Update(seconds);
        game.encounter.Update(seconds);
        game.texturedParticles.Update(seconds);
        if (!draw)
            return;
        game.spriteBatch.Begin();
        game.boss.Draw();
        game.encounter.Draw();
        game.boss.DrawAbilityIcons();
        game.texturedParticles.Draw();
        game.spriteBatch.End();
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void EachBossRunsItsAbilityAndEffectsWithoutException(bool hard)
    {
        int boss = -1;
        string failure = null;
        GameDriver.Run((game, frame) =>
        {
            if (frame == 1)
                game.highScoreManager.playerName = "Tester";
            if (!game.contentLoader.IsLoadComplete || game.contentLoader.IsBossLoading)
                return false;
            try
            {
                if (boss >= 0)
                {
                    BasicXNAProject.MonsterStats stats = game.boss.GetStats();
                    // Archweld's hard-mode rage comes at 30% health; the party still finishes it.
                    bool rage = hard && boss == (int)BossController.BossId.Archweld;
                    if (rage)
                        stats.mrHealth = stats.MaxHealth * 0.25f;
                    int frames = 60 * (int)Math.Max(6f, stats.SpecialAbilityCoolTime + stats.SpecialAbilityLength + 1f);
                    for (int i = 0; i < frames; i++)
                        Frame(game, 1f / 60f, i % 3 == 0);
                    for (int i = 0; rage && !game.boss.IsDead(); i++)
                    {
                        if (i == 60 * 300)
                            throw new Exception("the party never finishes the raging Archweld");
                        Frame(game, 1f / 60f, false);
                    }
                    // CaptainSkyplunder sinks once its health is gone.
                    stats.mrHealth = 0f;
                    Frame(game, 1f / 60f, true);
                }
            }
            catch (Exception e)
            {
                failure = (BossController.BossId)boss + ": " + e;
                return true;
            }
            if (++boss == 12)
                return true;
            game.selectedBoss = boss;
            game.hardMode = hard;
            if (hard)
                game.boss.SelectHardMonsters();
            // CaptainSkyplunder's skulls fly for 8 seconds before its ability, Maurader's potions for 3.
            game.boss.Monsters[boss].SpecialAbilityCoolTime = boss == (int)BossController.BossId.CaptainSkyplunder ? 8.5f : 3.5f;
            game.titleMenu.SetOpen(false);
            game.doStartFight();
            return false;
        });
        Assert.Null(failure);
        Assert.Equal(12, boss);
    }
}
