/*
 * Simulates one party member fighting a boss. Each Update advances stun, animation and activity
 * timers, updates Stats, refills a gauge and, when the cooldowns have expired and the gauge covers
 * the cost, damages the boss and raises threat. TakeDamage and Heal add to pending totals in Stats
 * rather than to Health; Update calls Stats.Update and then reads Health to decide death. A
 * positive ActivityTimer speeds attacks, halves incoming damage and draws eight orbiting sprites.
 * Draw picks a frame from the shared motion-frame table by the state that SetState last applied.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

public sealed class Player
{
    GameContext game;
    public TuningValues Stats;
    public float Threat;
    public bool IsAlive;
    float baseX;
    float swayOffset;
    float swayRange;
    bool swayingRight;
    public float HealthRatio;
    public float ActivityTimer;
    float stunTimer;
    float stunDuration;
    float animationTimer;
    float stateLockTimer;
    ContentLoader.MotionState motionState;
    /// <summary>
    /// Seconds that each motion state lasts; Draw splits it into 3 frames of about 0.18 s.
    /// </summary>
    float animationLength = 0.55f;

    public Player(GameContext context)
    {
        game = context;
        Stats = new TuningValues();
        Stats.AttackPower = 5f;
        Stats.AttackInterval = 0.5f;
        Stats.Health = 200f;
        Stats.MaxHealth = 200f;
        Stats.MaxGauge = 100f;
        Stats.ThreatBonus = 85f;
        Stats.Gauge = 0f;
        Stats.Offset = 0f;
        Stats.ThreatMultiplier = 1f;
        Stats.AttackCost = 25f;
        Stats.AttackTimer = 0f;
        // Reset restores full health and clears pending damage, so the values above form the
        // starting state.
        Reset();
    }

    public void Reset()
    {
        Stats.Health = Stats.MaxHealth;
        HealthRatio = Stats.Health / Stats.MaxHealth;
        Stats.PendingDamage = 0f;
        IsAlive = true;
        Threat = 50f;
        baseX = 112f;
        stunTimer = 0f;
        Stats.AttackTimer = 0f;
        Stats.PendingDamage = 0f;
    }

    public void Update(float elapsed)
    {
        // While stunned nothing else advances: no animation, gauge, attacks or sway.
        if (stunTimer > 0f)
        {
            stunTimer -= elapsed;
            return;
        }
        updateAnimation(elapsed);
        ActivityTimer -= elapsed;
        // A dead player keeps animating toward Death but reports zero threat and zero health
        // ratio.
        if (!IsAlive)
        {
            Threat = 0f;
            HealthRatio = 0f;
            return;
        }
        if (elapsed == 0f && stunTimer > 0f)
            Stats.Update(1f / 60f);
        else
            Stats.Update(elapsed);
        // Only health below zero kills; exactly zero still counts as alive.
        if (Stats.Health < 0f)
            IsAlive = false;
        HealthRatio = Stats.Health / Stats.MaxHealth;
        if (Stats.Gauge < Stats.MaxGauge)
        {
            // Refills at MaxGauge per second, capped at the maximum: with 100 max and 1/60 s
            // steps, a gauge of 99 gains 1 rather than 1.67 before the tweener's linear ease.
            float amount = Stats.MaxGauge * elapsed;
            if (amount + Stats.Gauge > Stats.MaxGauge)
                amount = Stats.MaxGauge - Stats.Gauge;
            Stats.Gauge += game.tweener.Ease(amount, Tweener.EasingMode.Linear);
            if (Stats.Gauge > Stats.MaxGauge)
                throw new Exception(StringTable.GetString(409034210));
        }
        // During activity the attack timer drops three times as fast, and the gauge is raised to
        // at least one attack's cost, then grows by 20 per second.
        Stats.AttackTimer -= elapsed;
        if (ActivityTimer > 0f)
        {
            Stats.AttackTimer -= elapsed;
            Stats.AttackTimer -= elapsed;
            if (Stats.Gauge < Stats.AttackCost)
                Stats.Gauge = Stats.AttackCost;
            Stats.Gauge += elapsed * 20f;
            if (Stats.Gauge > Stats.MaxGauge)
                Stats.Gauge = Stats.MaxGauge;
        }
        // With the constructor's values an attack costs 25 gauge and adds 5 * 1 + 85 = 90 threat;
        // the timer is rearmed whether or not an attack happened.
        if (game.attackCooldown <= 0f && Stats.AttackTimer < 0f)
        {
            if (Stats.Gauge >= Stats.AttackCost)
            {
                game.boss.TakeDamage(Stats.AttackPower);
                Stats.AttackTimer = Stats.AttackInterval;
                Stats.Gauge -= Stats.AttackCost;
                Threat += Stats.AttackPower * Stats.ThreatMultiplier;
                Threat += Stats.ThreatBonus;
                SetState(ContentLoader.MotionState.Attack, true);
            }
            Stats.AttackTimer = Stats.AttackInterval;
        }
        // Sway swings back and forth by swayRange/90 per update; after each leftward swing a new
        // range from 5 to 63 is drawn.
        if (swayingRight)
        {
            swayOffset += swayRange / 90f;
            if (swayOffset > swayRange)
                swayingRight = false;
        }
        else
        {
            swayOffset -= swayRange / 90f;
            if (swayOffset <= -swayRange)
            {
                swayRange = game.random.Next(5, 64);
                swayingRight = true;
            }
        }
    }

    public void Draw()
    {
        // Example: with 0.3 s left of 0.55, progress is 0.45 and frame 1.
        float progress = 1f - animationTimer / animationLength;
        int frame = (int)(progress * 3f);
        if (frame >= 3)
            frame = 2;
        if (frame < 0)
            frame = 0;
        int row = (int)ContentLoader.PartyRole.Tank;
        int state = (int)motionState;
        Rectangle dest = new Rectangle((int)(baseX + swayOffset / 8f), 340, 240, 240);
        // Once the boss is dead, a still thumbnail replaces the animation.
        if (game.boss.IsDead())
            game.spriteBatch.Draw(game.contentLoader.PartyMemberThumbnails[(int)ContentLoader.PartyRole.Tank], dest, Color.White);
        else
            game.spriteBatch.Draw(game.contentLoader.PartyMotionFrames[row, state, frame], dest, Color.White);
        if (stunTimer > 0f)
        {
            float stunElapsed = stunDuration - stunTimer;
            // Ticks 0 and 1 play in the first half second, then 2 to 4 repeat; at 1.2 s, 4 becomes
            // 4 % 3 + 2 = 3.
            int tick = (int)(stunElapsed * 4f);
            if (tick > 1)
            {
                tick %= 3;
                tick += 2;
            }
            game.spriteBatch.Draw(game.contentLoader.TickFrames[tick], new Rectangle((int)(baseX + swayOffset), 340, 240, 240), new Color(1f, 1f, 1f, 0.75f));
        }
        if (ActivityTimer > 0f)
        {
            // A fresh 5 seconds starts at alpha 0, reaches 1 at 4 seconds, and below 1 second
            // fades with the timer.
            float alpha = ActivityTimer;
            if (alpha > 1f)
                alpha = 1f;
            if (ActivityTimer > 4f)
                alpha = 1f - (ActivityTimer - 4f);
            Vector2 origin = new Vector2(baseX + swayOffset / 8f, 340f);
            for (int i = 0; i < 8; i++)
            {
                // Each of the 8 sprites is phase-shifted by its index and circles within 64 pixels
                // of a point 75 pixels right of and below the origin, with scale pulsing between 0
                // and 0.5.
                Vector2 offset = new Vector2((float)Math.Sin(ActivityTimer + i), (float)Math.Cos(2.5f * ActivityTimer + i));
                offset *= 64f;
                offset += new Vector2(75f, 75f);
                float scale = (float)Math.Sin(ActivityTimer + i);
                if (scale < 0f)
                    scale = -scale;
                Color color = new Color(1f, 1f, 1f, alpha);
                game.spriteBatch.Draw(game.contentLoader.OrbitSpriteTexture, offset + origin, null, color, 0f, Vector2.Zero, scale * 0.5f, SpriteEffects.None, 0f);
            }
        }
    }

    public void TakeDamage(float amount)
    {
        // The boss-specific scale applies before the alive check and the activity halving.
        if (game.encounter.HasActivity() && game.selectedBoss == 11)
            amount *= game.boss.GetStats().SpecialAbilityTweakScalar;
        if (!IsAlive)
            return;
        if (ActivityTimer > 0f)
            amount /= 2f;
        Stats.PendingDamage += amount;
        if (Stats.Health > 0f)
            SetState(ContentLoader.MotionState.Hit, true);
    }

    public void Heal(float amount)
    {
        Stats.PendingHealing += amount;
    }

    /// <summary>
    /// Clears any negative remainder left by Update's countdown, then adds 5 seconds.
    /// </summary>
    public void AddActivityTime(int amount)
    {
        if (ActivityTimer < 0f)
            ActivityTimer = 0f;
        ActivityTimer += 5f;
    }

    /// <summary>
    /// Replaces any running stun; stunDuration is kept so Draw can time the overlay.
    /// </summary>
    public void Stun(float duration)
    {
        stunDuration = duration;
        stunTimer = duration;
    }

    /// <summary>
    /// An unforced change is ignored while the previous state's lock runs; any applied change
    /// restarts both the animation and the lock.
    /// </summary>
    public void SetState(ContentLoader.MotionState state, bool force)
    {
        if (!force && stateLockTimer > 0f)
            return;
        animationTimer = animationLength;
        motionState = state;
        stateLockTimer = animationLength;
    }

    private void updateAnimation(float elapsed)
    {
        animationTimer -= elapsed;
        stateLockTimer -= elapsed;
        // A finished non-idle state returns a living player to Idle, or switches a dead one to
        // Death once; clearing the lock lets the next unforced state apply at once.
        if (animationTimer < 0f && motionState != ContentLoader.MotionState.Idle)
        {
            if (IsAlive)
                SetState(ContentLoader.MotionState.Idle, false);
            else if (motionState != ContentLoader.MotionState.Death)
                SetState(ContentLoader.MotionState.Death, true);
            stateLockTimer = 0f;
        }
        // Idle restarts each time it runs out, so it loops.
        if (motionState == ContentLoader.MotionState.Idle && animationTimer < 0f && IsAlive)
        {
            SetState(ContentLoader.MotionState.Idle, false);
            stateLockTimer = 0f;
        }
    }
}
