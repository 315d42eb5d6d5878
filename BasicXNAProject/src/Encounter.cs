/*
 * Runs one party fight. It keeps three role lists: damage dealers as Controller, healers as
 * SpawnerMinerals and tanks as Player, and the constructor seeds each with one member. The lists
 * are updated, drawn and reset together. Update also counts down to the next title card and picks
 * the card from the boss's smoothed tank share and the party's health. The health queries scan all
 * three lists for the lowest living health ratio. Each threat query picks the top member of a
 * single list. KeyPressedEventArgs carries one pressed key for an event.
 */
using System.Collections.Generic;
using System.Linq;

public sealed class Encounter
{
    /// <summary>
    /// Update and Draw read Tanks[0] directly, so the tank list must keep at least one member; the
    /// constructor adds one.
    /// </summary>
    public List<Controller> DamageDealers;
    public List<SpawnerMinerals> Healers;
    public List<Player> Tanks;

    private GameContext context;

    private int tickCount;
    /// <summary>
    /// Seconds until the next title-card check. It starts at 0, so the first non-zero Update
    /// already takes it below zero and runs the check.
    /// </summary>
    public float Countdown;

    public Encounter(GameContext context)
    {
        this.context = context;
        DamageDealers = new List<Controller>();
        DamageDealers.Add(new Controller(this.context));
        Tanks = new List<Player>();
        Tanks.Add(new Player(this.context));
        Healers = new List<SpawnerMinerals>();
        Healers.Add(new SpawnerMinerals(this.context));
    }

    public void Update(float elapsed)
    {
        // A zero step leaves every member, the tick count and the countdown untouched.
        if (elapsed == 0f) return;

        tickCount++;
        Countdown -= elapsed;
        for (var i = 0; i < DamageDealers.Count(); i++) DamageDealers[i].Update(elapsed);
        for (var i = 0; i < Healers.Count(); i++) Healers[i].Update(elapsed);
        for (var i = 0; i < Tanks.Count(); i++) Tanks[i].Update(elapsed);
        // The branches are tried in order. Only the first match shows a card and restarts the
        // countdown at 10. If none matches, Countdown stays negative and the check repeats on
        // every later update.
        if (Countdown < 0f)
        {
            if (context.boss.smoothedTankShare < 0.5f)
            {
                // The card is centred horizontally with integer division and moves 128 px down
                // from y 36. For example, a 400-px-wide card on the 1280-px screen goes from (440,
                // 36) to (440, 164). The countdown is restarted even when the texture is not
                // loaded.
                if (context.contentLoader.TitleCardTexture != null)
                    context.texturedParticles.Spawn(new Microsoft.Xna.Framework.Vector2(context.screenWidth / 2 - context.contentLoader.TitleCardTexture.Width/2, 36f),
                        new Microsoft.Xna.Framework.Vector2(context.screenWidth / 2 - context.contentLoader.TitleCardTexture.Width/2, 36f) + new
                            Microsoft.Xna.Framework.Vector2(0, 128), 1f, Microsoft.Xna.Framework.Vector4.One,
                        context.contentLoader.TitleCardTexture);
                Countdown = 10;
            }
            else if (Tanks[0].HealthRatio < 0.2f)
            {
                if (context.contentLoader.TitleCardAltTexture != null)
                    context.texturedParticles.Spawn(new Microsoft.Xna.Framework.Vector2(context.screenWidth / 2 - context.contentLoader.TitleCardAltTexture.Width/2, 36f),
                        new Microsoft.Xna.Framework.Vector2(context.screenWidth / 2 - context.contentLoader.TitleCardAltTexture.Width/2, 36f) + new
                            Microsoft.Xna.Framework.Vector2(0, 128), 1f, Microsoft.Xna.Framework.Vector4.One,
                        context.contentLoader.TitleCardAltTexture);
                Countdown = 10;
            }
            else if (context.encounter.GetLowestHealthRatio() == 1f)
            {
                if (context.contentLoader.TitleCardBackTexture != null)
                    context.texturedParticles.Spawn(new Microsoft.Xna.Framework.Vector2(context.screenWidth / 2 - context.contentLoader.TitleCardBackTexture.Width/2, 36f),
                        new Microsoft.Xna.Framework.Vector2(context.screenWidth / 2 - context.contentLoader.TitleCardBackTexture.Width/2, 36f) + new
                            Microsoft.Xna.Framework.Vector2(0, 128), 1f, Microsoft.Xna.Framework.Vector4.One,
                        context.contentLoader.TitleCardBackTexture);
                Countdown = 10;
            }
        }
    }

