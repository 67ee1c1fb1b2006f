// Stand-in for the phone's native side answering the game later (UnitySendMessage from Java, the
// store's and the SDKs' callbacks): each answer posted here runs on a later frame, from the Update
// of a small "NativeMessages" object that the stand-ins create when they first need it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class NativeMessages
    {
        private struct Pending
        {
            public int frame;
            public Action action;
        }

        private static readonly List<Pending> queue = new List<Pending>();
        private static NativeMessagePump pump;

        /// <summary>How many answers wait for a later frame.</summary>
        public static int Count
        {
            get { return queue.Count; }
        }

        /// <summary>Runs the action on a later frame.</summary>
        public static void Post(Action action)
        {
            EnsurePump();
            queue.Add(new Pending { frame = Time.frameCount, action = action });
        }

        /// <summary>UnitySendMessage: on a later frame, calls method(value) on the object of that name.</summary>
        public static void Send(string objectName, string method, string value)
        {
            Post(() =>
            {
                GameObject target = GameObject.Find(objectName);
                if (target != null)
                {
                    target.SendMessage(method, value);
                }
            });
        }

        internal static void EnsurePump()
        {
            if (pump == null)
            {
                pump = new GameObject("NativeMessages").AddComponent<NativeMessagePump>();
            }
        }

        internal static void Deliver(int beforeFrame)
        {
            List<Pending> due = queue.FindAll(p => p.frame < beforeFrame);
            queue.RemoveAll(p => p.frame < beforeFrame);
            foreach (Pending p in due)
            {
                try
                {
                    p.action();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }

    /// <summary>Delivers the waiting answers each frame; it also hears the app go to the background.</summary>
    public class NativeMessagePump : MonoBehaviour
    {
        private void Update()
        {
            NativeMessages.Deliver(Time.frameCount);
        }

        private void OnApplicationPause(bool paused)
        {
            if (paused)
            {
                AndroidDevice.fromBackground = true;
            }
        }
    }
}
