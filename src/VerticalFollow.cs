/*
 * Moves a camera to follow a height given through SetHeight, plus cameraOffset and half an x
 * offset. Init must run before the other methods because it assigns the camera. After SetEndGame
 * the camera drops at growing speed, recentres and zooms out until it reaches endStopHeight.
 */
using UnityEngine;

public class VerticalFollow : MonoBehaviour
{
	[HideInInspector]
    public Transform transform;
    
    public new Camera camera;
    
    public Vector3 cameraOffset;
    public float height { get; protected set; }
    public float endGameTimer { get; protected set; }

	float smoothDampTime;
    Vector3 _smoothDampVelocity;

    float highestHeight;

    float xOffset;
    Vector3 targetPos;

    public bool useFixedUpdate;

    bool endGame;
    float orthoSize;
    /// <summary>
    /// The extra size the end zoom moves toward: 5 on a landscape display, 10 otherwise.
    /// </summary>
    float endZoomAmount = DeviceInfo.IsLandscapeDisplay ? 5 : 10;
    [HideInInspector]
    public float endStopHeight;

    public void Init()
    {
        transform = gameObject.transform;
        camera = GetComponent<Camera>();
        camera.orthographicSize = orthoSize;
    }

    public void SetOrthoSize(float size)
    {
        camera.orthographicSize = this.orthoSize = size;
    }

    public void Reset(float yOffset, float orthoSize)
    {        
        height = highestHeight = 0f;
        camera.orthographicSize = this.orthoSize = orthoSize;
        cameraOffset.y = yOffset;
        xOffset = 0f;
        _smoothDampVelocity = Vector3.zero;
        endGame = false;
    }

    void LateUpdate()
    {
        if (!useFixedUpdate)
        {
            // Only one of LateUpdate and FixedUpdate moves the camera, chosen by useFixedUpdate.
            updateCameraPosition(Time.smoothDeltaTime);
        }
    }

    void FixedUpdate()
    {        
        if(useFixedUpdate)
        {
            updateCameraPosition(Time.fixedDeltaTime);
        }
    }
    void updateCameraPosition(float dt)
    {
        if (endGame)
        {
            if (transform.localPosition.y <= endStopHeight)
            {
                return;
            }
            if (endGameTimer < 0.25f)
            {
                endGameTimer += dt;
            }
            else
            {

                // Past 0.25 the timer grows in proportion to itself: at 0.25 with dt 0.02 it
                // becomes 0.255, so the fall keeps speeding up.
                endGameTimer += dt * endGameTimer;
            }
            // The drop is applied per update and is not scaled by dt.
            height -= endGameTimer * 2f;
            xOffset = Mathf.MoveTowards(xOffset, 0f, endGameTimer);
            camera.orthographicSize = Mathf.MoveTowards(camera.orthographicSize, orthoSize + endZoomAmount, endGameTimer * 0.25f);
        }
        targetPos = cameraOffset + Vector3.up * height + (Vector3.right * (xOffset * 0.5f));
        // Snaps while ending or when not playing; during play it moves at most 50 units per
        // second.
        if (endGame || !LevelManager.Playing)
        {
            transform.localPosition = targetPos;
        }
        else
        {
            transform.localPosition = Vector3.MoveTowards(transform.localPosition, targetPos, dt * 50f);
        }
    }

    public void SetHeight(float y, float xOffset, bool forceHeight = false)
    {
        if (y < 0f)
        {
            y = 0f;
        }
        // Once highestHeight reaches 10, heights of 10 or below are ignored unless forced;
        // highestHeight takes the old height before it is replaced, so it lags one call behind.
        if (highestHeight < 10f || y > 10f)
        {
            if (height > highestHeight)
            {
                highestHeight = height;
            }
            height = y;
        }
        else if(forceHeight)
        {
            height = y;
        }
        // xOffset is stored even when the height is not.
        this.xOffset = xOffset;
    }

    public void SetEndGame()
    {
        this.endGame = true;
		// Resetting the timer restarts the slow first phase of the drop.
		this.endGameTimer = 0f;
    }
}