    public void Draw()
    {
        for (var i = 0; i < Healers.Count(); i++) Healers[i].Draw();
        for (var i = 0; i < DamageDealers.Count(); i++) DamageDealers[i].Draw();
        for (var i = 0; i < Tanks.Count(); i++) Tanks[i].Draw();
        // Only the last set of values takes effect. The first tank's bar starts at (139, 581) and
        // is 32 px tall, and each later tank shifts 32 px right.
        Microsoft.Xna.Framework.Rectangle bar;
        bar = default(Microsoft.Xna.Framework.Rectangle);
        bar.X = 100;
        bar.Y = 600;
        bar.Width = 30;
        bar.Height = 128;
        var spacing = 32;
        bar.X = 139;
        bar.Y = 581;
        bar.Height = 32;
        bar.Width = 170;
        for (var i = 0; i < Tanks.Count(); i++)
        {
            if (Tanks[i].HealthRatio < 0.35f) context.ShowHint(GameContext.GameEvent.TankStruggling);
            // The width scales the 170-px full bar by health; for example, a ratio of 0.5 draws 85
            // px.
            bar.Width = (int) (170*Tanks[i].HealthRatio);
            context.spriteBatch.Draw(context.contentLoader.BarTexture, bar, Microsoft.Xna.Framework.Color.Green);
            bar.X = bar.X + spacing;
        }

        // Outlines only the first tank's filled bar, using the same position and size as the
        // loop's first bar.
        context.HighlightBar(Tanks[0].HealthRatio, 32, 139, 170, 581, Microsoft.Xna.Framework.Color.YellowGreen);
    }

    public void Reset()
    {
        for (var i = 0; i < DamageDealers.Count(); i++) DamageDealers[i].Reset();
        for (var i = 0; i < Healers.Count(); i++) Healers[i].Reset();
        for (var i = 0; i < Tanks.Count(); i++) Tanks[i].Reset();
    }

    /// <summary>
    /// Dead members are skipped, and the strict comparisons make ties keep the member found first.
    /// The result never exceeds 1.
    /// </summary>
    public float GetLowestHealthRatio()
    {
        var best = 1f;
        Controller damageDealer = null;
        SpawnerMinerals healer = null;
        Player tank = null;
        for (var i = 0; i < DamageDealers.Count(); i++)
            if (DamageDealers[i].IsAlive && DamageDealers[i].HealthRatio < best)
            {
                damageDealer = DamageDealers[i];
                best = damageDealer.HealthRatio;
                healer = null;
                tank = null;
            }

        for (var i = 0; i < Healers.Count(); i++)
            if (Healers[i].IsAlive && Healers[i].HealthRatio < best)
            {
                healer = Healers[i];
                best = healer.HealthRatio;
                damageDealer = null;
                tank = null;
            }

        for (var i = 0; i < Tanks.Count(); i++)
            if (Tanks[i].IsAlive && Tanks[i].HealthRatio < best)
            {
                tank = Tanks[i];
                best = tank.HealthRatio;
                healer = null;
                damageDealer = null;
            }

        return best;
    }

