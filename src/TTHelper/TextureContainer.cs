using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using BRIVIMEX.TextureTools;

namespace TTHelper
{
    /// <summary>
    /// Helper class to store references to textures.
    /// </summary>
    public class TextureContainer
    {
        /// <summary>
        /// Textures stored in the container
        /// </summary>
        private Dictionary<string, Texture> textures;

        /// <summary>
        /// Creates a new texture container.
        /// </summary>
        public TextureContainer()
        {
            // Names are dictionary keys, so each name maps to one texture.
            textures = new Dictionary<string, Texture>();
        }

        /// <summary>
        /// Add a specified texture to the Texture Container.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="texture"></param>
        public void Add(string name, Texture texture)
        {
            // Dictionary.Add throws on a duplicate name and on a null name; it never replaces an
            // existing texture.
            textures.Add(name, texture);
        }
        /// <summary>
        /// Get a texture from the Texture Container.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public Texture GetTexture(string name)
        {
            // A missing name gives null instead of throwing; a null name still throws from
            // ContainsKey.
            if (!textures.ContainsKey(name)) return null;
            return textures[name];
        }
    }

    /// <summary>
    /// Small container for cross-coroutine key checks.
    /// </summary>
    public class KeyContainer
    {
        /// <summary>
        /// Bools for each key member of the container. Indexed to the KeyCode.
        /// </summary>
        public bool[] keysDown = new bool[1024];
        /// <summary>
        /// Creates a new Key Container
        /// </summary>
        public KeyContainer()
        {

        }
        /// <summary>
        /// Sets the specified key down in the container.
        /// </summary>
        /// <param name="code">The KeyCode corresponding to the key in the container.</param>
        public void SetKeyDown(KeyCode code)
        {
            // Setting a key that is already down changes nothing.
            if (keysDown[(int)code]) return;
            keysDown[(int)code] = true;
        }
        /// <summary>
        /// Sets a specified key up in the container.
        /// </summary>
        /// <param name="code">The KeyCode corresponding to the key in the container.</param>
        public void SetKeyUp(KeyCode code)
        {
            if (!keysDown[(int)code]) return;
            keysDown[(int)code] = false;
        }
        /// <summary>
        /// Checks if a given key is down.
        /// </summary>
        /// <param name="code">The KeyCode corresponding to the key in the container.</param>
        public bool IsKeyDown(KeyCode code)
        {
            return keysDown[(int)code];
        }
    }
}
