/*
 * Counts grid bubbles entering this 2D trigger and asks a game manager, found by scene object name
 * in Start according to currentGameType, to add a new row through SendMessage; in dual mode isCpu
 * picks GenerateNewRow2 over GenerateNewRow.
 */
using UnityEngine;

public class NewRowTrigger : MonoBehaviour
{
    public enum GameType { Single, Dual}
    public GameType currentGameType;
    public bool isCpu;
    private GameManager gameManager;
    private DualGameManager dualGameManager;
    private int counter;

    void Start()
    {
        counter = 0;
        if (currentGameType == GameType.Single)
        {
            gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
        }
        else
        {
            dualGameManager = GameObject.Find("DualGameManager").GetComponent<DualGameManager>();
        }
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.tag == "GridBubble")
        {
            counter++;
            if (counter == 28)
            {
                if (currentGameType == GameType.Dual)
                {
                    if(!isCpu)
                    {
                        dualGameManager.SendMessage("GenerateNewRow", SendMessageOptions.DontRequireReceiver);
                    }
                    else
                    {
                        dualGameManager.SendMessage("GenerateNewRow2", SendMessageOptions.DontRequireReceiver);
                    }
                }
                else
                {
                    gameManager.SendMessage("GenerateNewRow", SendMessageOptions.DontRequireReceiver);
                }
                // Stepping back by 9 instead of resetting means the first row comes after 28
                // entries and each later one after 9 more: 28 becomes 19, and nine further entries
                // reach 28 again.
                counter -= 9;
            }
        }
    }
}
