/// <summary>
/// A named group of sounds set on the SoundManager.
/// </summary>
[System.Serializable]
public class SoundCategory {
	public GameSoundCategories categoryName;

	public SoundFile[] sounds;
}
