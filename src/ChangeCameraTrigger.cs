using UnityEngine;

/// <summary>
/// Carries settings only and has no behaviour of its own.
/// </summary>
public class ChangeCameraTrigger : MonoBehaviour
{
    public float rotation;

    public float force;

    public bool aSpecialRotation;

    public bool finishRace;

    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
