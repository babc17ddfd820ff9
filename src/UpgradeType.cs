/// <summary>
/// A dinosaur part and the stat modifiers it brings. The enum names are what "Head", "Body" or
/// "Legs" and the part number 1 to 4 parse to, valued 0 up in order.
/// </summary>
[System.Serializable]
public class UpgradeType {

	public enum Upgrade {
		Head1, Head2, Head3, Head4,
		Body1, Body2, Body3, Body4,
		Legs1, Legs2, Legs3, Legs4
	}

	public Upgrade type;

	public float mDestructionModifier;
	public float mRageModifier;
	public float mTurningModifier;
}
