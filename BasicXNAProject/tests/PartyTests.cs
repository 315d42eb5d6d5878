using System.Linq;
using Xunit;

/// <summary>
/// The party's rules (gauge, attacks, heals, stuns, deaths), the health that pending damage and healing
/// flow into, and the board changes the bosses ask for.
/// </summary>
public class PartyTests
{
    [Fact]
    public void PendingDamageAndHealingFlowIntoHealthAtMaxHealthPerSecondUpToMaxHealth()
    {
        TuningValues health = new TuningValues { MaxHealth = 100f, Health = 100f, PendingDamage = 150f, PendingHealing = 30f };
        health.Update(1f);
        Assert.Equal(30f, health.Health);
        Assert.Equal(50f, health.PendingDamage);
        Assert.Equal(0f, health.PendingHealing);
        health.Update(0.25f);
        Assert.Equal(5f, health.Health);
        health.PendingHealing = 500f;
        health.Update(1f);
        health.Update(1f);
        Assert.Equal(100f, health.Health);
        Assert.Equal(300f, health.PendingHealing);
    }

    [Fact]
    public void ThePartyAttacksHealsTheMostHurtIsStunnedAndDies()
    {
        Assert.True(GameDriver.Run((game, frame) =>
        {
            if (frame == 1)
                game.highScoreManager.playerName = "Tester";
            if (!game.contentLoader.IsLoadComplete || !game.titleMenu.IsOpen)
                return false;
            Encounter party = game.encounter;
            Controller dps = party.DamageDealers[0];
            Player tank = party.Tanks[0];
            SpawnerMinerals healer = party.Healers[0];
            party.Reset();
            game.boss.SelectMonster(0);
            BasicXNAProject.MonsterStats boss = game.boss.GetStats();

            // Nobody hurt: the healer holds its gauge.
            healer.Update(1.1f);
            Assert.Equal(0f, healer.Threat);

            // The gauge fills at MaxGauge a second; an attack every AttackInterval seconds costs AttackCost and adds threat.
            dps.Update(0.5f);
            Assert.Equal(50f, dps.tuning.Gauge);
            Assert.Equal(boss.MaxHealth, boss.mrHealth);
            dps.Update(0.5f);
            Assert.Equal(40f, dps.tuning.Gauge);
            Assert.Equal(boss.MaxHealth - 110f, boss.mrHealth);
            Assert.Equal(110f, dps.Threat);

            // The healer heals the member with the lowest health share.
            dps.tuning.PendingDamage = 50f;
            tank.Stats.PendingDamage = 20f;
            dps.Update(1f);
            tank.Update(1f);
            healer.Update(1.1f);
            Assert.Equal(30f, dps.tuning.PendingHealing);
            Assert.Equal(0f, tank.Stats.PendingHealing);
            Assert.Equal(30f, healer.Threat);

            // A stunned member does nothing for its seconds.
            float health = boss.mrHealth;
            float threat = dps.Threat;
            dps.Stun(1.5f);
            dps.Update(1f);
            dps.Update(1f);
            Assert.Equal(health, boss.mrHealth);
            dps.Update(1f);
            Assert.True(dps.Threat > threat);
            health = boss.mrHealth;
            tank.Stun(1.5f);
            tank.Update(1f);
            tank.Update(1f);
            Assert.Equal(health, boss.mrHealth);

            // Past its health a member dies: no threat, no attacks, no more damage taken.
            tank.TakeDamage(1000f);
            tank.Update(1f);
            tank.Update(1f);
            Assert.False(party.HasLivingTank());
            Assert.Equal(0f, tank.Threat);
            float pending = tank.Stats.PendingDamage;
            tank.TakeDamage(10f);
            Assert.Equal(pending, tank.Stats.PendingDamage);
            dps.tuning.PendingDamage = 1000f;
            dps.Update(2f);
            dps.Update(2f);
            health = boss.mrHealth;
            dps.Update(2f);
            Assert.False(dps.IsAlive);
            Assert.Equal(0f, dps.Threat);
            Assert.Equal(health, boss.mrHealth);

            // The board: a kind cleared to gems unless kept, then that many random tiles of it.
            GameBoard board = game.boardController.GetBoard();
            int Count(Tile.TileType kind) => board.tiles.Cast<Tile>().Count(tile => tile.kind == kind);
            foreach (Tile tile in board.tiles)
                tile.kind = Tile.TileType.Gem;
            game.boardController.ScatterTiles(Tile.TileType.Skull);
            Assert.Equal(1, Count(Tile.TileType.Skull));
            game.boardController.ScatterTiles(Tile.TileType.Skull, true, 3.9f);
            Assert.InRange(Count(Tile.TileType.Skull), 2, 4);
            game.boardController.ScatterTiles(Tile.TileType.HealingPotion, false, 2f);
            game.boardController.ScatterTiles(Tile.TileType.Skull, false, 0f);
            Assert.Equal(0, Count(Tile.TileType.Skull));
            Assert.InRange(Count(Tile.TileType.HealingPotion), 1, 2);
            return true;
        }));
    }
}
