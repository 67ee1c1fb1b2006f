/*
 * Callback interface for click, double click, hold and drag events at screen coordinates, plus a
 * matching enum.
 */
using UnityEngine;

namespace PriroNix.Utilities {
    public interface InputListener
    {
        void OnClick(Vector2 screenCoordinate);
        void OnDoubleClick(Vector2 screenCoordinate);
        void OnHold(Vector2 screenCoordinate);
        void OnStartDrag(Vector2 screenCoordinate);
        void OnMoveDrag(Vector2 screenCoordinate);
        void OnStopDrag(Vector2 screenCoordinate);
    }
    
    /// <summary>
    /// OnStopDrag is 4 and OnMoveDrag is 5, the reverse of the interface's method order.
    /// </summary>
    public enum InputEvent {
        OnClick,
        OnDoubleClick,
        OnHold,
        OnStartDrag,
        OnStopDrag,
        OnMoveDrag
    }
    
}
