/*
 * Texture editor states: default, loading, and editing the image size.
 */
using TTHelper;
using UnityEngine;
using BRIVIMEX.TextureTools.Workers;


namespace TTHelper
{
    public enum TextureEditorMode
    {       
        DEFAULT,       
        LOAD,       
        EDIT_RESIZE_IMAGE
    }
}
