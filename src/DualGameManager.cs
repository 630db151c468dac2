/*
 * Builds and runs a two-sided bubble match. At start it fills two staggered grids with randomly
 * typed bubbles: one from initialBubbleSpawn, marked as the player's (isCpu false), and one from
 * initialBubbleSpawn2, marked as the CPU's (isCpu true). Both grids share one prefab, one sprite
 * table and one spacing radius. Each grid keeps its own flag recording whether its last row held 9
 * bubbles; the GenerateNewRow methods read and flip that flag so added rows keep alternating. The
 * same component also drives the pause panel, the game-over panel with its winner or loser image,
 * and scene reloads.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class DualGameManager : MonoBehaviour
{
    /// <summary>
    /// First bubble of the player's grid; 9-bubble rows start at this x, and 10-bubble rows start
    /// rad further left.
    /// </summary>
    [SerializeField]    private Vector2 initialBubbleSpawn;
    /// <summary>
    /// Same role as initialBubbleSpawn, for the CPU grid.
    /// </summary>
    [SerializeField]    private Vector2 initialBubbleSpawn2;

    /// <summary>
    /// Indexed directly by the bubble type, which is drawn from 0 to 6, so the array needs seven
    /// entries.
    /// </summary>
    [SerializeField]
    private Sprite[] sprites = new Sprite[7];

    /// <summary>
    /// Rows built by each first-time generator; with fewer than two rows, no bubble gets
    /// SetNewRowTrigger.
    /// </summary>
    [SerializeField]
    private int maxRows;
    /// <summary>
    /// Prefab for every grid bubble; Start and the generators read its CircleCollider2D,
    /// BubbleMechanics2 and SpriteRenderer.
    /// </summary>
    public GameObject ball;
    public GameObject destroyParticleEffect;

    public Sprite winnerSprite;
    public Sprite looserSprite;

    /// <summary>
    /// Spacing radius, set to the collider radius times 0.8. Neighbours in a row sit 2*rad apart;
    /// for example, radius 0.5 gives rad 0.4 and a step of 0.8.
    /// </summary>
    private float rad;

    
    public bool isPause;
    bool isGameOver;

    /// <summary>
    /// True when the player's last built row had 9 bubbles, so the next added row gets 10 and
    /// starts rad further left.
    /// </summary>
    bool isLastIsOdd;
    /// <summary>
    /// Same flag for the CPU grid, read and flipped only by GenerateNewRow2.
    /// </summary>
    bool isLastIsOdd2;

    /// <summary>
    /// Both animators are looked up by object name in Start.
    /// </summary>
    Animator gameOverAnimator;
    Animator pauseani;

    // Use this for initialization
    void Start()
    {
        // rad must be set before either grid is built, because every bubble position depends on
        // it. GameObject.Find returns only active objects, so "GameOver" and "pausepanel" must be
        // active when the scene loads.
        isPause = false;
        isGameOver = false;
        rad = ball.GetComponent<CircleCollider2D>().radius * 0.8f;
        gameOverAnimator = GameObject.Find("GameOver").GetComponent<Animator>();

        pauseani = GameObject.Find("pausepanel").GetComponent<Animator>();

       


        gameOverAnimator.SetBool("open", false);
        GenerateRowsFirstTime();
        GenerateRowsFirstTime2();
       
        
    }

    public void PausebtnPress()
    {
        // The panel's animator flag and isPause are set together, and ResumebtnPress clears both.
        pauseani.SetBool("Pause",true);
        isPause = true;
    }


    public void ResumebtnPress()
    {
        pauseani.SetBool("Pause", false);

        isPause = false;
    }
   
    /// <summary>
    /// Clears the pause flag, then reloads the current scene by index, which runs Start again and
    /// rebuilds both grids.
    /// </summary>
    public void resStartbtnPress()
    {
        pauseani.SetBool("Pause", false);
        Application.LoadLevel(Application.loadedLevel);
    }


    public void ExitGame()
    { 

        // Loads the menu by scene name, while LoadMainMenu loads build index 0.
        Application.LoadLevel("MainMenu");
    }

    private void Update()
    {
        // Escape only pauses; resuming goes through ResumebtnPress.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            PausebtnPress();
        }
    }

    public bool IsGameOver
    {
        get
        {
            return isGameOver;
        }
    }

    /// <summary>
    /// cpuWin picks the image: false shows winnerSprite and true shows looserSprite. The panel then
    /// opens and IsGameOver starts returning true.
    /// </summary>
    void GameOver(bool cpuWin)
    {
        Debug.Log("Game Over");
        // Records the game-over state in the shared Admanager.GameState before the panel is shown.
        Admanager.GameState = 2;
        if (!cpuWin)
        {
            GameObject.Find("WinnerLooser").GetComponent<Image>().sprite = winnerSprite;
            
        }
        else
        {
            GameObject.Find("WinnerLooser").GetComponent<Image>().sprite = looserSprite;
        }


        gameOverAnimator.SetBool("open", true);
        isGameOver = true;

        Debug.Log(cpuWin);

        

    }

    public void LoadMainMenu()
    {

        Application.LoadLevel(0);
    }

    public void InstantiateParticle(Vector2 particlePos)
    {
        // Spawns the effect with no rotation; nothing here parents it or removes it later.
        Instantiate(destroyParticleEffect, particlePos, Quaternion.Euler(Vector3.zero));
    }

    /// <summary>
    /// Adds one player row at the fixed height 4.784, alternating between 9 and 10 bubbles with
    /// isLastIsOdd. For example, after a 9-bubble row the flag is true, so this call lays 10
    /// bubbles from initialBubbleSpawn.x - rad and clears the flag.
    /// </summary>
    void GenerateNewRow()
    {
        Debug.Log("New Row Generated");
        Vector2 bubblePos = initialBubbleSpawn;

        int length = 10;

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
            GameObject newBall = Instantiate(ball, bubblePos, Quaternion.Euler(Vector2.zero)) as GameObject;
            BubbleMechanics2 bubbleComponent = newBall.GetComponent<BubbleMechanics2>();
            bubbleComponent.isCpu = false;
            newBall.tag = "GridBubble";
            bubbleComponent.isStatic = true;
            // Random.Range with int arguments excludes the upper bound, so rand falls in 0 to 6,
            // matching both the type and the sprite index.
            int rand = Random.Range(0, 7);
            while (rand < 0 || rand > 6)
                rand = Random.Range(0, 7);


            // The bubble's type and its sprite use the same index, so sprites[n] must show type n.
            bubbleComponent.SetType(rand);

            if (rand == 0)
            {
                newBall.GetComponent<SpriteRenderer>().sprite = sprites[rand];

            }

            else if (rand == 1)
            {
                newBall.GetComponent<SpriteRenderer>().sprite = sprites[rand];

            }
            else if (rand == 2)
            {
                newBall.GetComponent<SpriteRenderer>().sprite = sprites[rand];

            }

            else if (rand == 3)
            {
                newBall.GetComponent<SpriteRenderer>().sprite = sprites[rand];

            }

            else if (rand == 4)
            {
                newBall.GetComponent<SpriteRenderer>().sprite = sprites[rand];

            }

            else if (rand == 5)
            {
                newBall.GetComponent<SpriteRenderer>().sprite = sprites[rand];

            }
            else if (rand == 6)
            {
                newBall.GetComponent<SpriteRenderer>().sprite = sprites[rand];

            }


            
            // Moves one bubble diameter right; the y value stays the same for the whole row.
            bubblePos = new Vector2(bubblePos.x + rad * 2.0f, bubblePos.y);
        }

    }
    /// <summary>
    /// Mirror of GenerateNewRow for the CPU grid, starting from initialBubbleSpawn2 and toggling
    /// isLastIsOdd2.
    /// </summary>
    void GenerateNewRow2()
    { 
        Debug.Log("New Row Generated");
        Vector2 bubblePos = initialBubbleSpawn2;

        int length = 10;

        if (isLastIsOdd2)
        {
            length = 10;
            bubblePos = new Vector2(initialBubbleSpawn2.x - rad, 4.784f);
            isLastIsOdd2 = false;
        }
        else
        {
            length = 9;
            bubblePos = new Vector2(initialBubbleSpawn2.x, 4.784f);
            isLastIsOdd2 = true;
        }

        for (int i = 0; i < length; i++)
        {
            GameObject newBall = Instantiate(ball, bubblePos, Quaternion.Euler(Vector2.zero)) as GameObject;
            BubbleMechanics2 bubbleComponent = newBall.GetComponent<BubbleMechanics2>();
            bubbleComponent.isCpu = true;
            newBall.tag = "GridBubble";
            bubbleComponent.isStatic = true;
            int rand = Random.Range(0, 7);
            while (rand < 0 || rand > 6)
                rand = Random.Range(0, 7);


            bubbleComponent.SetType(rand);

            if (rand == 0)
            {
                newBall.GetComponent<SpriteRenderer>().sprite = sprites[rand];

            }

            else if (rand == 1)
            {
                newBall.GetComponent<SpriteRenderer>().sprite = sprites[rand];

            }
            else if (rand == 2)
            {
                newBall.GetComponent<SpriteRenderer>().sprite = sprites[rand];

            }

            else if (rand == 3)
            {
                newBall.GetComponent<SpriteRenderer>().sprite = sprites[rand];

            }

            else if (rand == 4)
            {
                newBall.GetComponent<SpriteRenderer>().sprite = sprites[rand];

            }

            else if (rand == 5)
            {
                newBall.GetComponent<SpriteRenderer>().sprite = sprites[rand];

            }
            else if (rand == 6)
            {
                newBall.GetComponent<SpriteRenderer>().sprite = sprites[rand];

            }



            bubblePos = new Vector2(bubblePos.x + rad * 2.0f, bubblePos.y);
        }

    }

    /// <summary>
    /// Builds the player's starting grid from the top down. Even-indexed rows hold 9 bubbles at
    /// initialBubbleSpawn.x; odd rows hold 10, starting rad further left, so each bubble sits in
    /// the gap between two bubbles of the row above.
    /// </summary>
    void GenerateRowsFirstTime()
    {
        Vector2 bubblePos = initialBubbleSpawn;
        for (int i = 0; i < maxRows; i++)
        {
            int length = 10;
            if (i % 2 == 0)
            {
                length = 9;
                if (i == 0)
                    bubblePos = initialBubbleSpawn;
                else
                {
                    // Mathf.Sin takes radians, so Mathf.Sin(45) is about 0.851 and each row drops
                    // about 1.70*rad; with rad 0.4 that is about 0.68.
                    bubblePos = new Vector2(initialBubbleSpawn.x, bubblePos.y - 2 * Mathf.Sin(45) * rad);
                }
            }
            else
            {
                length = 10;
                bubblePos = new Vector2(initialBubbleSpawn.x - rad, bubblePos.y - 2 * Mathf.Sin(45) * rad);
            }
            
            for (int j = 0; j < length; j++)
            {

                GameObject newBall = Instantiate(ball, bubblePos, Quaternion.Euler(Vector2.zero)) as GameObject;
                BubbleMechanics2 bubbleComponent = newBall.GetComponent<BubbleMechanics2>();
                bubbleComponent.isCpu = false;
                newBall.tag = "GridBubble";
                // Marks the first bubble of the second-to-last row; with maxRows 6 that is row 4,
                // the bubble at column 0.
                if (i == maxRows-2 && j==0)
                {
                    bubbleComponent.SetNewRowTrigger = true;
                    Debug.Log("SetToTrue ------ " + bubbleComponent.SetNewRowTrigger);

                }
                bubbleComponent.isStatic = true;
                int rand = Random.Range(0, 7); 
                 while (rand < 0 || rand > 6)
                        rand = Random.Range(0, 7);

                bubbleComponent.SetType(rand);

                if (rand == 0)
                {
                    newBall.GetComponent<SpriteRenderer>().sprite = sprites[rand];
                    
                }

                else if (rand == 1)
                {
                    newBall.GetComponent<SpriteRenderer>().sprite = sprites[rand];
                    
                }
                else if (rand == 2)
                {
                    newBall.GetComponent<SpriteRenderer>().sprite = sprites[rand];
                    
                }

                else if (rand == 3)
                {
                    newBall.GetComponent<SpriteRenderer>().sprite = sprites[rand];
                    
                }

                else if (rand == 4)
                {
                    newBall.GetComponent<SpriteRenderer>().sprite = sprites[rand];
                   
                }

                else if (rand == 5)
                {
                    newBall.GetComponent<SpriteRenderer>().sprite = sprites[rand];
                    
                }
                else if (rand == 6)
                {
                    newBall.GetComponent<SpriteRenderer>().sprite = sprites[rand];
                    
                }


                bubblePos = new Vector2(bubblePos.x + rad * 2.0f, bubblePos.y);
            }

            // Records the shape of the bottom row for GenerateNewRow. An even maxRows ends on a
            // 10-bubble row and sets false; an odd maxRows ends on a 9-bubble row and sets true.
            if (i == maxRows - 1)
            {
                if (length == 9)
                {
                    isLastIsOdd = true;
                }
                else
                {
                    isLastIsOdd = false;
                }
            }
        }
    }
    /// <summary>
    /// Mirror of GenerateRowsFirstTime for the CPU grid: it uses initialBubbleSpawn2, marks bubbles
    /// with isCpu true, and sets isLastIsOdd2.
    /// </summary>
    void GenerateRowsFirstTime2()
    {
        Vector2 bubblePos = initialBubbleSpawn2;
        for (int i = 0; i < maxRows; i++)
        {
            int length = 10;
            if (i % 2 == 0)
            {
                length = 9;
                if (i == 0)
                    bubblePos = initialBubbleSpawn2;
                else
                {
                    bubblePos = new Vector2(initialBubbleSpawn2.x, bubblePos.y - 2 * Mathf.Sin(45) * rad);
                }
            }
            else
            {
                length = 10;
                bubblePos = new Vector2(initialBubbleSpawn2.x - rad, bubblePos.y - 2 * Mathf.Sin(45) * rad);
            }

            for (int j = 0; j < length; j++)
            {

                GameObject newBall = Instantiate(ball, bubblePos, Quaternion.Euler(Vector2.zero)) as GameObject;
                BubbleMechanics2 bubbleComponent = newBall.GetComponent<BubbleMechanics2>();
                bubbleComponent.isCpu = true;
                newBall.tag = "GridBubble";
                if (i == maxRows - 2 && j == 0)
                {
                    bubbleComponent.SetNewRowTrigger = true;
                    Debug.Log("SetToTrue ------ " + bubbleComponent.SetNewRowTrigger);

                }
                bubbleComponent.isStatic = true;
                int rand = Random.Range(0, 7);
                while (rand < 0 || rand > 6)
                    rand = Random.Range(0, 7);

                bubbleComponent.SetType(rand);

                if (rand == 0)
                {
                    newBall.GetComponent<SpriteRenderer>().sprite = sprites[rand];

                }

                else if (rand == 1)
                {
                    newBall.GetComponent<SpriteRenderer>().sprite = sprites[rand];

                }
                else if (rand == 2)
                {
                    newBall.GetComponent<SpriteRenderer>().sprite = sprites[rand];

                }

                else if (rand == 3)
                {
                    newBall.GetComponent<SpriteRenderer>().sprite = sprites[rand];

                }

                else if (rand == 4)
                {
                    newBall.GetComponent<SpriteRenderer>().sprite = sprites[rand];

                }

                else if (rand == 5)
                {
                    newBall.GetComponent<SpriteRenderer>().sprite = sprites[rand];

                }
                else if (rand == 6)
                {
                    newBall.GetComponent<SpriteRenderer>().sprite = sprites[rand];

                }


                bubblePos = new Vector2(bubblePos.x + rad * 2.0f, bubblePos.y);
            }

            if (i == maxRows - 1)
            {
                if (length == 9)
                {
                    isLastIsOdd2 = true;
                }
                else
                {
                    isLastIsOdd2 = false;
                }
            }
        }
    }
}
