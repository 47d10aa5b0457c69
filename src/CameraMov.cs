/*
 * Eases the camera toward the followed player each frame by moving a fixed fraction, smoothSpeed,
 * of the remaining gap. With moveOnY it follows both axes, adding yOffset and TestApp's offsets;
 * otherwise it follows x only and holds y at zero. z stays at -10.
 */
using UnityEngine;

public class CameraMov : MonoBehaviour
{
    public PlayerMov player;
    public bool moveOnY;
    public float yOffset;

    public float smoothSpeed = 0.125f;
    private TestApp testApp;

    private void Start()
    {
        testApp = FindObjectOfType<TestApp>();
        yOffset = 1f;
    }
    // Update is called once per frame
    void Update()
    {


        if (player != null)
        {
            if (moveOnY)
            {
                Vector3 desiredPosition = new Vector3(player.transform.position.x + testApp.xPositionOffset, player.transform.position.y + yOffset + testApp.yPositionOffset, -10);

                // The fraction applies per frame, not per second. With 0.125, a gap of 8 units
                // shrinks to 7 after one frame, so the lag depends on frame rate.
                Vector3 smoothedPosition = Vector3.Lerp(transform.position, desiredPosition, smoothSpeed);

                transform.position = smoothedPosition;
            }
            else
            {
                Vector3 desiredPosition = new Vector3(player.transform.position.x, 0, -10);

                Vector3 smoothedPosition = Vector3.Lerp(transform.position, desiredPosition, smoothSpeed);

                transform.position = smoothedPosition;
            }


        }
    }
}
