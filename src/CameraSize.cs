using UnityEngine;

public class CameraSize : MonoBehaviour
{
    private TestApp testApp;
    // Start is called before the first frame update
    void Start()
    {
        testApp = FindObjectOfType<TestApp>();
        // Wider screens get a smaller orthographic size, which is half the visible height. 16:9
        // (about 1.78) gives 7, 16:10 gives 7.7, 3:2 gives 8 and 4:3 gives 10.
        if (Camera.main.aspect>= 1.7f) 
        {
            Camera.main.orthographicSize = 7f;
        }
        else if (Camera.main.aspect >= 1.6f)
        {
            Camera.main.orthographicSize = 7.7f;
        }
        else if (Camera.main.aspect >= 1.5f)
        {
            Camera.main.orthographicSize = 8f;
        }
        else
        {
            Camera.main.orthographicSize = 10f;
        }

    }

    // Update is called once per frame
    void Update()
    {

    }
}
