/*
 * Draws a tinted reflection of a player on a fixed line at y = -1.61, following the player's x
 * position and scale each frame and fading with height. It starts invisible and, one second after
 * Start, takes the player's colour and registers itself on the player.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Reflection : MonoBehaviour
{

    public PlayerMov player;
    private float smoothSpeed;

    private float alpha;

    public float differenceInSize;


    void Start()
    {
        smoothSpeed = 0.1f;
        // Stays transparent until LateStart has a player colour to use.
        GetComponentInChildren<SpriteRenderer>().color = new Color(0, 0, 0, 0);
    StartCoroutine("LateStart");
    }
    private IEnumerator LateStart()
    {
        yield return
    new WaitForSeconds(1f);
        if (player)
        {
            
            GetComponentInChildren<SpriteRenderer>().color = new Color(player.GetComponent<PlayerMov>().colorOfPlayer.r, player.GetComponent<PlayerMov>().colorOfPlayer.g, player.GetComponent<PlayerMov>().colorOfPlayer.b, alpha);
            player.GetComponent<PlayerMov>().reflectionOfPlayer = GetComponent<Reflection>();
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (player && player.isActiveAndEnabled)
        {
            Vector3 dest = new Vector3(player.transform.position.x + 0.010f, -1.61F, 0f);
            Vector3 newPos = Vector3.Lerp(transform.position, dest, smoothSpeed);
            transform.position = dest;

            // Opacity grows as the player drops: with differenceInSize 0, a player at y = -1 gives
            // 0.75 and one at y = -0.25 gives 0.
            alpha = -player.transform.position.y - 0.25f + differenceInSize;
            GetComponentInChildren<SpriteRenderer>().color = new Color(player.GetComponent<PlayerMov>().colorOfPlayer.r,player.GetComponent<PlayerMov>().colorOfPlayer.g, player.GetComponent<PlayerMov>().colorOfPlayer.b, alpha);

            transform.localScale = player.transform.localScale;
        }
        else
        {
            // Once the player is missing or disabled the object deactivates, which stops this
            // Update, so the reflection does not come back on its own.
            gameObject.SetActive(false);
        }
    }
}
