/// <summary>
/// Colour of a block. The names are also the sprite states and object names of blocks ("Red",
/// "RedHappy", "RedBomb", ...).
/// </summary>
public enum BlockColor {
	Undefined,
	Wildcard,
	Transparent,
	Red,
	Yellow,
	Green,
	Blue,
	Purple,
	Black,
	Brown,
	Orange
}
