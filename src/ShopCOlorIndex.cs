using UnityEngine;

/// <summary>
/// Holds only indexOfColor for others to read. Start and Update do nothing.
/// </summary>
public class ShopCOlorIndex : MonoBehaviour
{
    public int indexOfColor;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
