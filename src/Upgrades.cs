/// <summary>
/// The creatures whose parts can be collected, numbered as the part names carry them (Legs2,
/// Head3, Body4).
/// </summary>
public class Upgrades {

	public enum DinoType {
		Diplo = 2,
		Rex = 3,
		Irex = 4
	}
}
