/*
 * Callback interface for pinch, swipe and drag gestures, plus a matching enum.
 */
using UnityEngine;

namespace PriroNix.Utilities {
    public interface GestureListener
    {
        void OnPinchGesture(Vector2 center, float value);
        void OnSwipeGesture(Vector2 delta);
        void OnDragGesture(Vector2 delta);    
    }
    
    /// <summary>
    /// Values 0 to 2 follow the interface's method order.
    /// </summary>
    public enum GestureEvent {
        OnPinchGesture,
        OnSwipeGesture,
        OnDragGesture
    }
    
}
