/*
 * Ends the game when a bubble already fixed in the grid reaches this trigger zone, choosing the
 * single-player or two-player manager by currentGameType. Bubbles still in flight pass through
 * without effect. In two-player mode the message carries true for a player bubble and false for a
 * CPU bubble.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class DeadZoneHandler : MonoBehaviour {
    public enum GameType{Single, Dual};
    public GameType currentGameType;
    GameManager gameManager;
    DualGameManager dualGameManager;
	// Use this for initialization
	void Start ()
    {
        // Only the manager for the chosen mode is looked up; the other field stays null.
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
            bool isStatic;
            if (currentGameType == GameType.Single)
            {
                // Reads the flag from the component for the current mode, so each bubble must
                // carry the matching component.
                isStatic = other.gameObject.GetComponent<BubbleMechanics>().isStatic;
            }
            else
            {
                isStatic = other.gameObject.GetComponent<BubbleMechanics2>().isStatic;
            }
            Debug.Log(isStatic);
            if (isStatic)
            {
                if(currentGameType == GameType.Single)
                {
                    // DontRequireReceiver avoids an error if the manager has no GameOver method.
                    gameManager.SendMessage("GameOver", SendMessageOptions.DontRequireReceiver);
                }
                else
                {
                    if(other.gameObject.GetComponent<BubbleMechanics2>().isCpu)
                    {
                        dualGameManager.SendMessage("GameOver", false, SendMessageOptions.DontRequireReceiver);
                    }
                    else
                    {
                        dualGameManager.SendMessage("GameOver", true, SendMessageOptions.DontRequireReceiver);
                    }
                }

            }
        }
    }
}
