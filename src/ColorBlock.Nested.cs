/*
 * The other half of ColorBlock: the types nested in it.
 */
public partial class ColorBlock
{
    /// <summary>
    /// Whether the player (or a bomb) has the block selected.
    /// </summary>
    public enum SelectState
    {
        Unselected,
        Selected
    }

    /// <summary>
    /// Holder of a shake animation; the block runs its shake in BlockShakeCR, so it holds nothing.
    /// </summary>
    private class Shake
    {
    }
}
