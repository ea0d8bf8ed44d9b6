/*
 * Editor tools to choose from: select, hand, crop, pencil, brush.
 */
namespace TTHelper
{
    public enum TTEditorTool
    {
        SELECT,
        HAND,
        CROP,
        PENCIL,
        BRUSH
    }

}
