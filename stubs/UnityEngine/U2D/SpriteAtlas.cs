// Stand-in for Unity's sprite atlases (UnityEngine.U2D): an atlas holds the sprites that the start
// packs into it (Unity packs them in the editor) and hands out copies by name.
using System.Collections.Generic;

namespace UnityEngine.U2D
{
    public class SpriteAtlas : Object
    {
        private readonly List<Sprite> packed = new List<Sprite>();

        /// <summary>The start's part: packs a sprite, found later by its name.</summary>
        public void Add(Sprite sprite) { packed.Add(sprite); }

        /// <summary>As in Unity: a clone ("name(Clone)") of the first sprite of that name, or null.</summary>
        public Sprite GetSprite(string name)
        {
            Sprite found = packed.Find(s => s != null && s.name == name);
            return found != null ? Instantiate(found) : null;
        }
    }
}
