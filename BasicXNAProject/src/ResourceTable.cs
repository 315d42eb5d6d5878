/*
 * Builds a table of resource records at construction. Each record gets a ResourceKind, two strings
 * fetched from StringTable by numeric id, and the value 50. The constructor then sums the priority
 * of every entry and writes the entry count and the total to the console. All text, including the
 * console message, comes from StringTable, so nothing here holds literal strings.
 */
using System;
public sealed partial class ResourceTable
{
	private GameContext gameEngine;
	/// <summary>
	/// The array length and the number of AddRecord calls in the constructor are both 33; the
	/// summing loop reads slots up to the array length, not up to the number of calls.
	/// </summary>
	public RecordEntry[] entries;
	private int cursor;
	/// <summary>
	/// Both row offsets start at 999, and the constructor does not change them.
	/// </summary>
	private int firstRowOffset = 999;
	private int secondRowOffset = 999;
	public ResourceTable(GameContext gameEngine)
	{
		this.gameEngine = gameEngine;
		this.entries = new RecordEntry[33];
		// Every call passes the same 50 as its last argument, and both strings come from
		// StringTable lookups, so changing a record's text means changing the id, not this line.
		this.AddRecord(ResourceKind.Enemy, StringTable.GetString(409032018), StringTable.GetString(409032010), 50);
		this.AddRecord(ResourceKind.Barricade, StringTable.GetString(409031955), StringTable.GetString(409031946), 50);
		this.AddRecord(ResourceKind.ExplodingBarrel, StringTable.GetString(409031978), StringTable.GetString(409032133), 50);
		this.AddRecord(ResourceKind.Attack, StringTable.GetString(409032083), StringTable.GetString(409032068), 50);
		this.AddRecord(ResourceKind.Bomb, StringTable.GetString(409032103), StringTable.GetString(409032105), 50);
		this.AddRecord(ResourceKind.BarrelAttack, StringTable.GetString(409031752), StringTable.GetString(409031803), 50);
		this.AddRecord(ResourceKind.BarrelParry, StringTable.GetString(409031706), StringTable.GetString(409031693), 50);
		this.AddRecord(ResourceKind.PowerAttack, StringTable.GetString(409031724), StringTable.GetString(409031872), 50);
		this.AddRecord(ResourceKind.Parry, StringTable.GetString(409031908), StringTable.GetString(409031828), 50);
		this.AddRecord(ResourceKind.FireballAttack, StringTable.GetString(409031816), StringTable.GetString(409031847), 50);
		this.AddRecord(ResourceKind.FireballSplash, StringTable.GetString(409032514), StringTable.GetString(409032565), 50);
		this.AddRecord(ResourceKind.Waypoint, StringTable.GetString(409032466), StringTable.GetString(409032503), 50);
		this.AddRecord(ResourceKind.Rock, StringTable.GetString(409032657), StringTable.GetString(409032702), 50);
		this.AddRecord(ResourceKind.Explosion, StringTable.GetString(409032683), StringTable.GetString(409032627), 50);
		this.AddRecord(ResourceKind.Trigger, StringTable.GetString(409032278), StringTable.GetString(409032259), 50);
		this.AddRecord(ResourceKind.Column, StringTable.GetString(409032291), StringTable.GetString(409032244), 50);
		this.AddRecord(ResourceKind.Rain, StringTable.GetString(409032402), StringTable.GetString(409032338), 50);
		this.AddRecord(ResourceKind.Tree, StringTable.GetString(409032369), StringTable.GetString(409032361), 50);
		this.AddRecord(ResourceKind.Rope, StringTable.GetString(409031036), StringTable.GetString(409030928), 50);
		this.AddRecord(ResourceKind.Powerup, StringTable.GetString(409030948), StringTable.GetString(409031130), 50);
		this.AddRecord(ResourceKind.X_Column, StringTable.GetString(409031149), StringTable.GetString(409031067), 50);
		this.AddRecord(ResourceKind.X_BesideColumn, StringTable.GetString(409031083), StringTable.GetString(409030734), 50);
		this.AddRecord(ResourceKind.X_BesideColumn2, StringTable.GetString(409030686), StringTable.GetString(409030710), 50);
		this.AddRecord(ResourceKind.X_Webbed, StringTable.GetString(409030877), StringTable.GetString(409030897), 50);
		this.AddRecord(ResourceKind.X_WebbedBase, StringTable.GetString(409030811), StringTable.GetString(409030840), 50);
		this.AddRecord(ResourceKind.Spikes, StringTable.GetString(409031502), StringTable.GetString(409031550), 50);
		this.AddRecord(ResourceKind.Crate, StringTable.GetString(409031438), StringTable.GetString(409031483), 50);
		this.AddRecord(ResourceKind.Door, StringTable.GetString(409031626), StringTable.GetString(409031672), 50);
		this.AddRecord(ResourceKind.Lever, StringTable.GetString(409031564), StringTable.GetString(409031613), 50);
		this.AddRecord(ResourceKind.Platform, StringTable.GetString(409031286), StringTable.GetString(409031288), 50);
		this.AddRecord(ResourceKind.Ladder, StringTable.GetString(409031218), StringTable.GetString(409031212), 50);
		this.AddRecord(ResourceKind.Checkpoint, StringTable.GetString(409031396), StringTable.GetString(409031323), 50);
		this.AddRecord(ResourceKind.Goal, StringTable.GetString(409031328), StringTable.GetString(409034076), 50);
		// Sums priority across all entries.Length slots. If each record keeps the 50 it was given,
		// the total is 33 × 50 = 1650.
		int totalPriority = 0;
		for (int i = 0; i < this.entries.Length; i++)
		{
			totalPriority += this.entries[i].priority;
		}
		// The message is two StringTable pieces joined with the entry count and the total, which
		// would be 33 and 1650 in the case above.
		Console.WriteLine(StringTable.GetString(409034104) + this.entries.Length + StringTable.GetString(409033986) + totalPriority);
	}
}
