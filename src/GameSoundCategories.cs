/// <summary>
/// Names of the sound categories set on the SoundManager; the game names none yet.
/// </summary>
public enum GameSoundCategories {
}
