/*
 * Runs one party member on timers: it refills a gauge, and when the attack timer runs out with
 * enough gauge and a party health ratio under 1 it heals through game.encounter, raises Threat and
 * plays the attack motion. Stun pauses Update entirely; after death Update only advances the
 * animation and ActivityTimer. Draw picks one of three frames from the motion timer that SetState
 * and updateAnimation drive.
 */
using Microsoft.Xna.Framework;

/// <summary>
/// The party's healer: every AttackInterval seconds, while someone is hurt and the gauge holds AttackCost,
/// it heals the member with the lowest health share by AttackPower.
/// </summary>
public sealed class SpawnerMinerals
{
    GameContext game;
    public TuningValues Stats;
    public float Threat;
    public bool IsAlive;
    public float HealthRatio;
    public float ActivityTimer;
    float stunTimer;
    float animationTimer;
    ContentLoader.MotionState motionState;
    float animationLength = 0.5f;

    public SpawnerMinerals(GameContext context)
    {
        game = context;
        Stats = new TuningValues();
        Stats.AttackPower = 30f;
        Stats.AttackInterval = 1f;
        Stats.Health = 100f;
        Stats.MaxHealth = 100f;
        Stats.MaxGauge = 100f;
        Stats.ThreatBonus = 0f;
        Stats.Gauge = 0f;
        Stats.Offset = 0f;
        Stats.ThreatMultiplier = 1f;
        Stats.AttackCost = 40f;
        Stats.AttackTimer = Stats.AttackInterval;
        Reset();
    }

    public void Reset()
    {
        Stats.Health = Stats.MaxHealth;
        HealthRatio = Stats.Health / Stats.MaxHealth;
        Stats.PendingDamage = 0f;
        Stats.PendingHealing = 0f;
        IsAlive = true;
        Threat = 0f;
        stunTimer = 0f;
        Stats.AttackTimer = Stats.AttackInterval;
    }

    public void Update(float elapsed)
    {
        // While stunned nothing else runs, not even the animation; Stun(2) at 0.5 s per call skips
        // four calls, since 0 is not above 0.
        if (stunTimer > 0f)
        {
            stunTimer -= elapsed;
            return;
        }
        updateAnimation(elapsed);
        ActivityTimer -= elapsed;
        if (!IsAlive)
        {
            Threat = 0f;
            HealthRatio = 0f;
            return;
        }
        Stats.Update(elapsed);
        if (Stats.Health < 0f)
            IsAlive = false;
        HealthRatio = Stats.Health / Stats.MaxHealth;
        if (Stats.Gauge < Stats.MaxGauge)
        {
            // Refills at MaxGauge per second: a step of about 1.67 at 1/60 s, clipped so the gauge
            // does not pass 100 before the step goes through Ease.
            float amount = Stats.MaxGauge * elapsed;
            if (amount + Stats.Gauge > Stats.MaxGauge)
                amount = Stats.MaxGauge - Stats.Gauge;
            Stats.Gauge += game.tweener.Ease(amount, Tweener.EasingMode.Linear);
        }
        Stats.AttackTimer -= elapsed;
        if (Stats.AttackTimer < 0f)
        {
            if (Stats.Gauge >= Stats.AttackCost && game.encounter.GetLowestHealthRatio() < 1f)
            {
                game.encounter.HealMostHurt(Stats.AttackPower);
                Stats.Gauge -= Stats.AttackCost;
                Threat += Stats.AttackPower * Stats.ThreatMultiplier + Stats.ThreatBonus;
                SetState(ContentLoader.MotionState.Attack);
            }
            // The timer resets whether or not the heal happened, so a skipped heal waits a full
            // AttackInterval; with these stats each heal costs 40 gauge and adds 30 × 1 + 0 = 30
            // Threat.
            Stats.AttackTimer = Stats.AttackInterval;
        }
    }

    public void Draw()
    {
        // Maps the remaining motion time to frames 0 to 2: a fresh 0.5 s timer gives 0, 0.25 s
        // gives 1.5 truncated to 1, and a timer at or below 0 is clamped to 2, so a finished Death
        // motion holds its last frame.
        int frame = (int)((1f - animationTimer / animationLength) * 3f);
        if (frame >= 3)
            frame = 2;
        if (frame < 0)
            frame = 0;
        Rectangle dest = new Rectangle(0, 20, 240, 240);
        game.spriteBatch.Draw(game.contentLoader.PartyMotionFrames[(int)ContentLoader.PartyRole.Healer, (int)motionState, frame], dest, Color.White);
    }

    /// <summary>
    /// Heals: the amount joins the pending healing.
    /// </summary>
    public void Heal(float amount)
    {
        Stats.PendingHealing += amount;
    }

    /// <summary>
    /// Stuns: no update for that many seconds.
    /// </summary>
    public void Stun(float seconds)
    {
        stunTimer = seconds;
    }

    void SetState(ContentLoader.MotionState state)
    {
        animationTimer = animationLength;
        motionState = state;
    }

    void updateAnimation(float elapsed)
    {
        animationTimer -= elapsed;
        if (animationTimer < 0f)
        {
            // Alive motions loop back to Idle; Death is set only once, so it is never restarted.
            if (IsAlive)
                SetState(ContentLoader.MotionState.Idle);
            else if (motionState != ContentLoader.MotionState.Death)
                SetState(ContentLoader.MotionState.Death);
        }
    }
}
