/// <summary>
/// The products the game sells.
/// </summary>
public interface IGameIAPs {
	IAP[] GetAvailableIAPs();
}
