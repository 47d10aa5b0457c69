/*
 * Moves a boulder along the track. At start it picks a random height, scale and speed bonus, and
 * takes its sprite and particle colour from TerrainCreation's current boulder colour. Once the
 * race starts it moves each frame at the main player's horizontal speed plus that bonus, never
 * slower than 5 units per second. It also spins its child sprite and plays its particles when it
 * hits ground.
 */
using UnityEngine;

public class Boulder : MonoBehaviour
{
    public float speed;
    public float speedOfRotation;

    private Manager manager;
    TerrainCreation terrainCreation;

    float randomSpeed;
    public ParticleSystem ps;

    void Start()
    {
        manager = FindObjectOfType<Manager>();
        terrainCreation = FindObjectOfType<TerrainCreation>();

        float randPosY = Random.Range(-150f, -50f);
        float randomY = Random.Range(1.2f, 6f);
        randomSpeed = Random.Range(12f, 15f);

        float randomSize = Random.Range(0.4f, 0.8f);

        transform.position = new Vector3(transform.position.x, randomY, 0);
        transform.localScale = new Vector3(randomSize, randomSize, 1);

        transform.GetChild(0).GetChild(0).GetComponent<SpriteRenderer>().color = terrainCreation.boulderColorsList[terrainCreation.boulderColorIndex];

        var main = ps.main;

        main.startColor = transform.GetChild(0).GetChild(0).GetComponent<SpriteRenderer>().color;
    }

    // Update is called once per frame
    void Update()
    {if (manager.raceHasStarted)
        {
            // Example: a player at 8 units per second plus a bonus of 13 gives 21; a player moving
            // back at -10 plus 13 gives 3, which is raised to 5.
            speed = manager.mainPlayer.GetComponent<Rigidbody2D>().velocity.x + randomSpeed;

            if (speed < 5)
            {
                speed = 5;
            }

            transform.Translate(new Vector3(speed * Time.deltaTime, 0, 0));

            transform.GetChild(0).transform.Rotate(0, 0, speedOfRotation * Time.deltaTime);
        }
       
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.gameObject.tag == "ground")
        {
            ps.Play();
        }
    }
}
