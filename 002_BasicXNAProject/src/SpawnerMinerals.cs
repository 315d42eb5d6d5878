using Microsoft.Xna.Framework;

/// <summary>
/// The party's healer: every Damping seconds, while someone is hurt and the gauge holds Lifetime,
/// it heals the member with the lowest health share by JumpForce.
/// </summary>
public sealed class SpawnerMinerals
{
    GameContext game;
    public TuningValues Stats;
    public float distance;
    public bool Ability;
    public float length;
    public float activity;
    float stunTimer;
    float animationTimer;
    ContentLoader.MotionState motionState;
    float animationLength = 0.5f;

    public SpawnerMinerals(GameContext context)
    {
        game = context;
        Stats = new TuningValues();
        Stats.JumpForce = 30f;
        Stats.Damping = 1f;
        Stats.InitialScale = 100f;
        Stats.Capacity = 100f;
        Stats.Reserve = 100f;
        Stats.Bias = 0f;
        Stats.MinLimit = 0f;
        Stats.Offset = 0f;
        Stats.Multiplier = 1f;
        Stats.Lifetime = 40f;
        Stats.DefaultDamping = Stats.Damping;
        Reset();
    }

    public void Reset()
    {
        Stats.InitialScale = Stats.Capacity;
        length = Stats.InitialScale / Stats.Capacity;
        Stats.Cache = 0f;
        Stats.Snapshot = 0f;
        Ability = true;
        distance = 0f;
        stunTimer = 0f;
        Stats.DefaultDamping = Stats.Damping;
    }

    public void Update(float elapsed)
    {
        if (stunTimer > 0f)
        {
            stunTimer -= elapsed;
            return;
        }
        updateAnimation(elapsed);
        activity -= elapsed;
        if (!Ability)
        {
            distance = 0f;
            length = 0f;
            return;
        }
        Stats.Update(elapsed);
        if (Stats.InitialScale < 0f)
            Ability = false;
        length = Stats.InitialScale / Stats.Capacity;
        if (Stats.MinLimit < Stats.Reserve)
        {
            float amount = Stats.Reserve * elapsed;
            if (amount + Stats.MinLimit > Stats.Reserve)
                amount = Stats.Reserve - Stats.MinLimit;
            Stats.MinLimit += game.fz.ajk(amount, p.EasingMode.Linear);
        }
        Stats.DefaultDamping -= elapsed;
        if (Stats.DefaultDamping < 0f)
        {
            if (Stats.MinLimit >= Stats.Lifetime && game.gb.GetNearestDistance() < 1f)
            {
                game.gb.ApplyToNearest(Stats.JumpForce);
                Stats.MinLimit -= Stats.Lifetime;
                distance += Stats.JumpForce * Stats.Multiplier + Stats.Bias;
                SetState(ContentLoader.MotionState.Attack);
            }
            Stats.DefaultDamping = Stats.Damping;
        }
    }

    public void Draw()
    {
        int frame = (int)((1f - animationTimer / animationLength) * 3f);
        if (frame >= 3)
            frame = 2;
        if (frame < 0)
            frame = 0;
        Rectangle dest = new Rectangle(0, 20, 240, 240);
        game.el.Draw(game.em.BossAttackFrames[(int)ContentLoader.PartyRole.Healer, (int)motionState, frame], dest, Color.White);
    }

    /// <summary>
    /// Heals: the amount joins the pending healing.
    /// </summary>
    public void Spawn(float amount)
    {
        Stats.Snapshot += amount;
    }

    /// <summary>
    /// Stuns: no update for that many seconds.
    /// </summary>
    public void lf(float seconds)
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
            if (Ability)
                SetState(ContentLoader.MotionState.Idle);
            else if (motionState != ContentLoader.MotionState.Death)
                SetState(ContentLoader.MotionState.Death);
        }
    }
}
