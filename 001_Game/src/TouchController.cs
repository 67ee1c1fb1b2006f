/*
 * Pans the main camera in its local x–y plane by mouse drag, within clamped bounds and with a
 * glide that slows to a stop. Input is read only while ActivityManager reports the pointer is off
 * UI. HandleTouch stores the world-space offset from the press point as camDeltaPos, and
 * LateUpdate moves the camera by it and shrinks it.
 */
using PriroNix.BaseClass;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TouchController : MonoBehaviour
{
    // camera direction for zoom purpose.
    private float camDirection;

    private Camera mainCam;
    private Transform mainCamTransform;

    // drag variables
    Vector3 touchStart;
    private Vector3 camDeltaPos;
    [Header("Drag")]
    [SerializeField] private float dragTolerance = 0.01f;
    [SerializeField] private float minPosX = -12;
    [SerializeField] private float maxPosX = 12;
    [SerializeField] private float minPosY = -12;
    [SerializeField] private float maxPosY = 12;

    // zoom variables
    
    [Header("Zoom")]
    [SerializeField] private float zoomOutMin = 7;
    [SerializeField] private float zoomOutMax = 10;
    private float zoomMod = 0.5f;

    [Space(10)]
    [SerializeField] private float camSpeed = 10;

    private void Awake()
    {
        mainCam = Camera.main;
        mainCamTransform = mainCam.transform;
        mainCamTransform.localPosition = new Vector3(0, 0, -30f);
        mainCamTransform.localEulerAngles = Vector3.zero;
        // Sets the start pose: the camera sits 30 units back on its local z with no rotation, and
        // its parent moves to a set point. The main camera must therefore have a parent.
        mainCamTransform.parent.position = new Vector3(14, 5f, -1.4f);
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
        if (camDeltaPos != Vector3.zero)
        {
            MoveCamera();
            // Unity compares Vector3 values approximately, so the glide ends once the shrinking
            // offset becomes tiny.
            if (camDeltaPos != Vector3.zero)
            {
                camDeltaPos = Vector3.Lerp(camDeltaPos, Vector3.zero, camSpeed /2 * Time.deltaTime);
            }
        }
    }

    private ActivityManager activityManager
    {
        get { return Singleton<ActivityManager>.Instance; }
    }

    void HandleTouch()
    {
        if (Input.GetMouseButtonDown(0))
        {
            touchStart = mainCam.ScreenToWorldPoint(Input.mousePosition); // world point of mouse when clicked.
        }

        if (Input.GetMouseButton(0))
        {
            var dragValue = touchStart - mainCam.ScreenToWorldPoint(Input.mousePosition);
            // Depth is dropped so panning stays in the x–y plane. The offset is stored even when
            // it is below dragTolerance; only the flag waits for the threshold.
            dragValue.z = 0;
            if (dragValue.magnitude > dragTolerance)
            {
                activityManager.isPanning = true;
            }
            camDeltaPos = dragValue;
        }

        if(Input.GetMouseButtonUp(0))
        {
            activityManager.isPanning = false;
        }
    }

    void MoveCamera()
    {
        var position = mainCamTransform.localPosition + camDeltaPos;
        // Clamps x and y to the bounds but leaves z unchanged, then moves a camSpeed × deltaTime
        // fraction of the way there.
        var clampedPosition = new Vector3(Mathf.Clamp(position.x, minPosX, maxPosX), Mathf.Clamp(position.y, minPosY, maxPosY), position.z);
        var lerpPosition = Vector3.Lerp(mainCamTransform.localPosition, clampedPosition, camSpeed * Time.deltaTime);
        mainCamTransform.localPosition = lerpPosition;
    }
}
