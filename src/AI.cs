/*
 * Drives a computer-controlled racer. Once the race has started, a countdown with a random delay
 * fires a jump when the racer stands on the floor outside the perfect zone; inside that zone it
 * calls the PlayerMov boost instead. After a jump, one chance in three arms a second, shorter
 * countdown that then tries a double jump. FixedUpdate works out floor contact from vertical speed
 * and the collision callbacks. Jump and DoubleJump check those flags before pushing the
 * Rigidbody2D.
 */
using UnityEngine;

public class AI : MonoBehaviour
{
    private Manager manager;
    private Globals globals;
    public float jumpForce;

    private Rigidbody2D rb;
    private bool isInFloor;
    /// <summary>
    /// Seconds until the next jump attempt. It counts down only after raceHasStarted, and
    /// RandomTimer refills it after each jump.
    /// </summary>
    public float timer;
    private float doubleJumpTimer;
    /// <summary>
    /// Armed after a jump one time in three; while it is set, doubleJumpTimer counts down toward
    /// the double jump.
    /// </summary>
    bool doADoubleJump;

    public AudioSource jumpSound;
    /// <summary>
    /// hasJumped and hasDoubleJumped gate DoubleJump, and FixedUpdate clears both whenever it finds
    /// the racer on the floor.
    /// </summary>
    bool hasJumped;
    bool hasDoubleJumped;
    bool isTouchingSurface;

    void Start()
    {

        rb = GetComponent<Rigidbody2D>();
        manager = FindObjectOfType<Manager>();
        globals = FindObjectOfType<Globals>();
        // Both delays are drawn here, but timer only starts counting once the race begins, so the
        // first jump comes that many seconds after the start.
        RandomTimer();
        RandomDoubleTimer();
        isInFloor = false;

    }

    // Update is called once per frame
    void Update()
    {
        if (manager.raceHasStarted)
        {
            timer -= Time.deltaTime;

        }

        if (doADoubleJump)
        {
            // The timer only decreases while armed, so it can only drop below zero for an armed
            // double jump.
            doubleJumpTimer -= Time.deltaTime;

        }

        if (timer < 0)
        {
            if (isInFloor && !GetComponent<PlayerMov>().isOnPerfectZone)
            {
                Jump();
                // Random.Range with int bounds excludes the upper bound, so rand is 0, 1 or 2 and
                // a double jump is armed one time in three.
                int rand = GetIfDoubleJump();

                if (rand == 0)
                {
                    doADoubleJump = true;
                }

                RandomTimer();
            }
            else if (isInFloor && GetComponent<PlayerMov>().isOnPerfectZone)
            {
                // RandomTimer is not called here, so timer stays negative and this boost call
                // repeats every frame while the racer stays on the floor in the zone.
                GetComponent<PlayerMov>().AddTheBoost(30, 0, false);
            }


        }

        if (doubleJumpTimer < 0)
        {
            doADoubleJump = false;
            // DoubleJump rechecks its own conditions, so if the racer has landed by now the armed
            // double jump does nothing and only the delay is redrawn.
            DoubleJump();
            RandomDoubleTimer();
        }






    }

    void FixedUpdate()
    {

        // Near-zero vertical speed while touching something counts as standing on the ground, and
        // it also clears both jump flags. Touching is needed because the speed passes zero at the
        // top of a jump too.
        if (Mathf.Abs(rb.velocity.y) < 0.1f && isTouchingSurface && manager.raceHasStarted)
        {
            isInFloor = true;
            hasJumped = false;
            hasDoubleJumped = false;
        }
        else
        {
            isInFloor = false;
        }
        // The collision messages of this physics step set it again.
        isTouchingSurface = false;




    }


    void OnCollisionEnter2D(Collision2D other)
    {
        isTouchingSurface = true;
    }

    void OnCollisionStay2D(Collision2D other)
    {
        isTouchingSurface = true;
    }

    public void Jump()
    {// We have to make the pLayer jump, but a little differently that we do normally
        if (!manager.raceHasFinished && manager.raceHasStarted)
        {
            jumpSound.Play();
            // Dividing by squashCounterForce scales the jump down, for example jumpForce 10 with a
            // factor of 2 gives an impulse of 5.
            rb.AddForce(Vector2.up * jumpForce / gameObject.GetComponent<PlayerMov>().squashCounterForce, ForceMode2D.Impulse);
            isInFloor = false;
            hasJumped = true;


        }

    }




    public void DoubleJump()
    {
        if (!isInFloor && !hasDoubleJumped && hasJumped && !gameObject.GetComponent<PlayerMov>().playerIsSquashed)
        {
            jumpSound.Play();
            hasDoubleJumped = true;
            // Zeroing vertical speed first makes the double jump the same height whether the racer
            // is rising or falling.
            rb.velocity = new Vector3(rb.velocity.x, 0, 0);
            rb.AddForce(Vector2.up * jumpForce, ForceMode2D.Impulse);
            rb.AddForce(Vector2.right * 3, ForceMode2D.Impulse);

            hasDoubleJumped = true;

            gameObject.transform.GetChild(0).GetComponent<Animation>().Play();

        }

    }

    public void RandomTimer()
    {
        float referenceNumber = 0f;
        float rndNumber = 0f;

        // referenceNumber is zero, so the delay is 1 to 8 seconds before race 5, 0.5 to 7 before
        // race 15, and 0.5 to 6 after that.
        if (globals.numberOfRace < 5)
        {
            rndNumber = Random.Range(1f + referenceNumber, 8f + referenceNumber);
        }
        else if (globals.numberOfRace < 15)
        {
            rndNumber = Random.Range(0.5f + referenceNumber, 7f + referenceNumber);
        }
        else
        {
            rndNumber = Random.Range(0.5f + referenceNumber, 6f + referenceNumber);

        }
        timer = rndNumber;
    }

    int GetIfDoubleJump()
    {
        return Random.Range(0, 3);
    }

    private void RandomDoubleTimer()
    {
        doubleJumpTimer = Random.Range(0.2f, 1.2f);
    }
}
