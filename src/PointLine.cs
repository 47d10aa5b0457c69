/*
 * Reacts when an object tagged groundCollider enters its trigger by playing its own animation and
 * the player's white-sprite flash, then spawning a break particle tinted with the player's color.
 * For a human-controlled player on the last line, it also may vibrate, plays the glass sound,
 * spawns line particles and hides its sprite.
 */
using UnityEngine;
using System.Collections.Generic;

public class PointLine : MonoBehaviour
{
    public int hasBeenPassed;
    public List<int> pointList;

    public AudioSource lineObtainedNormal;
    public AudioSource lineObtainedFirst;
    public AudioSource glassSound;

    private Manager manager;
    private TestApp testApp;

    public bool isTheLastOne;
    public GameObject lineParticlesPrefab;

    /// <summary>
    /// Read once in Start; PlayerPrefs.GetInt returns 0 for a missing key, so vibration is on by
    /// default.
    /// </summary>
    private int vibration;

    public GameObject pointLineBreakParticle;

    void Start()
    {
        manager = FindObjectOfType<Manager>();
        vibration = PlayerPrefs.GetInt("vibration");
        testApp = FindObjectOfType<TestApp>();
    }
    void Update()
    {

    }

    private void OnTriggerEnter2D(Collider2D other) //TA METODA SPRAWDZA KONTAKT PtLn Z TpLn
    {
        if (other.tag == ("groundCollider"))
        {

            // Assumes a PlayerMov exists on the collider or one of its parents.
            PlayerMov pMov = other.GetComponentInParent<PlayerMov>();

            GetComponent<Animation>().Play();

            pMov.whiteSprite.SetActive(true);
            pMov.GetComponent<PlayerMov>().whiteSprite.GetComponent<Animation>().Play();

            if (pMov.isControledByHuman == true && isTheLastOne == true)
            {
                if (vibration == 0)
                {
                    Handheld.Vibrate();
                }

                glassSound.Play();

                GameObject instLeftParticle = Instantiate(lineParticlesPrefab);
                // Placed at this line's x and a fixed height of 10.
                instLeftParticle.transform.position = new Vector2(gameObject.transform.position.x, 10);
                gameObject.GetComponent<SpriteRenderer>().enabled = false;
            }

            GameObject instantiatedParticle = Instantiate(pointLineBreakParticle, pMov.transform);
            // Half a unit right of the line at the player's height; parented to the player, so it
            // follows them.
            instantiatedParticle.transform.position = new Vector2(transform.position.x + 0.5f, pMov.transform.position.y);

            var main = instantiatedParticle.GetComponent<ParticleSystem>().main;
            main.startColor = pMov.GetComponent<PlayerMov>().colorOfPlayer;
        }
    }
}
