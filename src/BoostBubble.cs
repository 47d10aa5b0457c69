/*
 * Keeps a bubble at a random height of 1.5 to 3 units while its parent moves. Each frame its local
 * y is set to the parent's negated world y plus that height. It plays its child animation at start
 * and hides itself once the race finishes.
 */
using UnityEngine;

public class BoostBubble : MonoBehaviour
{
    private GameObject parent;
    private Manager manager;
    float randomStartHeight;
    public bool hasExploded;
    public GameObject playerThatExplodedTheBomb;
    public AudioSource bombExplosionSound;

    void Start()
    {
        parent = transform.parent.gameObject;
        manager = FindObjectOfType<Manager>();
        randomStartHeight = Random.Range(1.5f, 3f);
        transform.GetChild(0).GetChild(0).GetComponent<Animation>().Play();

    }

    // Update is called once per frame
    void Update()
    {
        transform.localPosition = new Vector3(transform.localPosition.x, -parent.transform.position.y + randomStartHeight, transform.localPosition.z);

        if (manager.raceHasFinished)
        {
            gameObject.SetActive(false);
        }

    }
}
