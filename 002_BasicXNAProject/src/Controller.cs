using System;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
public sealed class Controller
{
	private GameContext gameEngine;
	public TuningValues tuning;
	public float speed;
	public bool isActive;
	private int counter;
	private float stage;
	private float elapsed;
	private float timer;
	private bool grounded;
	public float gravityScale;
	private float velocity;
	public string label;
	public float jumpHeight;
	private float positionX;
	private float positionY;
	private ContentLoader.MotionState motionState;
	private float targetX;
	private float targetY;
	private float threshold = 0.5f;
	public Controller(GameContext par_gameEngine)
	{
		this.gameEngine = par_gameEngine;
		this.tuning = new TuningValues();
		this.tuning.JumpForce = 110f;
		this.tuning.Damping = 0.95f;
		this.tuning.InitialScale = 100f;
		this.tuning.Capacity = 100f;
		this.tuning.Reserve = 100f;
		this.tuning.Bias = 0f;
		this.tuning.MinLimit = 0f;
		this.tuning.Offset = 0f;
		this.tuning.Multiplier = 1f;
		this.tuning.Lifetime = 60f;
		this.tuning.DefaultDamping = this.tuning.Damping;
		this.stage = 0f;
		this.isActive = true;
	}
	public void Reset()
	{
		this.tuning.InitialScale = this.tuning.Capacity;
		this.gravityScale = this.tuning.InitialScale / this.tuning.Capacity;
		this.tuning.Cache = 0f;
		this.tuning.Snapshot = 0f;
		this.isActive = true;
		this.speed = 0f;
		this.stage = 0f;
		this.positionX = 0f;
		this.positionY = 180f;
		this.tuning.DefaultDamping = this.tuning.Damping;
	}
	public void Update(float elapsed)
	{
		if (this.stage > 0f)
		{
			this.stage -= elapsed;
			return;
		}
		this.updateAnimation(elapsed);
		this.jumpHeight -= elapsed;
		if (!this.isActive)
		{
			this.speed = 0f;
			this.gravityScale = 0f;
			return;
		}
		this.tuning.Update(elapsed);
		if (this.tuning.InitialScale < 0f)
		{
			this.isActive = false;
		}
		this.gravityScale = this.tuning.InitialScale / this.tuning.Capacity;
		if (this.tuning.MinLimit < this.tuning.Reserve)
		{
			float amount = this.tuning.Reserve * elapsed;
			if (amount + this.tuning.MinLimit > this.tuning.Reserve)
			{
				amount = this.tuning.Reserve - this.tuning.MinLimit;
			}
			this.tuning.MinLimit += this.gameEngine.fz.ajk(amount, p.EasingMode.Linear);
		}
		this.tuning.DefaultDamping -= elapsed;
		if (this.tuning.DefaultDamping < 0f)
		{
			if (this.tuning.MinLimit >= this.tuning.Lifetime)
			{
				this.gameEngine.ga.TakeDamage(this.tuning.JumpForce);
				this.tuning.MinLimit -= this.tuning.Lifetime;
				this.speed += this.tuning.JumpForce * this.tuning.Multiplier + this.tuning.Bias;
				this.SetState(ContentLoader.MotionState.Attack);
			}
			this.tuning.DefaultDamping = this.tuning.Damping;
		}
	}
	public void Draw()
	{
		int frame = (int)((1f - this.timer / this.threshold) * 3f);
		if (frame >= 3)
		{
			frame = 2;
		}
		if (frame < 0)
		{
			frame = 0;
		}
		Rectangle dest = new Rectangle((int)this.positionX, (int)this.positionY, 240, 240);
		this.gameEngine.el.Draw(this.gameEngine.em.BossAttackFrames[(int)ContentLoader.PartyRole.DPS, (int)this.motionState, frame], dest, Color.White);
	}
	/// <summary>
	/// Heals: the amount joins the pending healing.
	/// </summary>
	public void Spawn(float amount)
	{
		this.tuning.Snapshot += amount;
	}
	/// <summary>
	/// Stuns: no update for that many seconds.
	/// </summary>
	public void dt(float seconds)
	{
		this.stage = seconds;
	}
	private void SetState(ContentLoader.MotionState state)
	{
		this.timer = this.threshold;
		this.motionState = state;
	}
	private void updateAnimation(float elapsed)
	{
		this.timer -= elapsed;
		if (this.timer < 0f)
		{
			if (this.isActive)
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
public sealed class TuningValues
{
	public float Capacity;
	public float Reserve;
	public float Damping;
	public float JumpForce;
	public float Offset;
	public float Bias;
	public float Lifetime;
	[XmlIgnore]
	public float InitialScale;
	[XmlIgnore]
	public float MinLimit;
	[XmlIgnore]
	public float Multiplier;
	[XmlIgnore]
	public float DefaultDamping;
	[XmlIgnore]
	public float Cache;
	[XmlIgnore]
	public float Snapshot;
	/// <summary>
	/// Pending damage (Cache) and healing (Snapshot) flow into health (InitialScale) at up to
	/// Capacity per second each; health stays at or below Capacity.
	/// </summary>
	public void Update(float elapsed)
	{
		float step = this.Capacity * elapsed;
		float damage = Math.Min(this.Cache, step);
		this.Cache -= damage;
		this.InitialScale -= damage;
		float heal = Math.Min(this.Snapshot, step);
		this.Snapshot -= heal;
		this.InitialScale += heal;
		if (this.InitialScale > this.Capacity)
		{
			this.InitialScale = this.Capacity;
		}
	}
}
