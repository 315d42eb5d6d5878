using System.Linq;
using Xunit;

/// <summary>
/// The party's rules (gauge, attacks, heals, stuns, deaths), the health that pending damage and healing
/// flow into, and the board changes the bosses ask for.
/// </summary>
public class PartyTests
{
    [Fact]
    public void PendingDamageAndHealingFlowIntoHealthAtCapacityPerSecondUpToCapacity()
    {
        TuningValues health = new TuningValues { Capacity = 100f, InitialScale = 100f, Cache = 150f, Snapshot = 30f };
        health.Update(1f);
        Assert.Equal(30f, health.InitialScale);
        Assert.Equal(50f, health.Cache);
        Assert.Equal(0f, health.Snapshot);
        health.Update(0.25f);
        Assert.Equal(5f, health.InitialScale);
        health.Snapshot = 500f;
        health.Update(1f);
        health.Update(1f);
        Assert.Equal(100f, health.InitialScale);
        Assert.Equal(300f, health.Snapshot);
    }

    [Fact]
    public void ThePartyAttacksHealsTheMostHurtIsStunnedAndDies()
    {
        Assert.True(GameDriver.Run((game, frame) =>
        {
            if (frame == 1)
                game.es.playerName = "Tester";
            if (!game.em.IsLoadComplete || !game.titleMenu.IsOpen)
                return false;
            Encounter party = game.gb;
            Controller dps = party.Walkers[0];
            Player tank = party.Jumpers[0];
            SpawnerMinerals healer = party.Riders[0];
            party.Reset();
            game.ga.SelectMonster(0);
            BasicXNAProject.MonsterStats boss = game.ga.GetStats();

            // Nobody hurt: the healer holds its gauge.
            healer.Update(1.1f);
            Assert.Equal(0f, healer.distance);

            // The gauge fills at Reserve a second; an attack every Damping seconds costs Lifetime and adds threat.
            dps.Update(0.5f);
            Assert.Equal(50f, dps.tuning.MinLimit);
            Assert.Equal(boss.MaxHealth, boss.mrHealth);
            dps.Update(0.5f);
            Assert.Equal(40f, dps.tuning.MinLimit);
            Assert.Equal(boss.MaxHealth - 110f, boss.mrHealth);
            Assert.Equal(110f, dps.speed);

            // The healer heals the member with the lowest health share.
            dps.tuning.Cache = 50f;
            tank.Stats.Cache = 20f;
            dps.Update(1f);
            tank.Update(1f);
            healer.Update(1.1f);
            Assert.Equal(30f, dps.tuning.Snapshot);
            Assert.Equal(0f, tank.Stats.Snapshot);
            Assert.Equal(30f, healer.distance);

            // A stunned member does nothing for its seconds.
            float health = boss.mrHealth;
            float threat = dps.speed;
            dps.dt(1.5f);
            dps.Update(1f);
            dps.Update(1f);
            Assert.Equal(health, boss.mrHealth);
            dps.Update(1f);
            Assert.True(dps.speed > threat);
            health = boss.mrHealth;
            tank.StartFlash(1.5f);
            tank.Update(1f);
            tank.Update(1f);
            Assert.Equal(health, boss.mrHealth);

            // Past its health a member dies: no threat, no attacks, no more damage taken.
            tank.ChargeSpecial(1000f);
            tank.Update(1f);
            tank.Update(1f);
            Assert.False(party.HasActiveJumper());
            Assert.Equal(0f, tank.Score);
            float pending = tank.Stats.Cache;
            tank.ChargeSpecial(10f);
            Assert.Equal(pending, tank.Stats.Cache);
            dps.tuning.Cache = 1000f;
            dps.Update(2f);
            dps.Update(2f);
            health = boss.mrHealth;
            dps.Update(2f);
            Assert.False(dps.isActive);
            Assert.Equal(0f, dps.speed);
            Assert.Equal(health, boss.mrHealth);

            // The board: a kind cleared to gems unless kept, then that many random tiles of it.
            GameBoard board = game.fy.nx();
            int Count(Tile.TileType kind) => board.tiles.Cast<Tile>().Count(tile => tile.kind == kind);
            foreach (Tile tile in board.tiles)
                tile.kind = Tile.TileType.Gem;
            game.fy.nx(Tile.TileType.Skull);
            Assert.Equal(1, Count(Tile.TileType.Skull));
            game.fy.nx(Tile.TileType.Skull, true, 3.9f);
            Assert.InRange(Count(Tile.TileType.Skull), 2, 4);
            game.fy.nx(Tile.TileType.HealingPotion, false, 2f);
            game.fy.nx(Tile.TileType.Skull, false, 0f);
            Assert.Equal(0, Count(Tile.TileType.Skull));
            Assert.InRange(Count(Tile.TileType.HealingPotion), 1, 2);
            return true;
        }));
    }
}
