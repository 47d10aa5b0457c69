/*
 * Drives one racer, human or bot, in a side-scrolling race. Each physics step pushes its
 * Rigidbody2D to the right with the shared race force plus this racer's own extras. Taps make the
 * human racer jump, double jump, or take a boost while inside a perfect zone. Trigger and
 * collision callbacks react to tagged objects such as camera triggers, ramps, gems, bubbles,
 * bombs, boulders and other racers, and write state back into the shared Manager and RaceEvents
 * objects. Racers reach into one another's PlayerMov, so landing on a racer from above squashes it
 * and strikes back against the one below when both are airborne. Update unwinds the timed states,
 * while FixedUpdate derives grounding from the collision callbacks of the previous physics step.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PlayerMov : MonoBehaviour
{
    /// <summary>
    /// Read for raceHasStarted and raceHasFinished, and written for gems, the ramp icon and the
    /// finish call.
    /// </summary>
    private Manager manager;
    private Globals globals;
    //Assignarem aquest component en runtime
    public Rigidbody2D rb;
    /// <summary>
    /// Holds the shared forward force and camera state. Only the human racer writes to it, so bots
    /// are pushed by the force the human's triggers set.
    /// </summary>
    private RaceEvents raceEvents;
    /// <summary>
    /// Seconds until the next blink. For the last 0.25 s of the countdown a child object is hidden.
    /// </summary>
    public float blinkTime = 5;
    public float jumpForce;
    public bool isInFloor;
    public bool hasDoubleJumped;
    public bool hasJumped;
    /// <summary>
    /// Recomputed in every physics step from the shared force, extraForce and playerVentaja.
    /// </summary>
    public float totalForce;
    public float extraForce;
    /// <summary>
    /// For the human racer, Start sets this from levelOfPlayer. Winning a squash adds 0.3 and a
    /// starting boost adds 0.6.
    /// </summary>
    public float playerVentaja;
    public bool isControledByHuman;
    public int totalPoints;
    TrailRenderer tr;
    public GameObject scoreText;
    public GameObject biggerText;
    public GameObject gemsText;
    public GameObject perfectText;
    public GameObject defenseText;
    public GameObject whiteSprite;
    public string nameOfPlayer;
    public int levelOfPlayer;
    public AudioSource jumpSound;
    public AudioSource redBumperSound;
    public GameObject haloPrefab;
    public GameObject tail;
    /// <summary>
    /// Counts down from 1 s while hasBeenRepelled is set, then clears it.
    /// </summary>
    float repellTimer = 1;
    public List<AudioSource> squashSoundList;
    public GameObject normalEye;
    public GameObject happyEye;
    bool isHappy;
    float happyTimer;
    /// <summary>
    /// Target scale. Update eases localScale toward it, so growing this makes the racer swell over
    /// a few frames.
    /// </summary>
    public Vector3 sizeOfPlayer;
    public Vector3 initialSizeOfPlayer;
    bool rotate;
    public bool playerIsSquashed;
    /// <summary>
    /// Seconds of squash left. Squash sets it to 2.5 and the Update countdown undoes the squash
    /// when it reaches zero.
    /// </summary>
    public float squashedTimer;
    /// <summary>
    /// Divides the forward force and the first-jump impulse. It is 1 normally and 5 while squashed.
    /// </summary>
    public float squashCounterForce;
    public GameObject bumpParticlePrefab;
    public GameObject smallBumpParticlePrefab;
    public ParticleSystem playerSpark;

    TestApp testApp;
    public bool hasStartingBoost;
    public bool boostIsActive;

    bool hasFinishedRamp;
    public bool isOnPerfectZone;
    public AudioSource perfectJump;
    int vibration;
    /// <summary>
    /// Blocks a second AddTheBoost until the ReturnColliders coroutine clears it about 4 s later.
    /// </summary>
    bool boostHasBeenAdded;

    public Color colorOfPlayer;
    public List<SpriteRenderer> spritesToChangeColorList;
    public GameObject flagAndName;
    public Reflection reflectionOfPlayer;

    public AudioSource coinCollectedSound;
    bool isGettingGems;
    /// <summary>
    /// Gem-streak window. Each new gem resets it to 1 s, and when it runs out the pickup pitch
    /// falls back to 1.
    /// </summary>
    float gemsTimer;

    public bool returnToDefaultRotation;
    private bool rotateToGetTheRamp;
    public AudioSource bubbleSound;
    TerrainCreation terrainCreation;
    public GameObject redBumperObject;
    /// <summary>
    /// Stops the same racer from being knocked back again until it lands or repellTimer runs out.
    /// </summary>
    bool hasBeenRepelled;
    /// <summary>
    /// Set by the collision enter and stay callbacks, and cleared at the end of every FixedUpdate,
    /// so it only reflects contacts from the latest physics step.
    /// </summary>
    bool isTouchingSurface;
    OneVsOne oneVsOneManager;

    // Start is called before the first frame update
    void Start()
    {
        // Scene-wide lookups. Later code uses these objects without null checks, so each one must
        // exist in the scene.
        manager = FindObjectOfType<Manager>();
        globals = FindObjectOfType<Globals>();
        rb = GetComponent<Rigidbody2D>();
        raceEvents = FindObjectOfType<RaceEvents>();
        testApp = FindObjectOfType<TestApp>();
        terrainCreation = FindObjectOfType<TerrainCreation>();

        oneVsOneManager = FindObjectOfType<OneVsOne>();

        // Scans the direct children of the first child. If more than one is tagged redBumper, the
        // last one wins.
        foreach (Transform child in transform.GetChild(0))
        {
            if(child.transform.tag == "redBumper")
            {
                redBumperObject = child.gameObject;
            }
        }
        if(redBumperObject)
        {
            redBumperObject.SetActive(true);
        }
        tr = transform.GetChild(0).GetComponentInChildren<TrailRenderer>();

        Gradient gradient = new Gradient();
        // Both colour keys use the racer colour, and alpha fades from 0.8 at the head of the trail
        // to 0.1 at its tail.
        gradient.SetKeys(new GradientColorKey[] { new GradientColorKey(colorOfPlayer, 0.0f), new GradientColorKey(colorOfPlayer, 1.0f) }, new GradientAlphaKey[] { new GradientAlphaKey(0.8f, 0.0f), new GradientAlphaKey(0.1f, 1.0f) });
        tr.colorGradient = gradient;
        scoreText.SetActive(false);
        biggerText.SetActive(false);
        if(gemsText)
        {
            gemsText.SetActive(false);
        }
        // The body starts kinematic, and forces added while it stays kinematic do not move it.
        rb.isKinematic = true;
        whiteSprite.SetActive(false);
        if(isControledByHuman)
        {
            // Example: level 0 gives 1, level 5 gives 1 - 5/11 ≈ 0.545, and level 11 gives 0. The
            // 11f divisor keeps this from becoming integer division.
            playerVentaja = 1 - (levelOfPlayer / 11f);
            //Instanciar el halo
            if (testApp.playerSpriteIsOn)
            {
                GameObject newHalo = Instantiate(haloPrefab, transform.GetChild(0).transform);
                newHalo.GetComponent<SpriteRenderer>().color = colorOfPlayer;
            }
        }
        SetRandomBlinkTime();
        squashedTimer = 1.5f;
        squashCounterForce = 1;
        happyEye.SetActive(false);
        normalEye.SetActive(true);
        ParticleSystem.MainModule sparkModule = playerSpark.main;
       
        // The spark colour is shifted from the racer colour in HSV. For example, h 0, s 0.8, v 0.5
        // becomes h 0.04, s 0.9, v 0.8.
        Color.RGBToHSV(colorOfPlayer, out float h, out float s, out float v);
        h += 0.04f;
        s += 0.1f;
        v += 0.3f;
        sparkModule.startColor = Color.HSVToRGB(h, s, v);
        sizeOfPlayer = transform.localScale;
        initialSizeOfPlayer = transform.localScale;
        // When the sprite flags are off, the racer's visuals are switched off. The human hides the
        // particle system under child 4 and a bot hides the one under child 3.
        if (isControledByHuman)
        {
            if(!testApp.playerSpriteIsOn)
            {
                transform.GetChild(0).GetComponent<SpriteRenderer>().enabled = false;
                transform.GetChild(0).GetChild(0).GetComponent<SpriteRenderer>().enabled = false;
                transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<SpriteRenderer>().enabled = false;
                transform.GetChild(0).GetChild(1).GetComponent<TrailRenderer>().enabled = false;
                transform.GetChild(0).GetChild(4).GetComponent<SpriteRenderer>().enabled = false;
                transform.GetChild(0).GetChild(6).GetComponent<SpriteRenderer>().enabled = false;
                transform.GetChild(0).GetChild(9).GetComponent<SpriteRenderer>().enabled = false;
                transform.GetChild(4).GetComponent<ParticleSystem>().gameObject.SetActive(false);
            }
        }
        else
        {
            if(!testApp.botSpritesAreOn)
            {
                transform.GetChild(0).GetComponent<SpriteRenderer>().enabled = false;
                transform.GetChild(0).GetChild(0).GetComponent<SpriteRenderer>().enabled = false;
                transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<SpriteRenderer>().enabled = false;
                transform.GetChild(0).GetChild(1).GetComponent<TrailRenderer>().enabled = false;
                transform.GetChild(0).GetChild(4).GetComponent<SpriteRenderer>().enabled = false;
                transform.GetChild(0).GetChild(6).GetComponent<SpriteRenderer>().enabled = false;
                transform.GetChild(0).GetChild(9).GetComponent<SpriteRenderer>().enabled = false;
                transform.GetChild(3).GetComponent<ParticleSystem>().gameObject.SetActive(false);
            }
        }
        // Must come after sizeOfPlayer is captured, because a starting boost adds to it.
        // initialSizeOfPlayer keeps the unboosted scale.
        CheckForBoost();
        vibration = PlayerPrefs.GetInt("vibration",0);
        for (int i = 0; i <  spritesToChangeColorList.Count; i++)
        {
            spritesToChangeColorList[i].color = colorOfPlayer;
        }
        flagAndName.transform.GetChild(0).GetComponent<TextMesh>().text = nameOfPlayer.ToString();
        // Name and flag show only above bots.
        if (isControledByHuman)
        {
            flagAndName.SetActive(false);
        }
        
        if (isControledByHuman)
        {
            flagAndName.SetActive(false);
        }
        else
        {
            flagAndName.SetActive(true);
        }
        gemsTimer = 1;

        // TerrainCreation decides whether name labels turn white for this track.
        if(terrainCreation.isLetterWhite)
        {
            flagAndName.transform.GetChild(0).GetComponent<TextMesh>().color = Color.white;
        }
    }

    // Update is called once per frame
    void Update()
    {
        // The blink pauses while the racer is happy. Example: with blinkTime 2, the child is
        // hidden from 1.75 s to 2 s and then a new delay of 2 to 7 s is drawn.
        if (!isHappy)
        {
            blinkTime -= Time.deltaTime;
            if (blinkTime < .25f)
            {
                transform.GetChild(0).GetChild(1).gameObject.SetActive(false);
            }
            if (blinkTime < 0)
            {
                transform.GetChild(0).GetChild(1).gameObject.SetActive(true);
                SetRandomBlinkTime();
            }
        }
        if (isHappy)
        {
            happyTimer -= Time.deltaTime;
            if (happyTimer <= 0)
            {
                isHappy = false;
                happyEye.SetActive(false);
                normalEye.SetActive(true);
            }
        }
        // In single mode every tap tries to jump. In one-vs-one split screen, the racer followed
        // by camera 1 jumps on taps in the upper half of the screen and the one followed by camera
        // 2 on taps in the lower half. Mouse y is measured from the bottom edge.
        if (Input.GetMouseButtonDown(0))
        {
            if (!globals.oneVsOneModeSelected)
            {
                JumpAction();
            }
            else
            {
                if (gameObject.GetComponent<PlayerMov>() == raceEvents.camerasList[1].GetComponentInParent<CameraMov>().player && Input.mousePosition.y > Screen.height / 2)
                {
                    JumpAction();
                }
                else if (gameObject.GetComponent<PlayerMov>() == raceEvents.camerasList[2].GetComponentInParent<CameraMov>().player)
                {
                    if (Input.mousePosition.y < Screen.height / 2)
                    {
                        JumpAction();
                    }
                }
            }
        }
        // When the squash time ends, the forward force is restored and the squash clip is played
        // backwards from its end to undo the flattening.
        if (playerIsSquashed)
        {
            squashedTimer -= Time.deltaTime;
            if (squashedTimer <= 0)
            {
                squashCounterForce = 1;
                playerIsSquashed = false;
                gameObject.transform.GetChild(0).GetComponent<Animation>()["Player_Squash"].time = gameObject.transform.GetChild(0).GetComponent<Animation>()["Player_Squash"].length;
                gameObject.transform.GetChild(0).GetComponent<Animation>()["Player_Squash"].speed = -1;
                gameObject.transform.GetChild(0).GetComponent<Animation>().Play("Player_Squash");
            }
        }
        // Moves at most 3 units per second of vector length. Example: growing by 0.4 on each axis
        // is about 0.69 units, so it takes roughly 0.23 s.
        transform.localScale = Vector3.MoveTowards(transform.localScale, sizeOfPlayer, 3 * Time.deltaTime);
        // Each gem raises the pickup pitch by 0.02. A streak of gems therefore climbs in pitch
        // until 1 s passes without one.
        if(isGettingGems)
        {
            gemsTimer -= Time.deltaTime;
            if(gemsTimer <=0)
            {
                gemsTimer = 1;
                coinCollectedSound.pitch = 1;
                isGettingGems = false;
            }
        }
        // Tilts the inner body to 25 degrees at 120 degrees per second. Returning to the default
        // rotation overrides this and turns back to 0 at 90 degrees per second.
        if(rotateToGetTheRamp)
        {
            transform.GetChild(0).GetChild(0).transform.rotation = Quaternion.RotateTowards(transform.GetChild(0).GetChild(0).transform.rotation, Quaternion.Euler(0, 0, 25), 120 * Time.deltaTime);
        }
        if(returnToDefaultRotation)
        {
            rotateToGetTheRamp = false;
            transform.GetChild(0).GetChild(0).transform.rotation = Quaternion.RotateTowards(transform.GetChild(0).GetChild(0).transform.rotation, Quaternion.Euler(0, 0, 0), 90 * Time.deltaTime);
        }

        if(hasBeenRepelled)
        {
            repellTimer -= Time.deltaTime;
            if(repellTimer <=0)
            {
                repellTimer = 1;
                hasBeenRepelled = false;
            }
        }

    }

    private void FixedUpdate()
    {
        if (!manager.raceHasFinished)
        {
            // Example: shared force 10, extraForce 0 and playerVentaja 0.5 give 10.5. While
            // squashed, the force applied below is 10.5 / 5 = 2.1.
            totalForce = raceEvents.force + extraForce + playerVentaja;
        }
        else
        {
            totalForce = 0;

        }
        rb.AddForce(Vector2.right * totalForce / squashCounterForce, ForceMode2D.Force);
        // A racer counts as on the floor whenever its vertical speed is under 0.2 while it touches
        // something once the race has started, and this also re-arms both jumps. The speed also
        // passes zero at the top of a jump, where nothing is touched. Before the start it never
        // counts as grounded, so taps do nothing.
        if (Mathf.Abs(rb.velocity.y) < .2f && isTouchingSurface && manager.raceHasStarted)
        {
            isInFloor = true;
            hasDoubleJumped = false;
            hasJumped = false;
        }
        else
        {
            isInFloor = false;
        }
        // The collision messages of this physics step set it again.
        isTouchingSurface = false;
        
        // The tail animation plays at normal speed at 7 units per second of horizontal speed,
        // faster above that and slower below. After the finish it idles at 0.1.
        if(tail.activeSelf)
        {
            if (!manager.raceHasFinished)
            {
                tail.GetComponent<Animation>()["TailMov"].speed = rb.velocity.x / 7;
            }
            else
            {
                tail.GetComponent<Animation>()["TailMov"].speed = .1f;
            }
        }
    }

    /// <summary>
    /// Only the human racer responds. On the floor it makes the first jump, scaled down while
    /// squashed, and in the air it hands off to DoubleJump. Inside a perfect zone the tap gives a
    /// forward boost instead of a jump, and AddTheBoost itself limits how often that boost applies.
    /// </summary>
    public void JumpAction()
    {
        if(isControledByHuman && !manager.raceHasFinished && !isOnPerfectZone)
        {
            if (isInFloor)
            {
                // Clears any tilt of the root so the impulse goes straight up.
                transform.rotation = Quaternion.Euler(0, 0, 0);
                jumpSound.Play();
                rb.AddForce(Vector2.up * jumpForce / squashCounterForce, ForceMode2D.Impulse);
                isInFloor = false;
                hasJumped = true;
            }
            else
            {
                DoubleJump();
            }
        }
        else if(isControledByHuman && !manager.raceHasFinished && isOnPerfectZone)
        {
            AddTheBoost(50, 0, false);
            GetComponent<PlayerMov>().perfectText.SetActive(true);
            GetComponent<PlayerMov>().perfectText.GetComponent<Animation>().Play();
            perfectJump.Play();
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        // Only the human racer's camera triggers change the shared force and camera. A trigger
        // marked as the finish also ends the race.
        if (other.tag == "changeCameraTrigger" && isControledByHuman)
        {
            raceEvents.cameraRotation = other.GetComponent<ChangeCameraTrigger>().rotation;
            raceEvents.force = other.GetComponent<ChangeCameraTrigger>().force;
            raceEvents.isSpecial = other.GetComponent<ChangeCameraTrigger>().aSpecialRotation;
            if (other.GetComponent<ChangeCameraTrigger>().finishRace && isControledByHuman)
            {
                manager.HasFinished();
            }
        }
        // The tagged collider sits two levels below the other racer's root. This racer may be the
        // one squashed, and if it has double jumped the other racer is passed as the one on top
        // for the repel check.
        if (other.tag == "bottomCollider")
        {
            CheckIfHasBeenSquashed(other.transform.parent.parent.gameObject);
            if(hasDoubleJumped)
            {
                CheckIfHasBeenRepelled(other.transform.parent.parent.gameObject, this.gameObject);
            }
        }
        if (other.tag == "redBumper")
        {
            other.GetComponent<Animation>().Play();
            redBumperSound.Play();
        }
        // Any racer entering the start ramp gets a 25 forward impulse and starts tilting. The
        // human also hides its ramp signal and puts the camera into flying mode.
        if (other.tag == "startRamp")
        {
            if (isControledByHuman)
            {
                if (!globals.oneVsOneModeSelected)
                {
                    manager.rampIcon.SetActive(false);
                }
                else
                {
                    oneVsOneManager.ShowOneRampSignal(this.gameObject, false);
                }
                    raceEvents.isFlying = true;
            }
            rotateToGetTheRamp = true;
            rb.AddForce(Vector2.right * 25, ForceMode2D.Impulse);
        }
        if (other.tag == "miniramp")
        {
            rb.AddForce(Vector2.right * 10, ForceMode2D.Impulse);
        }
        // Marking the racer as airborne after a jump lets a tap right after the ramp count as a
        // double jump. The tilt is undone until the next ground contact.
        if(other.tag == "finishRamp")
        {
            hasFinishedRamp = true;
            isInFloor = false;
            hasJumped = true;
            returnToDefaultRotation = true;
        }
        if (other.tag == "rampNotice" && isControledByHuman)
        {
            if(!globals.oneVsOneModeSelected)
            {
                manager.rampIcon.SetActive(true);
            }
            else
            {
                oneVsOneManager.ShowOneRampSignal(this.gameObject, true);
            }
        }
        // Disabling the collider makes each gem count once, for whichever racer reaches it first.
        // Only the human racer adds to the gem total.
        if (other.tag == "diamond")
        {
            Debug.Log("Diamond");
            other.GetComponent<Animation>().Play();
            other.GetComponent<BoxCollider2D>().enabled = false;
            if (isControledByHuman)
            {
                if (!isGettingGems)
                {
                    isGettingGems = true;
                }
                gemsTimer = 1;
                coinCollectedSound.Play();
                coinCollectedSound.pitch += .02f;
                manager.gems += 1;
                GetComponent<PlayerMov>().gemsText.SetActive(true);
                GetComponent<PlayerMov>().gemsText.GetComponent<Animation>()["ScoreText"].time = 0;
                GetComponent<PlayerMov>().gemsText.GetComponent<Animation>().Play();
                GetComponent<PlayerMov>().gemsText.GetComponent<TextMesh>().text = "+1";
            }
        }
        // Any racer gets the bubble boost, a 60 forward and 10 upward impulse, while only the
        // human's camera zooms out.
        if (other.tag == "boostBubble")
        {
            AddTheBoost(60, 10, false);
            bubbleSound.Play();
            perfectJump.Play();
            if (isControledByHuman)
            {
                raceEvents.fastZoomOut();
            }
            other.GetComponent<Animation>().Play("BubbleBurst");
        }
        // The BoostBubble sits three levels above the bomb collider. The first racer to touch the
        // bomb sets it off without harm, and every later racer is knocked back hard, once until it
        // lands or its repel timer ends.
        if (other.tag == "bomb")
        {
            if(!other.transform.parent.parent.parent.GetComponent<BoostBubble>().hasExploded)
            {
                other.transform.parent.parent.parent.GetComponent<BoostBubble>().bombExplosionSound.Play();
                other.GetComponentInParent<Animation>().Play("Bomb_Obtained");
                other.transform.parent.parent.parent.GetComponent<BoostBubble>().hasExploded = true;
                other.transform.parent.parent.parent.GetComponent<BoostBubble>().playerThatExplodedTheBomb = this.gameObject;
            }
            else if(other.transform.parent.parent.parent.GetComponent<BoostBubble>().playerThatExplodedTheBomb != this.gameObject && !hasBeenRepelled)
            {
                RepellBackwards(this.gameObject, -80, 60);
                hasBeenRepelled = true;
                
            }
        }
        if (other.tag == "boulder")
        {
            BoulderHasHitPlayer();
        }

        
    }
    private void OnTriggerStay2D(Collider2D other)
    {
        // Stay, rather than enter, keeps the flag true for as long as the racer overlaps the zone.
        if(other.tag == "perfectTrigger")
        {
            isOnPerfectZone = true;
        }
    }
    private void OnTriggerExit2D(Collider2D other)
    {
        if (other.tag == "perfectTrigger")
        {
            isOnPerfectZone = false;
        }
    }
    /// <summary>
    /// Contacts here also count toward grounding in the next FixedUpdate.
    /// </summary>
    private void OnCollisionEnter2D(Collision2D other)
    {
        isTouchingSurface = true;
        if(other.gameObject.tag == "Player")
        {
            whiteSprite.SetActive(true);
            whiteSprite.GetComponent<Animation>().Play();
            redBumperSound.Play();
            if (true)
            {
                // The burst is parented to this racer and placed at the first contact point. The
                // spark plays only when the other racer is behind this one.
                GameObject newBump = Instantiate(bumpParticlePrefab, transform);
                newBump.transform.position = other.contacts[0].point;
                ParticleSystem newParticle = newBump.GetComponent<ParticleSystem>();
                ParticleSystem.MainModule impactMain = newParticle.main;

                
                Color.RGBToHSV(colorOfPlayer, out float h, out float s, out float v);
                s -= 0.05f;
                impactMain.startColor = Color.HSVToRGB(h, s, v);
                if (other.transform.position.x < transform.position.x)
                {
                    playerSpark.Play();
                }
            }
            // This racer is passed as the one on top.
            CheckIfHasBeenRepelled(gameObject, other.gameObject);
        }


        // This particle is not parented, so it stays where the racer touched down. Landing also
        // clears the ramp tilt, the flying camera for the human, and any repel state.
        if (other.gameObject.tag == "ground")
        {
                GameObject smallImpactParticle = Instantiate(smallBumpParticlePrefab);
            smallImpactParticle.transform.position = other.contacts[0].point;
            ParticleSystem smallNewParticle = smallImpactParticle.GetComponent<ParticleSystem>();
            ParticleSystem.MainModule smallImpactMain = smallNewParticle.main;

            Color.RGBToHSV(colorOfPlayer, out float h, out float s, out float v);
            s -= 0.05f;
            smallImpactMain.startColor = Color.HSVToRGB(h, s, v);
            transform.GetChild(0).transform.localRotation = Quaternion.Euler(0, 0, 0);
            if (hasFinishedRamp && isControledByHuman)
            {
                hasFinishedRamp = false;
                raceEvents.isFlying = false;
            }
            if(returnToDefaultRotation)
            {
                returnToDefaultRotation = false;
            }
            hasBeenRepelled = false;
        }
    }

    private void OnCollisionStay2D(Collision2D other)
    {
        isTouchingSurface = true;
        // While resting on top of another racer, this one is pushed back by a force of 20 in every
        // physics step.
        if (other.gameObject.tag == "Player")
        {
            if(gameObject.transform.position.y > other.gameObject.transform.position.y)
            {
                rb.AddForce(Vector2.right * -20, ForceMode2D.Force);
            }
            
        }
    }

    public void SetRandomBlinkTime()
    {
        // The float overload includes both ends, so the delay falls between 2 and 7 s.
        blinkTime = Random.Range(2f, 7f);
    }

    /// <summary>
    /// Needs an airborne racer that has made its first jump, has not yet double jumped and is not
    /// squashed. Vertical speed is zeroed first so the second jump reaches the same height whether
    /// rising or falling. A small forward kick and a forward spin follow.
    /// </summary>
    public void DoubleJump()
    {
        if (!isInFloor && !hasDoubleJumped && hasJumped && !playerIsSquashed)
        {
            jumpSound.Play();
            hasDoubleJumped = true;
            rb.velocity = new Vector3(rb.velocity.x, 0, 0);
            rb.AddForce(Vector2.up * jumpForce, ForceMode2D.Impulse);
            rb.AddForce(Vector2.right * 3, ForceMode2D.Impulse);
            gameObject.transform.GetChild(0).GetComponent<Animation>()["Player_Rotation"].speed = 1;
            gameObject.transform.GetChild(0).GetComponent<Animation>()["Player_Rotation"].time = 0;
            gameObject.transform.GetChild(0).GetComponent<Animation>().Play();
            

        }
    }

    /// <summary>
    /// This racer is the one that may be squashed. Because &amp;&amp; binds tighter than ||, the
    /// test reads as not squashed and either grounded or below y -0.95. The other racer must be
    /// airborne and at least 1 unit higher. Example: this at -1.2 and the other at 0 differ by 1.2,
    /// so the squash happens. The winner is pushed forward, grows by 0.4 on each axis and gains 0.3
    /// playerVentaja, and gems go to it only if it is the human.
    /// </summary>
    public void CheckIfHasBeenSquashed(GameObject otherPlayer)
    {
        if (isInFloor && !playerIsSquashed || transform.position.y < -.95f && !playerIsSquashed )
        {
            if (otherPlayer.transform.position.y > transform.position.y)
            {
                if (!otherPlayer.GetComponent<PlayerMov>().isInFloor)
                {
                    if(otherPlayer.transform.position.y - transform.position.y >= 1)
                    {
                        Squash();
                        otherPlayer.GetComponent<PlayerMov>().rb.AddForce(Vector2.right * 20, ForceMode2D.Impulse);
                        rb.AddForce(Vector2.right * -10, ForceMode2D.Impulse);
                        if (otherPlayer.GetComponent<PlayerMov>().isControledByHuman)
                        {
                            otherPlayer.GetComponent<PlayerMov>().gemsText.SetActive(true);
                            otherPlayer.GetComponent<PlayerMov>().gemsText.GetComponent<Animation>().Play();
                            otherPlayer.GetComponent<PlayerMov>().gemsText.GetComponent<TextMesh>().text = "+10";
                            otherPlayer.GetComponent<PlayerMov>().biggerText.SetActive(true);
                            otherPlayer.GetComponent<PlayerMov>().biggerText.GetComponent<Animation>().Play();
                            manager.gems += 10;
                            Camera.main.GetComponent<Animation>().Play();
                            raceEvents.zoomOutCamera += .5f;
                        }
                        otherPlayer.GetComponent<PlayerMov>().sizeOfPlayer += new Vector3(.4f, 0.4f, 0.4f);
                        otherPlayer.GetComponent<PlayerMov>().playerVentaja += .3f;
                        otherPlayer.GetComponent<PlayerMov>().reflectionOfPlayer.differenceInSize += 0.08f;
                    }

                }
            }
        }
    }
    /// <summary>
    /// Both racers must be airborne, neither squashed or already repelled, the top one unboosted
    /// and at least 1 unit higher. Then the top racer is knocked back and up. If the bottom racer
    /// is the human, it earns 10 gems and the defense text.
    /// </summary>
    void CheckIfHasBeenRepelled(GameObject playerOnTop, GameObject playerOnBottom)
    {
        if(!playerOnTop.GetComponent< PlayerMov>().isInFloor && !playerOnTop.GetComponent<PlayerMov>().playerIsSquashed && !playerOnTop.GetComponent<PlayerMov>().boostIsActive)
        {
            if (!playerOnBottom.GetComponent<PlayerMov>().playerIsSquashed && !playerOnTop.GetComponent<PlayerMov>().hasBeenRepelled && !playerOnBottom.GetComponent<PlayerMov>().hasBeenRepelled)
            {
                if (!playerOnBottom.GetComponent<PlayerMov>().isInFloor)
                {
                    if (playerOnTop.transform.position.y - playerOnBottom.transform.position.y >= 1)
                    {
                        playerOnTop.GetComponent<PlayerMov>().hasBeenRepelled = true;
                        RepellBackwards(playerOnTop, -35, 30);
                        if (playerOnBottom.GetComponent<PlayerMov>().isControledByHuman)
                        {
                            playerOnBottom.GetComponent<PlayerMov>().gemsText.SetActive(true);
                            playerOnBottom.GetComponent<PlayerMov>().gemsText.GetComponent<Animation>().Play();
                            playerOnBottom.GetComponent<PlayerMov>().gemsText.GetComponent<TextMesh>().text = "+10";
                            manager.gems += 10;
                            playerOnBottom.GetComponent<PlayerMov>().defenseText.SetActive(true);
                            playerOnBottom.GetComponent<PlayerMov>().defenseText.GetComponent<Animation>().Play();
                        }

                    }

                }
            }
        }
    }

    /// <summary>
    /// The int overload excludes the maximum, so any list entry can be picked, and the list needs
    /// at least one entry. For 2.5 s the forward force is cut to a fifth.
    /// </summary>
    void Squash()
    {
        int randomSound = Random.Range(0, squashSoundList.Count);
        squashSoundList[randomSound].Play();
        playerIsSquashed = true;
        
        squashCounterForce = 5;
        squashedTimer = 2.5f;
        gameObject.transform.GetChild(0).GetComponent<Animation>()["Player_Squash"].time = 0;
        gameObject.transform.GetChild(0).GetComponent<Animation>()["Player_Squash"].speed = 1;
        gameObject.transform.GetChild(0).GetComponent<Animation>().Play("Player_Squash");

    }

    /// <summary>
    /// The rotation clip is played backwards from its end, giving the opposite spin to the one a
    /// double jump plays.
    /// </summary>
    void RepellBackwards(GameObject repelledPlayer, float forceX, float forceY)
    {
        repelledPlayer.GetComponent<PlayerMov>().rb.AddForce(new Vector2(forceX, forceY), ForceMode2D.Impulse);
        repelledPlayer.transform.GetChild(0).GetComponent<Animation>()["Player_Rotation"].time = repelledPlayer.transform.GetChild(0).GetComponent<Animation>()["Player_Rotation"].length;
        repelledPlayer.transform.GetChild(0).GetComponent<Animation>()["Player_Rotation"].speed = -1;
        repelledPlayer.transform.GetChild(0).GetComponent<Animation>().Play();
    }

    /// <summary>
    /// A grounded racer is squashed, while an airborne one only gets a small knock back. A racer
    /// already squashed is left alone.
    /// </summary>
    void BoulderHasHitPlayer()
    {
        if (isInFloor && !playerIsSquashed)
        {
            Squash();
        }else if (!isInFloor & !playerIsSquashed)
        {
            RepellBackwards(this.gameObject, -10, 10);
        }
    }


    /// <summary>
    /// Swaps the eye objects and pauses blinking until Update counts the time down and swaps them
    /// back.
    /// </summary>
    public void PlayerIsHappy(float time)
    {
        isHappy = true;
        happyTimer = time;
        normalEye.SetActive(false);
        happyEye.SetActive(true);

    }

    /// <summary>
    /// Bots only. Random.Range(0, 15) gives 0 to 14, so 2 of the 15 values grant the boost, about
    /// 13%. CheckForBoost reads this flag only in Start, so setting it afterwards has no visible
    /// effect.
    /// </summary>
    public void SetIfTheyHaveInitialBoost()
    {
        if(!isControledByHuman)
        {
            int randomBoost = Random.Range(0, 15);
            if(randomBoost <2)
            {
                hasStartingBoost = true;
            }
        }
    }

    /// <summary>
    /// A boosted racer starts 1 unit larger on each axis with 0.6 more playerVentaja, and children
    /// 7 and 8 show the effect. Otherwise both are switched off so no effect shows.
    /// </summary>
    void CheckForBoost()
    {
        if(hasStartingBoost)
        {
            ///Augmentar la mida i la velocitat abans d'iniciar el joc
            ///Activar els particles
            ///Efecte de camera
            GetComponent<PlayerMov>().sizeOfPlayer += new Vector3(1, 1, 1);
            GetComponent<PlayerMov>().playerVentaja += .6f;
            transform.GetChild(7).gameObject.SetActive(true);
            transform.GetChild(7).GetComponent<ParticleSystem>().Play();
            transform.GetChild(8).gameObject.SetActive(true);
            if (isControledByHuman)
            {
                raceEvents.zoomOutCamera +=1.5f;
            }
        }
        else
        {
            transform.GetChild(7).gameObject.SetActive(false);
            transform.GetChild(8).gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Timeline after a boost: colliders back at 0.5 s, particles stopped at 2 s, and effects
    /// hidden with both boost flags cleared at 4 s, after which a new boost can apply.
    /// </summary>
    IEnumerator ReturnColliders()
    {
        yield return new WaitForSeconds(.5f);
        transform.GetChild(0).GetChild(3).GetComponent<BoxCollider2D>().enabled = true;
        transform.GetChild(0).GetChild(4).GetComponent<BoxCollider2D>().enabled = true;
        yield return new WaitForSeconds(1.5f);
       transform.GetChild(8).GetComponent<ParticleSystem>().Stop();
        transform.GetChild(7).GetComponent<ParticleSystem>().Stop();
        
        yield return new WaitForSeconds(2);
        transform.GetChild(8).gameObject.SetActive(false);
        transform.GetChild(7).gameObject.SetActive(false);
        boostHasBeenAdded = false;
        boostIsActive = false;
    }
    /// <summary>
    /// boostIsActive is set even when the boost is ignored, and that flag shields the racer from
    /// being repelled from above. Only the first call in each 4 s window applies the impulses and
    /// starts the coroutine. Disabled colliders come back after 0.5 s.
    /// </summary>
    public void AddTheBoost(float rightForce, float upForce,bool removeColliders)
    {
        boostIsActive = true;
        if (!boostHasBeenAdded)
        {
            if(isControledByHuman)
            {
                perfectJump.Play();
            }
            if (removeColliders)
            {
                transform.GetChild(0).GetChild(3).GetComponent<BoxCollider2D>().enabled = false;
                transform.GetChild(0).GetChild(4).GetComponent<BoxCollider2D>().enabled = false;
            }
            transform.GetChild(8).gameObject.SetActive(true);
            transform.GetChild(8).GetComponent<ParticleSystem>().Play();
            transform.GetChild(7).gameObject.SetActive(true);
            transform.GetChild(7).GetComponent<ParticleSystem>().Play();
            transform.GetChild(9).GetComponent<ParticleSystem>().Play();
            rb.AddForce(Vector2.right * rightForce, ForceMode2D.Impulse);
            rb.AddForce(Vector2.up * upForce, ForceMode2D.Impulse);
            hasJumped = true;
            boostHasBeenAdded = true;
            StartCoroutine("ReturnColliders");
        }
    }

    /// <summary>
    /// After one second, clears the flag that turns the inner body back to 0 degrees.
    /// </summary>
    IEnumerator RemoveRotation()
    {
        yield return new WaitForSeconds(1);
        returnToDefaultRotation = false;
    }
}
