/// <summary>
/// LevelController treats these values as numbers. Red (2) through Purple (7) are the playable
/// colours. A higher MatchShape outranks a lower one when matches and combos are resolved. Task ids
/// map onto ElementColor, MatchShape and WinRule by fixed offsets.
/// </summary>
public enum ElementColor
{
	None,
	DontMatch,
	Red,
	Orange,
	Yellow,
	Green,
	Blue,
	Purple,
	Random,
	BlackGrille
}

public enum MatchShape
{
	None,
	Three,
	LittleT,
	HorizontalStripped,
	VerticalStripped,
	Package,
	Bomb,
	BigT
}

public enum ObstacleType
{
	None,
	Jelly,
	Marmalade,
	Clamp,
	Chocolate,
	Zephyr,
	MultilayerZephyr,
	MultilayerRestorZephyr,
	Syrup
}

public enum SquareType
{
	None,
	Empty,
	Close
}

public enum WinRule
{
	None,
	Score,
	Color,
	SpecialElement,
	Jelly,
	Chocolate,
	Zephyr,
	MultilayerZephyr,
	MultilayerRestorZephyr
}

public enum ElementEvent
{
	OnSpawn,
	OnActive,
	OnMovement,
	OnDestroy
}

public enum ComboType
{
	None,
	Package,
	PackageVsLittleT,
	PackageVsHorizontalStripped,
	PackageVsVerticalStripped,
	BigTVsBigT
}

public enum EventType
{
	GOLD = 4
}
