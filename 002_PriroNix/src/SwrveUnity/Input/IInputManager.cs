/*
 * Abstracts mouse button up and down queries and mouse position behind an interface.
 */
using SwrveUnity.Helpers;
using UnityEngine;

namespace SwrveUnity.Input {
public interface IInputManager {
  bool GetMouseButtonUp(int buttonId);
  bool GetMouseButtonDown(int buttonId);
  Vector3 GetMousePosition();
}
}
