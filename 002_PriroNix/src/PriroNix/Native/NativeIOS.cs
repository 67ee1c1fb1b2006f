/*
 * Declares an empty NativeIOS class with no members.
 */
using UnityEngine;

namespace PriroNix.Native
{
    public class NativeIOS
    {
    }
}
