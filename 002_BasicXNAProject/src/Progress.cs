using System.Collections.Generic;
using System.Linq;

public sealed class Encounter
{
    public List<Controller> Walkers;
    public List<SpawnerMinerals> Riders;
    public List<Player> Jumpers;

    private GameContext context;

    private int tickCount;
    public float Countdown;

    public Encounter(GameContext context)
    {
        this.context = context;
        Walkers = new List<Controller>();
        Walkers.Add(new Controller(this.context));
        Jumpers = new List<Player>();
        Jumpers.Add(new Player(this.context));
        Riders = new List<SpawnerMinerals>();
        Riders.Add(new SpawnerMinerals(this.context));
    }

    public void Update(float elapsed)
    {
        if (elapsed == 0f) return;

        tickCount++;
        Countdown -= elapsed;
        for (var i = 0; i < Walkers.Count(); i++) Walkers[i].Update(elapsed);
        for (var i = 0; i < Riders.Count(); i++) Riders[i].Update(elapsed);
        for (var i = 0; i < Jumpers.Count(); i++) Jumpers[i].Update(elapsed);
        if (Countdown < 0f)
        {
            if (context.ga.smoothedTankHealth < 0.5f)
            {
                if (context.em.TitleCardTexture != null)
                    context.sound.Spawn(new Microsoft.Xna.Framework.Vector2(640 - context.em.TitleCardTexture.Width/2, 36f),
                        new Microsoft.Xna.Framework.Vector2(640 - context.em.TitleCardTexture.Width/2, 36f) + new
                            Microsoft.Xna.Framework.Vector2(0, 128), 1f, Microsoft.Xna.Framework.Vector4.One,
                        context.em.TitleCardTexture);
                Countdown = 10;
            }
            else if (Jumpers[0].HealthRatio < 0.2f)
            {
                if (context.em.TitleCardAltTexture != null)
                    context.sound.Spawn(new Microsoft.Xna.Framework.Vector2(640 - context.em.TitleCardAltTexture.Width/2, 36f),
                        new Microsoft.Xna.Framework.Vector2(640 - context.em.TitleCardAltTexture.Width/2, 36f) + new
                            Microsoft.Xna.Framework.Vector2(0, 128), 1f, Microsoft.Xna.Framework.Vector4.One,
                        context.em.TitleCardAltTexture);
                Countdown = 10;
            }
            else if (context.gb.GetNearestDistance() == 1f)
            {
                if (context.em.TitleCardBackTexture != null)
                    context.sound.Spawn(new Microsoft.Xna.Framework.Vector2(640 - context.em.TitleCardBackTexture.Width/2, 36f),
                        new Microsoft.Xna.Framework.Vector2(640 - context.em.TitleCardBackTexture.Width/2, 36f) + new
                            Microsoft.Xna.Framework.Vector2(0, 128), 1f, Microsoft.Xna.Framework.Vector4.One,
                        context.em.TitleCardBackTexture);
                Countdown = 10;
            }
        }
    }

    public void Draw()
    {
        for (var i = 0; i < Riders.Count(); i++) Riders[i].Draw();
        for (var i = 0; i < Walkers.Count(); i++) Walkers[i].Draw();
        for (var i = 0; i < Jumpers.Count(); i++) Jumpers[i].Draw();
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
        for (var i = 0; i < Jumpers.Count(); i++)
        {
            if (Jumpers[i].HealthRatio < 0.35f) context.jd(GameContext.GameEvent.TankStruggling);
            bar.Width = (int) (170*Jumpers[i].HealthRatio);
            context.el.Draw(context.em.BarTexture, bar, Microsoft.Xna.Framework.Color.Green);
            bar.X = bar.X + spacing;
        }

        context.jd(Jumpers[0].HealthRatio, 32, 139, 170, 581, Microsoft.Xna.Framework.Color.YellowGreen);
    }

    public void Reset()
    {
        for (var i = 0; i < Walkers.Count(); i++) Walkers[i].Reset();
        for (var i = 0; i < Riders.Count(); i++) Riders[i].Reset();
        for (var i = 0; i < Jumpers.Count(); i++) Jumpers[i].Reset();
    }

