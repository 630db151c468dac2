/*
 * Fires the single-mode player's bubble and keeps a two-slot queue: a loaded bubble shown on this
 * object and a next bubble shown on the scene object named NextBall. Start fills both slots at
 * random. Each Shoot launches the loaded bubble toward the pointer and tags it with the colour
 * state for its index. It then moves the next bubble into the loaded slot and draws a new next
 * one. No shot is taken once GameManager reports game over.
 */
using UnityEngine;

public class ShooterManager : MonoBehaviour
{
    public Transform spawnPoint;
    public GameObject ball;
    [SerializeField]
    private Sprite[] sprites = new Sprite[7];
    /// <summary>
    /// Indices 0 to 6 into sprites, each kept in step with the sprite held in the same slot.
    /// </summary>
    private int currentBubbleIndex;
    private int nextBubbleIndex;
    private Sprite nextBallSprite;
    private Sprite currentBallSprite;
    private GameObject nextBall;

    private GameManager gameManager;

    void Start()
    {
        nextBall = GameObject.Find("NextBall");
        gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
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
    }

    void Update()
    {
        
    }

    public void Shoot()
    {
        if (!gameManager.IsGameOver)
        {
            this.GetComponent<AudioSource>().Play();
            gameManager.shots++;
            // Flattened to the scene's plane, as the pointer comes at the camera's depth, and
            // normalised so launch speed does not depend on how far away the pointer is. A pointer
            // exactly on the shooter gives a zero vector and no force.
            Vector3 direction = Camera.main.ScreenToWorldPoint(Input.mousePosition) - this.transform.position;
            direction.z = 0;
            direction.Normalize();

            float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
            // Subtracting 90 turns the shooter's up axis toward the aim: a pointer straight above
            // gives angle 90 and rotation 0, and one straight to the right gives angle 0 and
            // rotation -90.
            this.transform.rotation = Quaternion.Euler(0, 0, angle - 90);

            GameObject go = Instantiate(ball, spawnPoint.position, spawnPoint.rotation) as GameObject;
            go.GetComponent<SpriteRenderer>().sprite = currentBallSprite;
            // Because the direction has unit length, the push always has size 4500 and is applied
            // once to the new bubble's body.
            go.GetComponent<Rigidbody2D>().AddForce(direction * 4500.0f);
            go.GetComponent<BubbleMechanics>().isShooted = true;

            // An index outside 0 to 6 sets no state and leaves whatever the prefab holds.
            if (currentBubbleIndex == 0)
            {
                go.GetComponent<BubbleMechanics>().currentBubbleState = BubbleMechanics.BubbleState.Blue;
            }
            else if (currentBubbleIndex == 1)
            {
                go.GetComponent<BubbleMechanics>().currentBubbleState = BubbleMechanics.BubbleState.Cyan;
            }
            else if (currentBubbleIndex == 2)
            {
                go.GetComponent<BubbleMechanics>().currentBubbleState = BubbleMechanics.BubbleState.Gray;
            }
            else if (currentBubbleIndex == 3)
            {
                go.GetComponent<BubbleMechanics>().currentBubbleState = BubbleMechanics.BubbleState.Green;
            }
            else if (currentBubbleIndex == 4)
            {
                go.GetComponent<BubbleMechanics>().currentBubbleState = BubbleMechanics.BubbleState.Orange;
            }
            else if (currentBubbleIndex == 5)
            {
                go.GetComponent<BubbleMechanics>().currentBubbleState = BubbleMechanics.BubbleState.Purple;
            }
            else if (currentBubbleIndex == 6)
            {
                go.GetComponent<BubbleMechanics>().currentBubbleState = BubbleMechanics.BubbleState.Red;
            }

            // The queue advances: the next sprite becomes the loaded one, a fresh next sprite is
            // drawn, and both renderers are refreshed. The indices below move the same way, and
            // nextBubbleIndex is replaced only after currentBubbleIndex has taken its old value.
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
}
