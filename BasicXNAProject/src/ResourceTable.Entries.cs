public sealed partial class ResourceTable
{
	/// <summary>
	/// One kind a record, in the order the constructor adds them; each is the index into entries.
	/// </summary>
	public enum ResourceKind
	{
		Enemy,
		Barricade,
		ExplodingBarrel,
		Attack,
		Bomb,
		BarrelAttack,
		BarrelParry,
		PowerAttack,
		Parry,
		FireballAttack,
		FireballSplash,
		Waypoint,
		Rock,
		Explosion,
		Trigger,
		Column,
		Rain,
		Tree,
		Rope,
		Powerup,
		X_Column,
		X_BesideColumn,
		X_BesideColumn2,
		X_Webbed,
		X_WebbedBase,
		Spikes,
		Crate,
		Door,
		Lever,
		Platform,
		Ladder,
		Checkpoint,
		Goal,
		SkullHoarder = Crate
	}
	/// <summary>
	/// Fills the record of that kind; it starts locked.
	/// </summary>
	private void AddRecord(ResourceKind kind, string title, string description, int priority)
	{
		this.entries[(int)kind].isEnabled = false;
		this.entries[(int)kind].title = title;
		this.entries[(int)kind].description = description;
		this.entries[(int)kind].priority = priority;
	}
	public void SetLocked(ResourceKind kind, bool locked)
	{
		this.entries[(int)kind].isEnabled = !locked;
	}
}
