/*
 * Pans this object across the x–z plane by mouse drag, within clamped bounds and with a glide that
 * slows to a stop. Input is read only while ActivityManager reports the pointer is off UI.
 * HandleTouch stores the offset between the pressed world point and the current one as
 * camDeltaPos. LateUpdate then moves the transform by that offset and shrinks it, and
 * ActivityManager.isPanning is kept in step.
 */
using PriroNix.BaseClass;
using UnityEngine;

public class PerspectiveCamController : MonoBehaviour
{
    // camera direction for zoom purpose.
    private float camDirection;

    private Camera mainCam;

    // drag variables
    Vector3 touchStart;
    private Vector3 camDeltaPos;
    private bool isPanning;
    [Header("Drag")]
    [SerializeField] private float dragTolerance = 0.01f;
    [SerializeField] private float minPosX = -12;
    [SerializeField] private float maxPosX = 12;
    [SerializeField] private float minPosZ = -12;
    [SerializeField] private float maxPosZ = 12;

    // zoom variables
    private float zoomDeltaPos;
    [Header("Zoom")]
    [SerializeField] private float zoomMin = 20;
    [SerializeField] private float zoomMax = 50;
    [SerializeField] private float zoomSpeed = 5;

    [Space(10)]
    [SerializeField] private float camSpeed = 10;

    private void Awake()
    {
        mainCam = Camera.main;
    }

    // Update is called once per frame
    void Update()
    {
        if (!Singleton<ActivityManager>.Instance.isOnUI)
        {
            HandleTouch();
        }
    }

    private void LateUpdate()
    {
        if (isPanning)
        {
            MoveCamera();
            // Shrinks the offset by a camSpeed / 2 × deltaTime fraction each frame. Because
            // isPanning stays set after release, the camera keeps gliding and slows down.
            camDeltaPos = Vector3.Lerp(camDeltaPos, Vector3.zero, camSpeed /2 * Time.deltaTime);
        }
    }
    
    private ActivityManager activityManager
    {
        get { return Singleton<ActivityManager>.Instance; }
    }

    /// <summary>
    /// Intersects the cursor ray with a plane facing along z at depth z. The hit's x and y become
    /// the result's x and z, with y set to 0, so screen drags turn into ground-plane offsets.
    /// </summary>
    Vector3 GetWorldPosition(float z)
    {
        Ray mousePos=mainCam.ScreenPointToRay(Input.mousePosition);
        Plane groundPlane=new Plane(Vector3.forward,new Vector3(0,0,z));
        float distance = 0;
        groundPlane.Raycast(mousePos,out distance);
        Vector3 ret = new Vector3(mousePos.GetPoint(distance).x,0,mousePos.GetPoint(distance).y);
        return ret;
    }

    void HandleTouch()
    {
        if (Input.GetMouseButtonDown(0))
        {
            touchStart = GetWorldPosition(0); // world point of mouse when clicked.
        }

        if (Input.GetMouseButton(0))
        {
            var dragValue = touchStart - GetWorldPosition(0);
            // Recomputed every held frame against the fixed press point, so dragging back near the
            // start stops panning.
            isPanning = dragValue.magnitude > dragTolerance;
            if (isPanning)
            {
                activityManager.isPanning = true;
                camDeltaPos = dragValue;
            }
        }

        if(Input.GetMouseButtonUp(0))
        {
            activityManager.isPanning = false;
        }
    }

    void MoveCamera() {
        var position = transform.localPosition + camDeltaPos;
        var clampedPosition = new Vector3(Mathf.Clamp(position.x, minPosX, maxPosX), position.y, Mathf.Clamp(position.z, minPosZ, maxPosZ));
        // Closes a camSpeed × deltaTime fraction of the gap; at camSpeed 10 and 60 fps that is
        // about 17% per frame.
        var lerpPosition = Vector3.Lerp(transform.localPosition, clampedPosition, camSpeed * Time.deltaTime);
        transform.localPosition = lerpPosition;
    }
    private void ZoomCamera(){
    }
}
