/*
 * Scatters numberOfStars copies of a prefab as children at random local positions inside the width
 * and height ranges, each with a random uniform size and animation speed, once at Start.
 */
using UnityEngine;


public class StarGroup : MonoBehaviour
{
    public GameObject startPrrefab;
    public int numberOfStars;
    public float minSize;
    public float maxSize;
    public float minWidth;
    public float maxWidth;
    public float minHeight;
    public float maxHeight;
    // Start is called before the first frame update
    void Start()
    {
        CreateTheStars();
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private void CreateTheStars()
    {
        for(int i = 0; i < numberOfStars; i++)
        {
            float width = Random.Range(minWidth, maxWidth);
            float height = Random.Range(minHeight, maxHeight);

            float size = Random.Range(minSize, maxSize);

            GameObject star = Instantiate(startPrrefab, transform);
            star.transform.localScale = new Vector3(size, size, 1f);
            star.transform.localPosition = new Vector2(width, height);
            // Each star's "Star_Anim" clip plays at a random speed between 0.5 and 1.2, so the
            // stars don't pulse in step; the prefab needs that clip on an Animation in its
            // children.
            float random = Random.Range(0.5f, 1.2f);
            star.GetComponentInChildren<Animation>()["Star_Anim"].speed = random;
        }
       
    }

    
}
