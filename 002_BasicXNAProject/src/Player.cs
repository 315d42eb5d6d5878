using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

public sealed class Player
{
    GameContext game;
    public TuningValues Stats;
    public float Score;
    public bool IsAlive;
    float baseX;
    float swayOffset;
    float swayRange;
    bool swayingRight;
    public float HealthRatio;
    public float OrbitTimer;
    float flashTimer;
    float flashDuration;
    float animationTimer;
    float stateLockTimer;
    ContentLoader.MotionState motionState;
    float animationLength = 0.55f;

    public Player(GameContext context)
    {
        game = context;
        Stats = new TuningValues();
        Stats.JumpForce = 5f;
        Stats.Damping = 0.5f;
        Stats.InitialScale = 200f;
        Stats.Capacity = 200f;
        Stats.Reserve = 100f;
        Stats.Bias = 85f;
        Stats.MinLimit = 0f;
        Stats.Offset = 0f;
        Stats.Multiplier = 1f;
        Stats.Lifetime = 25f;
        Stats.DefaultDamping = 0f;
        Reset();
    }

    public void Reset()
    {
        Stats.InitialScale = Stats.Capacity;
        HealthRatio = Stats.InitialScale / Stats.Capacity;
        Stats.Cache = 0f;
        IsAlive = true;
        Score = 50f;
        baseX = 112f;
        flashTimer = 0f;
        Stats.DefaultDamping = 0f;
        Stats.Cache = 0f;
    }

    public void Update(float elapsed)
    {
        if (flashTimer > 0f)
        {
            flashTimer -= elapsed;
            return;
        }
        updateAnimation(elapsed);
        OrbitTimer -= elapsed;
        if (!IsAlive)
        {
            Score = 0f;
            HealthRatio = 0f;
            return;
        }
        float gained = 0f;
        if (elapsed == 0f && flashTimer > 0f)
            Stats.Update(1f / 60f);
        else
            Stats.Update(elapsed);
        if (Stats.InitialScale < 0f)
            IsAlive = false;
        HealthRatio = Stats.InitialScale / Stats.Capacity;
        if (Stats.MinLimit < Stats.Reserve)
        {
            float amount = Stats.Reserve * elapsed;
            if (amount + Stats.MinLimit > Stats.Reserve)
                amount = Stats.Reserve - Stats.MinLimit;
            gained = game.fz.ajk(amount, p.EasingMode.Linear);
            Stats.MinLimit += gained;
            if (Stats.MinLimit > Stats.Reserve)
                throw new Exception(StringTable.GetString(409034210));
        }
        Stats.DefaultDamping -= elapsed;
        if (OrbitTimer > 0f)
        {
            Stats.DefaultDamping -= elapsed;
            Stats.DefaultDamping -= elapsed;
            if (Stats.MinLimit < Stats.Lifetime)
                Stats.MinLimit = Stats.Lifetime;
            Stats.MinLimit += elapsed * 20f;
            if (Stats.MinLimit > Stats.Reserve)
                Stats.MinLimit = Stats.Reserve;
        }
        if (game.attackCooldown <= 0f && Stats.DefaultDamping < 0f)
        {
            if (Stats.MinLimit >= Stats.Lifetime)
            {
                game.ga.TakeDamage(Stats.JumpForce);
                Stats.DefaultDamping = Stats.Damping;
                Stats.MinLimit -= Stats.Lifetime;
                Score += Stats.JumpForce * Stats.Multiplier;
                Score += Stats.Bias;
                SetState(ContentLoader.MotionState.Attack, true);
            }
            Stats.DefaultDamping = Stats.Damping;
        }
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
                swayRange = game.fu.Next(5, 64);
                swayingRight = true;
            }
        }
    }

    public void Draw()
    {
        float progress = 1f - animationTimer / animationLength;
        int frame = (int)(progress * 3f);
        if (frame >= 3)
            frame = 2;
        if (frame < 0)
            frame = 0;
        int row = 2;
        int state = (int)motionState;
        Rectangle dest = new Rectangle((int)(baseX + swayOffset / 8f), 340, 240, 240);
        if (game.ga.IsDead())
            game.el.Draw(game.em.PartyMemberThumbnails[2], dest, Color.White);
        else
            game.el.Draw(game.em.BossAttackFrames[row, state, frame], dest, Color.White);
        if (flashTimer > 0f)
        {
            float flashElapsed = flashDuration - flashTimer;
            int tick = (int)(flashElapsed * 4f);
            if (tick > 1)
            {
                tick %= 3;
                tick += 2;
            }
            game.el.Draw(game.em.TickFrames[tick], new Rectangle((int)(baseX + swayOffset), 340, 240, 240), new Color(1f, 1f, 1f, 0.75f));
        }
        if (OrbitTimer > 0f)
        {
            float alpha = OrbitTimer;
            if (alpha > 1f)
                alpha = 1f;
            if (OrbitTimer > 4f)
                alpha = 1f - (OrbitTimer - 4f);
            Vector2 origin = new Vector2(baseX + swayOffset / 8f, 340f);
            for (int i = 0; i < 8; i++)
            {
                Vector2 offset = new Vector2((float)Math.Sin(OrbitTimer + i), (float)Math.Cos(2.5f * OrbitTimer + i));
                offset *= 64f;
                offset += new Vector2(75f, 75f);
                float scale = (float)Math.Sin(OrbitTimer + i);
                if (scale < 0f)
                    scale = -scale;
                Color color = new Color(1f, 1f, 1f, alpha);
                game.el.Draw(game.em.ScrollbarTexture, offset + origin, null, color, 0f, Vector2.Zero, scale * 0.5f, SpriteEffects.None, 0f);
            }
        }
    }

    public void ChargeSpecial(float amount)
    {
        if (game.gb.HasActivity() && game.gg == 11)
            amount *= game.ga.GetStats().SpecialAbilityTweakScalar;
        if (!IsAlive)
            return;
        if (OrbitTimer > 0f)
            amount /= 2f;
        Stats.Cache += amount;
        if (Stats.InitialScale > 0f)
            SetState(ContentLoader.MotionState.Hit, true);
    }

    public void AddGauge(float amount)
    {
        Stats.Snapshot += amount;
    }

    public void Hit(int amount)
    {
        if (OrbitTimer < 0f)
            OrbitTimer = 0f;
        OrbitTimer += 5f;
    }

    public void StartFlash(float duration)
    {
        flashDuration = duration;
        flashTimer = duration;
    }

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
        if (animationTimer < 0f && motionState != ContentLoader.MotionState.Idle)
        {
            if (IsAlive)
                SetState(ContentLoader.MotionState.Idle, false);
            else if (motionState != ContentLoader.MotionState.Death)
                SetState(ContentLoader.MotionState.Death, true);
            stateLockTimer = 0f;
        }
        if (motionState == ContentLoader.MotionState.Idle && animationTimer < 0f && IsAlive)
        {
            SetState(ContentLoader.MotionState.Idle, false);
            stateLockTimer = 0f;
        }
    }
}