    public float GetNearestDistance()
    {
        var best = 1f;
        Controller gSpawn = null;
        SpawnerMinerals mSpawn = null;
        Player pSpawn = null;
        for (var i = 0; i < Walkers.Count(); i++)
            if (Walkers[i].isActive && Walkers[i].gravityScale < best)
            {
                gSpawn = Walkers[i];
                best = gSpawn.gravityScale;
                mSpawn = null;
                pSpawn = null;
            }

        for (var i = 0; i < Riders.Count(); i++)
            if (Riders[i].Ability && Riders[i].length < best)
            {
                mSpawn = Riders[i];
                best = mSpawn.length;
                gSpawn = null;
                pSpawn = null;
            }

        for (var i = 0; i < Jumpers.Count(); i++)
            if (Jumpers[i].IsAlive && Jumpers[i].HealthRatio < best)
            {
                pSpawn = Jumpers[i];
                best = pSpawn.HealthRatio;
                mSpawn = null;
                gSpawn = null;
            }

        return best;
    }

    public bool ApplyToNearest(float amount)
    {
        var best = 1f;
        Controller gSpawn = null;
        SpawnerMinerals mSpawn = null;
        Player pSpawn = null;
        for (var i = 0; i < Walkers.Count(); i++)
            if (Walkers[i].isActive && Walkers[i].gravityScale < best)
            {
                gSpawn = Walkers[i];
                best = gSpawn.gravityScale;
                mSpawn = null;
                pSpawn = null;
            }

        for (var i = 0; i < Riders.Count(); i++)
            if (Riders[i].Ability && Riders[i].length < best)
            {
                mSpawn = Riders[i];
                best = mSpawn.length;
                gSpawn = null;
                pSpawn = null;
            }

        for (var i = 0; i < Jumpers.Count(); i++)
            if (Jumpers[i].IsAlive && Jumpers[i].HealthRatio < best)
            {
                pSpawn = Jumpers[i];
                best = pSpawn.HealthRatio;
                mSpawn = null;
                gSpawn = null;
            }

        if (gSpawn != null)
        {
            gSpawn.Spawn(amount);
            return true;
        }

        if (mSpawn != null)
        {
            mSpawn.Spawn(amount);
            return true;
        }

        if (pSpawn != null)
        {
            pSpawn.AddGauge(amount);
            return true;
        }

        return false;
    }

    public Controller GetFurthestWalker()
    {
        var res = -1f;
        Controller pc = null;
        for (var i = 0; i < Walkers.Count(); i++)
            if (Walkers[i].speed > res)
            {
                pc = Walkers[i];
                res = pc.speed;
            }

        if (pc == null) throw new System.Exception("No ghost spawners");
        return pc;
    }

    public SpawnerMinerals GetFurthestRider()
    {
        var res = -1f;
        SpawnerMinerals s = null;
        for (var i = 0; i < Riders.Count(); i++)
            if (Riders[i].distance > res)
            {
                s = Riders[i];
                res = s.distance;
            }

        if (s == null) throw new System.Exception("No mining spawners");
        return s;
    }

    public bool HasActiveJumper()
    {
        for (var i = 0; i < Jumpers.Count(); i++)
            if (Jumpers[i].IsAlive)
                return true;

        return false;
    }

    public Player GetFurthestJumper()
    {
        var res = -1f;
        Player s = null;
        for (var i = 0; i < Jumpers.Count(); i++)
            if (Jumpers[i].Score > res)
            {
                s = Jumpers[i];
                res = s.Score;
            }

        if (s == null) throw new System.Exception("No egg spawners");
        return s;
    }

    public bool HasActivity()
    {
        for (var i = 0; i < Walkers.Count(); i++)
            if (Walkers[i].jumpHeight > 0f)
                return true;

        for (var i = 0; i < Riders.Count(); i++)
            if (Riders[i].activity > 0f)
                return true;

        for (var i = 0; i < Jumpers.Count(); i++)
            if (Jumpers[i].OrbitTimer > 0f)
                return true;

        return false;
    }
}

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
