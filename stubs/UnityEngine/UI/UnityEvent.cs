// Stand-in for Unity's events (UnityEngine.Events), which UI.Button's onClick uses: a list of
// listeners added at run time, called in the order they were added.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    [Serializable]
    public class UnityEvent
    {
        [NonSerialized] private readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { listeners.Add(call); }

        /// <summary>Calls the listeners present when it starts; an exception goes to the caller.</summary>
        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToArray()) call();
        }
    }
}
