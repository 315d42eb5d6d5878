/*
 * Simulates one damage-dealing party member. Each frame it settles queued damage and healing into
 * health, refills an attack gauge and, on a fixed interval, spends gauge to hit the boss and gain
 * threat. Update drives everything: a stun freezes it completely, death zeroes the public threat
 * and health ratio, and otherwise TuningValues.Update settles health before the gauge and attack
 * timer advance. Draw picks one of three frames of the current motion using the animation timer
 * that SetState restarts and updateAnimation counts down.
 */
using System;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
public sealed class Controller
{
	/// <summary>
	/// Supplies the tweener, boss, sprite batch and content loader that this class calls into.
	/// </summary>
	private GameContext gameEngine;
	public TuningValues tuning;
	public float Threat;
	public bool IsAlive;
	private int counter;
	private float stunTimer;
	private float elapsed;
	private float animationTimer;
	private bool grounded;
	public float HealthRatio;
	private float velocity;
	public string label;
	public float ActivityTimer;
	private float positionX;
	private float positionY;
	private ContentLoader.MotionState motionState;
	private float targetX;
	private float targetY;
	/// <summary>
	/// Seconds one motion state lasts before updateAnimation switches state; Draw splits this span
	/// into three frames.
	/// </summary>
	private float animationLength = 0.5f;
	public Controller(GameContext par_gameEngine)
	{
		this.gameEngine = par_gameEngine;
		this.tuning = new TuningValues();
		this.tuning.AttackPower = 110f;
		this.tuning.AttackInterval = 0.95f;
		this.tuning.Health = 100f;
		this.tuning.MaxHealth = 100f;
		this.tuning.MaxGauge = 100f;
		this.tuning.ThreatBonus = 0f;
		this.tuning.Gauge = 0f;
		this.tuning.Offset = 0f;
		this.tuning.ThreatMultiplier = 1f;
		this.tuning.AttackCost = 60f;
		// Starting the timer at the full interval means the first attack check comes one whole
		// interval after construction.
		this.tuning.AttackTimer = this.tuning.AttackInterval;
		this.stunTimer = 0f;
		this.IsAlive = true;
	}
	public void Reset()
	{
		// Gauge is left untouched here, so a reset member keeps whatever gauge it had.
		this.tuning.Health = this.tuning.MaxHealth;
		this.HealthRatio = this.tuning.Health / this.tuning.MaxHealth;
		this.tuning.PendingDamage = 0f;
		this.tuning.PendingHealing = 0f;
		this.IsAlive = true;
		this.Threat = 0f;
		this.stunTimer = 0f;
		this.positionX = 0f;
		this.positionY = 180f;
		this.tuning.AttackTimer = this.tuning.AttackInterval;
	}
	public void Update(float elapsed)
	{
		// While stunned nothing else advances: animation, ActivityTimer, pending damage and
		// healing, gauge and attack timer all stay frozen until the stun runs out.
		if (this.stunTimer > 0f)
		{
			this.stunTimer -= elapsed;
			return;
		}
		this.updateAnimation(elapsed);
		this.ActivityTimer -= elapsed;
		// A dead member still animates above, so the death motion can play, but reports zero
		// threat and zero health ratio.
		if (!this.IsAlive)
		{
			this.Threat = 0f;
			this.HealthRatio = 0f;
			return;
		}
		this.tuning.Update(elapsed);
		// The test is strictly below zero, so a health of exactly 0 leaves IsAlive true.
		if (this.tuning.Health < 0f)
		{
			this.IsAlive = false;
		}
		this.HealthRatio = this.tuning.Health / this.tuning.MaxHealth;
		if (this.tuning.Gauge < this.tuning.MaxGauge)
		{
			// Refills at MaxGauge per second, e.g. 100 × 0.016 s = 1.6 per frame, trimmed so the
			// gauge lands exactly on MaxGauge instead of passing it.
			float amount = this.tuning.MaxGauge * elapsed;
			if (amount + this.tuning.Gauge > this.tuning.MaxGauge)
			{
				amount = this.tuning.MaxGauge - this.tuning.Gauge;
			}
			this.tuning.Gauge += this.gameEngine.tweener.Ease(amount, Tweener.EasingMode.Linear);
		}
		this.tuning.AttackTimer -= elapsed;
		// The timer restarts whether or not the attack fired, so a short gauge skips a whole
		// interval. With the defaults the gauge starts at 0, reaches 95 after 0.95 s, pays 60 and
		// keeps 35.
		if (this.tuning.AttackTimer < 0f)
		{
			if (this.tuning.Gauge >= this.tuning.AttackCost)
			{
				this.gameEngine.boss.TakeDamage(this.tuning.AttackPower);
				this.tuning.Gauge -= this.tuning.AttackCost;
				// With the defaults each hit adds 110 × 1 + 0 = 110 threat.
				this.Threat += this.tuning.AttackPower * this.tuning.ThreatMultiplier + this.tuning.ThreatBonus;
				this.SetState(ContentLoader.MotionState.Attack);
			}
			this.tuning.AttackTimer = this.tuning.AttackInterval;
		}
	}
	public void Draw()
	{
		// Maps the elapsed share of the motion to frames 0 to 2: timer 0.5 gives 0, 0.25 gives 1.5
		// and so 1, 0.1 gives 2.4 and so 2. The clamps cover a negative timer, which would give
		// more than 3.
		int frame = (int)((1f - this.animationTimer / this.animationLength) * 3f);
		if (frame >= 3)
		{
			frame = 2;
		}
		if (frame < 0)
		{
			frame = 0;
		}
		// The sprite is drawn 240 by 240 at the current position, taken from the DPS row of the
		// party frame table.
		Rectangle dest = new Rectangle((int)this.positionX, (int)this.positionY, 240, 240);
		this.gameEngine.spriteBatch.Draw(this.gameEngine.contentLoader.PartyMotionFrames[(int)ContentLoader.PartyRole.DPS, (int)this.motionState, frame], dest, Color.White);
	}
	/// <summary>
	/// Heals: the amount joins the pending healing.
	/// </summary>
	public void Heal(float amount)
	{
		// Healing is not applied at once; TuningValues.Update moves it into Health at a capped
		// rate.
		this.tuning.PendingHealing += amount;
	}
	/// <summary>
	/// Stuns: no update for that many seconds.
	/// </summary>
	public void Stun(float seconds)
	{
		// Replaces any remaining stun rather than adding to it.
		this.stunTimer = seconds;
	}
	private void SetState(ContentLoader.MotionState state)
	{
		this.animationTimer = this.animationLength;
		this.motionState = state;
	}
	private void updateAnimation(float elapsed)
	{
		this.animationTimer -= elapsed;
		// Alive, Idle restarts every animationLength seconds. Dead, Death is set once; after that
		// the timer keeps falling, so Draw holds the last frame.
		if (this.animationTimer < 0f)
		{
			if (this.IsAlive)
			{
				this.SetState(ContentLoader.MotionState.Idle);
			}
			else if (this.motionState != ContentLoader.MotionState.Death)
			{
				this.SetState(ContentLoader.MotionState.Death);
			}
		}
	}
}
/// <summary>
/// Tuning numbers plus runtime state; the XmlIgnore fields are left out when XmlSerializer writes
/// or reads this type.
/// </summary>
public sealed class TuningValues
{
	public float MaxHealth;
	public float MaxGauge;
	public float AttackInterval;
	public float AttackPower;
	public float Offset;
	public float ThreatBonus;
	public float AttackCost;
	[XmlIgnore]
	public float Health;
	[XmlIgnore]
	public float Gauge;
	[XmlIgnore]
	public float ThreatMultiplier;
	[XmlIgnore]
	public float AttackTimer;
	[XmlIgnore]
	public float PendingDamage;
	[XmlIgnore]
	public float PendingHealing;
	/// <summary>
	/// PendingDamage and PendingHealing flow into Health at up to
	/// MaxHealth per second each; Health stays at or below MaxHealth.
	/// </summary>
	public void Update(float elapsed)
	{
		// Damage is applied before healing, each capped at step. For example, MaxHealth 100 and
		// elapsed 0.1 give a step of 10, so pending damage of 25 applies 10 and leaves 15. Health
		// has no floor, which is how Controller sees it drop below zero.
		float step = this.MaxHealth * elapsed;
		float damage = Math.Min(this.PendingDamage, step);
		this.PendingDamage -= damage;
		this.Health -= damage;
		float heal = Math.Min(this.PendingHealing, step);
		this.PendingHealing -= heal;
		this.Health += heal;
		if (this.Health > this.MaxHealth)
		{
			this.Health = this.MaxHealth;
		}
	}
}
