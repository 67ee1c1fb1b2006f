/*
 * Reads Unity touches each time the owner calls Update, and passes them on to registered
 * InputListeners as start, move, stop, click and hold calls. It also passes them to
 * GestureListeners as drag deltas and swipe vectors. The Record methods share point fields:
 * RecordStartPoint sets both the start and mid points, RecordMidPoint reports the pixel movement
 * since the last point scaled by the screen size, and RecordEndPoint reports the viewport-space
 * distance from the start.
 */
using UnityEngine;
using System.Collections.Generic;

namespace PriroNix.Utilities
{
	public class InputManager
	{
		/// <summary>
		/// startPoint and endPoint are in viewport units from 0 to 1, while midPoint is in pixels,
		/// so they cannot be subtracted from each other directly.
		/// </summary>
		Vector2 startPoint;
		Vector2 midPoint;
		Vector2 endPoint;

		List<InputListener> inputListeners = new List<InputListener>();
		List<GestureListener> gestureListeners = new List<GestureListener>();

		public InputManager()
		{
			
		}

		public void Init()
		{

		}

		public void Update()
		{
			HandleSingleTouchEvent ();
			HandleMultiTouchEvent ();
		}

		protected void HandleSingleTouchEvent ()
		{
			int tCount = Input.touchCount;
			if (tCount > 0) {
				Touch[] tList = Input.touches;
				// Each active touch is handled in turn through the same point fields.
				for (int i = 0; i < tCount; i++) {
					Touch tItem = tList [i];
					Vector2 pos = tItem.position;
					switch (tItem.phase) {
					case TouchPhase.Began:
						RecordStartPoint (pos);
						for (int count = inputListeners.Count, j = 0; j < count; j++) {
							InputListener listener = inputListeners [j];
							listener.OnStartDrag (pos);
						}
						break;
					case TouchPhase.Moved:
						RecordMidPoint (pos);
						for (int count = inputListeners.Count, j = 0; j < count; j++) {
							InputListener listener = inputListeners [j];
							listener.OnMoveDrag (pos);
						}
						break;
					// Every listener gets OnStopDrag and then OnClick, so any release counts as a
					// click, however far the finger moved.
					case TouchPhase.Ended:
						RecordEndPoint (pos);
						for (int count = inputListeners.Count, j = 0; j < count; j++) {
							InputListener listener = inputListeners [j];
							listener.OnStopDrag (pos);
							listener.OnClick (pos);
						}
						break;
					// OnHold fires on every frame in which the finger stays still.
					case TouchPhase.Stationary:
						for (int count = inputListeners.Count, j = 0; j < count; j++) {
							InputListener listener = inputListeners [j];
							listener.OnHold (pos);
						}
						break;
					// Canceled touches fall here, so no stop call or end point is recorded for
					// them.
					default:
						break;
					}
				}
			}
		}

		protected void HandleMultiTouchEvent ()
		{
		}

		protected void HandleMouseEvent()
		{
			Vector2 mousePos = (Vector2)Input.mousePosition;

			if (Input.GetMouseButtonDown(0))
			{
				RecordStartPoint (mousePos);
				foreach (InputListener listener in inputListeners) {
					listener.OnStartDrag (mousePos);
				}
			}
			if (Input.GetMouseButtonUp(0))
			{
				RecordEndPoint (mousePos);
				foreach (InputListener listener in inputListeners) {
					listener.OnStopDrag (mousePos);
					listener.OnClick (mousePos);
				}
			}
			if (Input.GetMouseButton(0))
			{
				RecordMidPoint (mousePos);
				foreach (InputListener listener in inputListeners) {
					listener.OnMoveDrag (mousePos);
					listener.OnHold (mousePos);
				}
			}
		}

		protected void RecordStartPoint(Vector2 v)
		{
			// Needs a camera tagged MainCamera; Camera.main is read here.
			startPoint = (Vector2)Camera.main.ScreenToViewportPoint(v);
			midPoint = v;
		}

		protected void RecordMidPoint(Vector2 v)
		{
			Vector2 distanceTravel = v - midPoint;
			// Moving 54 px to the right on a screen 1080 px wide gives an x of 0.05.
			Vector2 normDistance = new Vector2(distanceTravel.x / Screen.width, distanceTravel.y / Screen.height);

			midPoint = v;

			foreach (GestureListener listener in gestureListeners) {
				listener.OnDragGesture(normDistance);
			}
		}

		protected void RecordEndPoint(Vector2 v)
		{
			endPoint = (Vector2)Camera.main.ScreenToViewportPoint(v);
			// A start at (0.2, 0.5) and an end at (0.8, 0.5) give (0.6, 0), a swipe to the right
			// across 60% of the screen width.
			Vector2 distanceTravel = endPoint - startPoint;

			foreach (GestureListener listener in gestureListeners) {
				listener.OnSwipeGesture(distanceTravel);
			}
		}

		public void RegisterInputListener(InputListener l)
		{
			// Registering the same listener twice has no effect.
			if(!inputListeners.Contains(l))
			{
			    inputListeners.Add(l);
			}
		}

		public void RegisterGestureListener(GestureListener l)
		{
			if(!gestureListeners.Contains(l))
			{
			    gestureListeners.Add(l);
			}
		}
	}
}
