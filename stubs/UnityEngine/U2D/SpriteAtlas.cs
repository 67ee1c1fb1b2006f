// Stand-in for Unity's sprite atlases (UnityEngine.U2D): the start packs no sprites into an atlas
// (nothing is drawn), so an atlas finds none.
namespace UnityEngine.U2D
{
    public class SpriteAtlas : Object
    {
        /// <summary>In Unity, a clone of the sprite of that name; here none.</summary>
        public Sprite GetSprite(string name)
        {
            return null;
        }
    }
}
