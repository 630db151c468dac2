/*
 * Runs one dual-game shooter, either for the player or driven by the CPU, with a loaded-and-next
 * bubble queue whose next slot is the public nextBall object. The player path aims at the pointer
 * through ShootPlayer. The CPU path fires from Update at a random point, then blocks itself until
 * the ShootingDelayCPU coroutine waits 0.5 to 1 second and reopens it. Both paths end in Shoot,
 * which launches the bubble, marks its side and advances the queue.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ShooterManager2 : MonoBehaviour
{
    public enum ShooterType { Player, CPU}
    public ShooterType shooterType;
    public Transform spawnPoint;
    public GameObject ball;
    public GameObject nextBall;
    [SerializeField]
    private Sprite[] sprites = new Sprite[7];
    private int currentBubbleIndex;
    private int nextBubbleIndex;
    private Sprite nextBallSprite;
    private Sprite currentBallSprite;
    private DualGameManager gameManager;
    /// <summary>
    /// Seconds the CPU waits after its latest shot; it is redrawn after each wait.
    /// </summary>
    private float randomTime;
    /// <summary>
    /// Gate for CPU firing: true lets Update shoot on the next allowed frame, and it stays false
    /// while a delay runs.
    /// </summary>
    private bool isCpuShoot = true;

    void Start()
    {
        gameManager = GameObject.Find("DualGameManager").GetComponent<DualGameManager>();
        // Integer Random.Range excludes its upper bound, so this gives 0 to 6.
        int randomSprite = Random.Range(0, 7);
        while (randomSprite < 0 || randomSprite > 6)
        {
            randomSprite = Random.Range(0, 7);
        }
        nextBallSprite = sprites[randomSprite];
        nextBubbleIndex = randomSprite;
        // This gives 0 to 7, and a 7 is redrawn from 0 to 6, so the first loaded bubble can be any
        // index from 0 to 6.
        randomSprite = Random.Range(0, 8);
        while (randomSprite < 0 || randomSprite > 6)
        {
            randomSprite = Random.Range(0, 7);
        }
        currentBallSprite = sprites[randomSprite];
        currentBubbleIndex = randomSprite;
        nextBall.GetComponent<SpriteRenderer>().sprite = nextBallSprite;
        this.GetComponent<SpriteRenderer>().sprite = currentBallSprite;
        randomTime = Random.Range(0.5f, 1f);
        isCpuShoot = true;
    }

    void Update()
    {
        // Start sets isCpuShoot, so a CPU shooter fires on its first running frame. A pause or
        // game over only holds the shot back, and the flag stays set until it can fire.
        if (shooterType == ShooterType.CPU && isCpuShoot && !gameManager.IsGameOver && !gameManager.isPause)
        {
            this.GetComponent<AudioSource>().Play();
            // Shoot keeps only the direction to this point, so the CPU aims anywhere in the
            // world-space box x 0 to 5, y -1.1 to 2.2.
            Vector3 randomPos = new Vector3(Random.Range(0f, 5f), Random.Range(-1.1f, 2.2f), 0.0f);
            Shoot(randomPos);
            // The flag is cleared before the delay starts so no later frame can fire during the
            // wait. The coroutine is started by its name string, so it must keep the name
            // ShootingDelayCPU.
            isCpuShoot = false;
            StartCoroutine("ShootingDelayCPU");
        }
    }

    /// <summary>
    /// Ignored on a CPU shooter and after game over; otherwise it aims at the pointer's world
    /// position.
    /// </summary>
    public void ShootPlayer()
    {
        if(!gameManager.IsGameOver)
        {
            if(shooterType== ShooterType.Player)
            {
                Shoot(Camera.main.ScreenToWorldPoint(Input.mousePosition));
                this.GetComponent<AudioSource>().Play();
            }
        }
    }

    IEnumerator ShootingDelayCPU()
    {
        yield return new WaitForSeconds(randomTime);
        // The next delay is drawn before the gate reopens, so each CPU shot is followed by a fresh
        // wait.
        randomTime = Random.Range(0.5f, 1f);
        isCpuShoot = true;
    }

    /// <summary>
    /// targetPos is a world point to aim at. Only its direction from the shooter in the scene's plane
    /// matters, because its depth is dropped and the vector is normalised.
    /// </summary>
    public void Shoot(Vector3 targetPos)
    {
        Vector3 direction = targetPos - this.transform.position;
        direction.z = 0;
        direction.Normalize();
        Debug.Log(direction);
        float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
        this.transform.rotation = Quaternion.Euler(0, 0, angle - 90);

        GameObject go = Instantiate(ball, spawnPoint.position, spawnPoint.rotation) as GameObject;
        go.GetComponent<SpriteRenderer>().sprite = currentBallSprite;
        // Because the direction has unit length, the push always has size 5500.
        go.GetComponent<Rigidbody2D>().AddForce(direction * 5500.0f);
        go.GetComponent<BubbleMechanics2>().isShooted = true;
        // The bubble records which side fired it, taken from shooterType.
        if(shooterType== ShooterType.CPU)
        {
            go.GetComponent<BubbleMechanics2>().isCpu = true;
        }
        else
        {
            go.GetComponent<BubbleMechanics2>().isCpu = false;
        }
        // Index 0 to 6 picks the state matching the sprites order; any other index leaves the
        // prefab's state.
        if (currentBubbleIndex == 0)
        {
            go.GetComponent<BubbleMechanics2>().currentBubbleState = BubbleMechanics2.BubbleState2.Blue;
        }
        else if (currentBubbleIndex == 1)
        {
            go.GetComponent<BubbleMechanics2>().currentBubbleState = BubbleMechanics2.BubbleState2.Cyan;
        }
        else if (currentBubbleIndex == 2)
        {
            go.GetComponent<BubbleMechanics2>().currentBubbleState = BubbleMechanics2.BubbleState2.Gray;
        }
        else if (currentBubbleIndex == 3)
        {
            go.GetComponent<BubbleMechanics2>().currentBubbleState = BubbleMechanics2.BubbleState2.Green;
        }
        else if (currentBubbleIndex == 4)
        {
            go.GetComponent<BubbleMechanics2>().currentBubbleState = BubbleMechanics2.BubbleState2.Orange;
        }
        else if (currentBubbleIndex == 5)
        {
            go.GetComponent<BubbleMechanics2>().currentBubbleState = BubbleMechanics2.BubbleState2.Purple;
        }
        else if (currentBubbleIndex == 6)
        {
            go.GetComponent<BubbleMechanics2>().currentBubbleState = BubbleMechanics2.BubbleState2.Red;
        }

        // The next sprite becomes the loaded one and a new next is drawn. nextBubbleIndex is
        // overwritten only after currentBubbleIndex has copied it, so sprite and index stay
        // paired.
        currentBallSprite = nextBallSprite;
        int randSprite = Random.Range(0, 7);
        while (randSprite < 0 || randSprite > 6)
        {
            randSprite = Random.Range(0, 7);
        }
        nextBallSprite = sprites[randSprite];
        nextBall.GetComponent<SpriteRenderer>().sprite = nextBallSprite;
        this.GetComponent<SpriteRenderer>().sprite = currentBallSprite;
        currentBubbleIndex = nextBubbleIndex;
        nextBubbleIndex = randSprite;
    }
}
