using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds only a list of images for others to recolor. Start and Update do nothing.
/// </summary>
public class ShopImage : MonoBehaviour
{
    public List<Image> imagesToChangeColorList;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
