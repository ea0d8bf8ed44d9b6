/// <summary>
/// Base of the classes that measure the space objects take.
/// </summary>
public class BasicExtents {
}
