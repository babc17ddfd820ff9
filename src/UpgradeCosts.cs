/// <summary>
/// Stud cost of each stat upgrade, indexed by the saved CurrentUpgradeLevel. It holds one entry
/// more than the levels UIManager buys, so the level read after the last purchase stays in range.
/// </summary>
public static class UpgradeCosts {

	public static readonly int[] UPGRADECOSTS = {
		100, 200, 300, 400, 500, 600, 700, 800, 900, 1000, 1100, 1200, 1300
	};
}
