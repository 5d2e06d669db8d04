/*
 * Each frame, turns mouse and key input into camera moves by shifting and turning target
 * transforms: pan key plus left button drags the pan target, the right button turns the yaw and
 * pitch targets, and the scroll wheel slides the zoom target along its local z. Two axis models
 * are then turned against the camera.
 */
using UnityEngine;

public class CoordinateController : Singleton<CoordinateController>
{
    // Pan and rotate speeds are per pixel of mouse movement, so the camera moves as far at any frame
    // rate; these are the speeds it had at 60 frames a second.
    public float panSpeed = 0.5f / 60f;
    public float rotateSpeed = 30f / 60f;
    public float zoomSpeed = 1f;

    public KeyCode panKeyCode = KeyCode.Space;

    public Transform coordinateModelX;
    public Transform coordinateModelY;
    public Transform panTarget;
    public Transform rotateXTarget;
    public Transform rotateYTarget;
    public Transform zoomTarget;

    /// <summary>
    /// Setting the mode also shows or hides panModeMask, and Update sets it from the key state
    /// every frame.
    /// </summary>
    bool _isPanMode = false;
    public bool IsPanMode {
        get { return _isPanMode; }
        private set {
            _isPanMode = value;
            panModeMask.SetActive(_isPanMode);
        }
    }
    public GameObject panModeMask;

    /// <summary>
    /// Stored at the end of every Update, even with no button held, so the first frame of a drag
    /// only counts the movement since the frame before.
    /// </summary>
    public Vector3 lastMousePosition;

    void Update()
    {
        IsPanMode = Input.GetKey(panKeyCode);
        if(IsPanMode && Input.GetKey(KeyCode.Mouse0))
        {
            var mouseDelta = Input.mousePosition - lastMousePosition;
            // Moves the target against the mouse along the camera's right and up axes; with
            // panSpeed 0.5/60, a 60-pixel move right shifts it 0.5 units left.
            panTarget.position -= 
                (Camera.main.transform.right * mouseDelta.x + Camera.main.transform.up * mouseDelta.y) * panSpeed;
        }
        if(Input.GetKey(KeyCode.Mouse1))
        {
            var mouseDelta = Input.mousePosition - lastMousePosition;

            var temp = rotateXTarget.eulerAngles;
            temp.y += mouseDelta.x * rotateSpeed;
            rotateXTarget.eulerAngles = temp;

            temp = rotateYTarget.eulerAngles;
            temp.x -= mouseDelta.y * rotateSpeed;
            // eulerAngles gives pitch in 0 to 360, so this keeps it within 85 degrees either side
            // of level: 80 moved by 10 gives 90 and is held at 85, and 280 moved by -10 gives 270
            // and is held at 275.
            if(temp.x > 85f && temp.x < 180f)
            {
                temp.x = 85f;
            }
            else if(temp.x < 275f && temp.x >= 180f)
            {
                temp.x = 275f;
            }
            rotateYTarget.eulerAngles = temp; 
        }

        // Each axis model gets only the negative of one camera angle, pitch for one and yaw for
        // the other, so it counters that part of the camera's turn.
        var euler = Vector3.zero;
        euler.x = -Camera.main.transform.eulerAngles.x;
        coordinateModelX.localEulerAngles = euler;
        euler = Vector3.zero;
        euler.y = -Camera.main.transform.eulerAngles.y;
        coordinateModelY.localEulerAngles = euler;
        lastMousePosition = Input.mousePosition;

        {
            var temp = zoomTarget.localPosition;
            // Scroll is scaled by frame time, then local z is held between -15 and -1, so from
            // -1.5 scrolling in can bring it no nearer than -1.
            temp.z += Input.mouseScrollDelta.y * Time.deltaTime * zoomSpeed;
            if(temp.z > -1f)
            {
                temp.z = -1f;
            }
            else if(temp.z < -15f)
            {
                temp.z = -15f;
            }
            zoomTarget.localPosition = temp;
        }
    }
}
