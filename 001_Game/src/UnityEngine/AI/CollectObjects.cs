/*
 * Lists three choices numbered implicitly 0, 1 and 2 in declaration order.
 */
namespace UnityEngine.AI
{
    public enum CollectObjects
    {
        All,
        Volume,
        Children,
    }
}
