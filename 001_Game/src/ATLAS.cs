/// <summary>
/// The name is the SpriteAtlas path under Resources that UnityUtility.LoadSprite loads.
/// </summary>
public enum ATLAS
{
}
