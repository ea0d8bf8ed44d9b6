/// <summary>
/// Names of the sounds the SoundManager plays; None is no sound.
/// </summary>
public enum GameSounds {
	None,
	MenuTap,
	MenuTapBuySomething,
	MenuTapWrong,
	Plop3,
	Plop6,
	Bomb,
	BombCross,
	Clock,
	Coin,
	LevelUp,
	Multiplier,
	Pulsating,
	Stars,
	TimeRunningOut,
	WildGuy
}
