/*
 * Drives the race camera's look. Every frame it turns each listed camera and the background
 * mountains toward a shared roll angle. Outside one-versus-one mode it also eases the main
 * camera's orthographic size between a resting size, a flying size and a short boost size. The
 * resting sizes are captured once by LateStart, a tenth of a second after Start, and Update's zoom
 * targets are built on them. Other scripts steer it through the public fields, fastZoomOut and the
 * isSpecial timer, which after rotationTimer seconds restores the 20 degree angle and sets force
 * to 25.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RaceEvents : MonoBehaviour
{
    public float force;
 

    public bool isSpecial;
    public float cameraRotation;
    public float speedOfCameraRotation;
    public float cameraSize;

    public float zoomInCamera;
    public float zoomOutCamera;

    public bool isFlying;    

    private Manager manager;
    private Globals globals;
    private TestApp testApp;
    /// <summary>
    /// Counts down only while isSpecial is set and is not refilled by this class.
    /// </summary>
    public float rotationTimer = 8;
    public bool mainPlayerHasJumped;
    public GameObject backgroundMountains;

    float boostZoom;

    bool isBoostZooming;
    /// <summary>
    /// Seconds a boost zoom lasts; set back to 1 when a boost ends.
    /// </summary>
    float boostZoomTimer = 1;

    public List<Camera> camerasList;



    // Start is called before the first frame update
    void Start()
    {
        manager = FindObjectOfType<Manager>();
        testApp = FindObjectOfType<TestApp>();
        globals = FindObjectOfType<Globals>();
        force = 12;

        for (int i = 0; i < camerasList.Count; i++)
        {
            // Cameras start level; Update then turns them toward cameraRotation, which is set to
            // 20 degrees just below.
            camerasList[i].transform.rotation = Quaternion.Euler(0, 0, 0);
        }

        cameraRotation = 20;
        StartCoroutine("LateStart");
    }
    private IEnumerator LateStart()
    {
        yield return
    new WaitForSeconds(0.1f);
        // All three sizes equal the camera's size at this moment, so the resting zoom is whatever
        // size the camera has after the delay.
        cameraSize = Camera.main.orthographicSize;
        zoomInCamera = Camera.main.orthographicSize;
        zoomOutCamera = cameraSize;
    }

    // Update is called once per frame
    void Update()
    {
        for (int i = 0; i < camerasList.Count; i++)
        {
            // RotateTowards moves at most speedOfCameraRotation degrees per second, e.g. at 10 per
            // second the 20 degree tilt takes 2 seconds.
            camerasList[i].transform.rotation = Quaternion.RotateTowards(camerasList[i].transform.rotation, Quaternion.Euler(0, 0, cameraRotation), speedOfCameraRotation * Time.deltaTime);
        }
        backgroundMountains.transform.rotation = Quaternion.RotateTowards(backgroundMountains.transform.rotation, Quaternion.Euler(0, 0, cameraRotation), speedOfCameraRotation * Time.deltaTime);

        if (!globals.oneVsOneModeSelected)
        {

            if (isFlying)
            {
                // Flying takes priority over a boost: the camera eases toward the resting size
                // plus 4 at 6 units per second, so going from 7 to 11 takes about two thirds of a
                // second.
                Camera.main.orthographicSize = Mathf.MoveTowards(Camera.main.orthographicSize, zoomOutCamera + 4, 6 * Time.deltaTime);
            }
            else
            if (isBoostZooming)
            {
                // The timer runs even when no player is followed, but the flag is only cleared
                // inside the check below, so the boost stays set until a player is followed again.
                boostZoomTimer -= Time.deltaTime;
                if (Camera.main.GetComponentInParent<CameraMov>().player && !manager.raceHasFinished)
                {
                    if (boostZoomTimer > 0)
                    {
                        // At 24 units per second the 4-unit boost reaches its target in about 0.17
                        // s and holds there for the rest of the second.
                        Camera.main.orthographicSize = Mathf.MoveTowards(Camera.main.orthographicSize, boostZoom, 24 * Time.deltaTime);

                    }
                    else
                    {
                        isBoostZooming = false;
                        boostZoomTimer = 1;
                    }
                }
            }
            else
            {
                if (Camera.main.GetComponentInParent<CameraMov>().player && !manager.raceHasFinished)
                {
                    Camera.main.orthographicSize = Mathf.MoveTowards(Camera.main.orthographicSize, zoomOutCamera, 1.5f * Time.deltaTime);
                }
                else
                {
                    // With no followed player, or after the finish, the camera settles one unit
                    // above the captured size.
                    Camera.main.orthographicSize = Mathf.MoveTowards(Camera.main.orthographicSize, zoomInCamera + 1, 1.5f * Time.deltaTime);
                }
            }
        }

        

        if (isSpecial)
        {           
            rotationTimer -= Time.deltaTime;
            if (rotationTimer < 0)
            {
                cameraRotation = 20;
                force = 25;
                isSpecial = false;
            }
        }
    }

    public void fastZoomOut()
    {
        // This is the same target as flying, but the boost branch in Update reaches it faster.
        boostZoom = zoomOutCamera + 4;
        isBoostZooming = true;
    }
}