    /// <summary>
    /// Uses the same search as GetLowestHealthRatio. Each new pick clears the other two references,
    /// so at most one is set and only that member is healed. Returns false and heals nobody when no
    /// living member is below full health.
    /// </summary>
    public bool HealMostHurt(float amount)
    {
        var best = 1f;
        Controller damageDealer = null;
        SpawnerMinerals healer = null;
        Player tank = null;
        for (var i = 0; i < DamageDealers.Count(); i++)
            if (DamageDealers[i].IsAlive && DamageDealers[i].HealthRatio < best)
            {
                damageDealer = DamageDealers[i];
                best = damageDealer.HealthRatio;
                healer = null;
                tank = null;
            }

        for (var i = 0; i < Healers.Count(); i++)
            if (Healers[i].IsAlive && Healers[i].HealthRatio < best)
            {
                healer = Healers[i];
                best = healer.HealthRatio;
                damageDealer = null;
                tank = null;
            }

        for (var i = 0; i < Tanks.Count(); i++)
            if (Tanks[i].IsAlive && Tanks[i].HealthRatio < best)
            {
                tank = Tanks[i];
                best = tank.HealthRatio;
                healer = null;
                damageDealer = null;
            }

        if (damageDealer != null)
        {
            damageDealer.Heal(amount);
            return true;
        }

        if (healer != null)
        {
            healer.Heal(amount);
            return true;
        }

        if (tank != null)
        {
            tank.Heal(amount);
            return true;
        }

        return false;
    }

    public Controller GetTopThreatDamageDealer()
    {
        // Starting at -1 with a strict comparison, the first member with the highest threat wins.
        // An empty list, or one whose threats are all -1 or less, throws.
        var topThreat = -1f;
        Controller top = null;
        for (var i = 0; i < DamageDealers.Count(); i++)
            if (DamageDealers[i].Threat > topThreat)
            {
                top = DamageDealers[i];
                topThreat = top.Threat;
            }

        if (top == null) throw new System.Exception("No ghost spawners");
        return top;
    }

    public SpawnerMinerals GetTopThreatHealer()
    {
        var topThreat = -1f;
        SpawnerMinerals top = null;
        for (var i = 0; i < Healers.Count(); i++)
            if (Healers[i].Threat > topThreat)
            {
                top = Healers[i];
                topThreat = top.Threat;
            }

        if (top == null) throw new System.Exception("No mining spawners");
        return top;
    }

    public bool HasLivingTank()
    {
        for (var i = 0; i < Tanks.Count(); i++)
            if (Tanks[i].IsAlive)
                return true;

        return false;
    }

    public Player GetTopThreatTank()
    {
        var topThreat = -1f;
        Player top = null;
        for (var i = 0; i < Tanks.Count(); i++)
            if (Tanks[i].Threat > topThreat)
            {
                top = Tanks[i];
                topThreat = top.Threat;
            }

        if (top == null) throw new System.Exception("No egg spawners");
        return top;
    }

    /// <summary>
    /// Returns true as soon as any member of any list has a positive ActivityTimer.
    /// </summary>
    public bool HasActivity()
    {
        for (var i = 0; i < DamageDealers.Count(); i++)
            if (DamageDealers[i].ActivityTimer > 0f)
                return true;

        for (var i = 0; i < Healers.Count(); i++)
            if (Healers[i].ActivityTimer > 0f)
                return true;

        for (var i = 0; i < Tanks.Count(); i++)
            if (Tanks[i].ActivityTimer > 0f)
                return true;

        return false;
    }
}

/// <summary>
/// Holds one key, which GetKey reads back.
/// </summary>
public sealed class KeyPressedEventArgs : System.EventArgs
{
    private Microsoft.Xna.Framework.Input.Keys KeyVal;

    public KeyPressedEventArgs(Microsoft.Xna.Framework.Input.Keys value)
    {
        KeyVal = value;
    }

    public Microsoft.Xna.Framework.Input.Keys GetKey()
    {
        return KeyVal;
    }
}
