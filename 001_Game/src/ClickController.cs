/*
 * Moves the assigned camera transform up and down as the mouse is dragged vertically. On release,
 * it casts a ray from the main camera through the cursor and logs the tag of the object it hits.
 */
using UnityEngine;

public class ClickController : MonoBehaviour
{
    [SerializeField] private Transform camera;
    private Vector3 _prevMousePosition = Vector3.zero;
    public bool isDragging;
    [SerializeField] private float sensitivity = 0.1f;
    [SerializeField] private float dragTolerance = 0.5f;
    // Update is called once per frame
    void Update()
    {
        var mousePosition = Input.mousePosition;

        if (Input.GetMouseButtonDown(0))
        {
            _prevMousePosition = mousePosition;
        }
        
        if (Input.GetMouseButton(0))
        {
            var deltaMove = mousePosition.y - _prevMousePosition.y;
            // The reference point only advances once the delta reaches dragTolerance, so slow
            // motion builds up over several frames until it crosses the threshold.
            if (Mathf.Abs(deltaMove) >= dragTolerance)
            {
                isDragging = true;
                // For example, a 10-pixel upward drag with sensitivity 0.1 gives 10 × -0.08 × 0.1
                // = -0.08, so the camera moves down.
                var move = new Vector3(0, deltaMove * -0.08f * sensitivity, 0);
                camera.transform.localPosition += move;
                _prevMousePosition = mousePosition;
            }
        }
        

        if (Input.GetMouseButtonUp(0))
        {
            isDragging = false;
            var ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            
            if (Physics.Raycast(ray, out hit))
            {
                Debug.Log("You selected the " + hit.transform.tag);
            }
        }
    }
}
