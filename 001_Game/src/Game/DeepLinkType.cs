/*
 * Lists three deep link kinds with explicit values 0, 1 and 2.
 */
using UnityEngine;

namespace Game
{
    public enum DeepLinkType
    {
        NormalURL = 0,
        OpenStore = 1,
        IAP = 2
    }
}
