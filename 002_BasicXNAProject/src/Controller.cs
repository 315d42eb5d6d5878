using System.Xml.Serialization;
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
}
