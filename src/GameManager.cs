using UnityEngine;

public class GameManager : MonoBehaviour
{
    [SerializeField]    private Vector2 initialBubbleSpawn;

    [SerializeField]
    private Sprite[] sprites = new Sprite[7];

    [SerializeField]
    private int maxRows;
    public GameObject ball;
    public GameObject destroyParticleEffect;

    public int shots;

    private float rad;

    public bool isPause;
    bool isGameOver;

    bool isLastIsOdd;

    Animator gameOverAnimator;
    Animator pauseani;

    // Use this for initialization
    void Start()
    {
        isPause = false;
        isGameOver = false;
        // BubbleMechanics snaps and links with the full collider radius, so the grid is spaced by
        // it too: neighbours sit 2 * rad apart.
        rad = ball.GetComponent<CircleCollider2D>().radius;
        gameOverAnimator = GameObject.Find("GameOver").GetComponent<Animator>();

        pauseani = GameObject.Find("pausepanel").GetComponent<Animator>();

        gameOverAnimator.SetBool("open", false);
        GenerateRowsFirstTime();
    }

    public void PausebtnPress()
    {
        pauseani.SetBool("Pause", true);
        isPause = true;
    }

    public void ResumebtnPress()
    {
        pauseani.SetBool("Pause", false);

        isPause = false;
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            PausebtnPress();
        }
    }

    /// <summary>
    /// Read-only view of the game state. It is set only by GameOver.
    /// </summary>
    public bool IsGameOver
    {
        get
        {
            return isGameOver;
        }
    }

    /// <summary>
    /// Sent by the dead zone when a grid bubble reaches it.
    /// </summary>
    void GameOver()
    {
        Debug.Log("Game Over");
        Admanager.GameState = 2;

        gameOverAnimator.SetBool("open", true);
        isGameOver = true;
    }

    /// <summary>
    /// Spawns the destroy effect at the given position with no rotation.
    /// </summary>
    public void InstantiateParticle(Vector2 particlePos)
    {
        Instantiate(destroyParticleEffect, particlePos, Quaternion.Euler(Vector3.zero));
    }

    void GenerateNewRow()
    {
        Debug.Log("New Row Generated");
        Vector2 bubblePos;
        int length;

        // A 9-wide last row means the next row is 10 wide and shifted rad left, and the reverse.
        if (isLastIsOdd)
        {
            length = 10;
            bubblePos = new Vector2(initialBubbleSpawn.x - rad, 4.784f);
            isLastIsOdd = false;
        }
        else
        {
            length = 9;
            bubblePos = new Vector2(initialBubbleSpawn.x, 4.784f);
            isLastIsOdd = true;
        }

        for (int i = 0; i < length; i++)
        {
            GenerateBubble(bubblePos);
            bubblePos = new Vector2(bubblePos.x + rad * 2.0f, bubblePos.y);
        }
    }

    /// <summary>
    /// Lays out maxRows rows at the start of the game: 9 bubbles from the spawn point on even
    /// rows, 10 starting rad further left on odd rows.
    /// </summary>
    void GenerateRowsFirstTime()
    {
        Vector2 bubblePos = initialBubbleSpawn;
        for (int i = 0; i < maxRows; i++)
        {
            int length;
            if (i % 2 == 0)
            {
                length = 9;
                if (i != 0)
                    bubblePos = new Vector2(initialBubbleSpawn.x, bubblePos.y - 2 * Mathf.Sin(45) * rad);
            }
            else
            {
                length = 10;
                bubblePos = new Vector2(initialBubbleSpawn.x - rad, bubblePos.y - 2 * Mathf.Sin(45) * rad);
            }

            for (int j = 0; j < length; j++)
            {
                GenerateBubble(bubblePos);
                bubblePos = new Vector2(bubblePos.x + rad * 2.0f, bubblePos.y);
            }

            // Records the width of the bottom row so GenerateNewRow keeps the 9/10 alternation going.
            if (i == maxRows - 1)
            {
                isLastIsOdd = length == 9;
            }
        }
    }

    /// <summary>
    /// A static grid bubble of a random type, with the sprite of the same index.
    /// </summary>
    void GenerateBubble(Vector2 bubblePos)
    {
        GameObject newBall = Instantiate(ball, bubblePos, Quaternion.Euler(Vector2.zero)) as GameObject;
        BubbleMechanics bubbleComponent = newBall.GetComponent<BubbleMechanics>();
        newBall.tag = "GridBubble";
        bubbleComponent.isStatic = true;
        int rand = Random.Range(0, 7);
        bubbleComponent.SetType(rand);
        newBall.GetComponent<SpriteRenderer>().sprite = sprites[rand];
    }
}
