/*
 * Runs one grid bubble: its colour, links to up to six neighbours, and a shared list of
 * same-colour group members. Pre-placed grid bubbles link to their neighbours in Start, while a
 * shot bubble links only after OnCollisionEnter2D snaps it into a slot beside the bubble it hit.
 * AssignAdjacentBubbles writes each link on both sides and merges group lists, and a shot bubble
 * whose group reaches three destroys the whole group. Static bubbles sink every frame, and one
 * left with no neighbours destroys itself in Update. SetAdjacentNull clears both sides of every
 * link before a bubble is destroyed, so neighbours stop pointing at it.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
public class BubbleMechanics : MonoBehaviour {
    /// <summary>
    /// Colours a bubble can have; bubbles are merged into one group only when their states are
    /// equal.
    /// </summary>
    public enum BubbleState
    {
        Blue = 0,
        Red = 1,
        Orange = 2,
        Green = 3,
        Purple = 4,
        Gray = 5,
        Cyan = 6,
    }
    public BubbleState currentBubbleState;
    /// <summary>
    /// Links to the six neighbouring grid bubbles; AssignAdjacentBubbles sets each link on both
    /// sides and SetAdjacentNull clears it on both sides.
    /// </summary>
    public GameObject topLeft;
    public GameObject topRight;
    public GameObject left;
    public GameObject right;
    public GameObject bottomLeft;
    public GameObject bottomRight;
    /// <summary>
    /// True once the bubble sits in the grid; it turns on sinking in Update and makes
    /// OnCollisionEnter2D ignore later hits.
    /// </summary>
    public bool isStatic;
    /// <summary>
    /// Marks a bubble fired by the player; only such a bubble can pop a group in
    /// AssignAdjacentBubbles.
    /// </summary>
    public bool isShooted;
    public bool isInOddRow;
    public int bubbleNumbers = 1;
    /// <summary>
    /// Same-colour bubbles grouped with this one; after AssignAdjacentBubbles it also holds this
    /// bubble itself.
    /// </summary>
    public List<GameObject> sameAdjcent = new List<GameObject>();
    /// <summary>
    /// Collider radius used as grid spacing: side slots lie 2 * rad away and diagonal slots 2 * dx
    /// and 2 * dy away.
    /// </summary>
    float rad;
    bool newRowTrigger;
    GameManager gameManager;

    void Start () {
        // The GameManager is looked up by object name, so a scene object with exactly that name is
        // required.
        gameManager = GameObject.Find ("GameManager").GetComponent<GameManager> ();
        // Only pre-placed grid bubbles link here; a shot bubble has no rad yet and links after its
        // collision.
        if (!isShooted && isStatic) {
            rad = GetComponent<CircleCollider2D> ().radius;
            AssignAdjacentBubbles ();
        }
    }
    void Update () {
        if (isStatic && !gameManager.IsGameOver && !gameManager.isPause) {
            // Sinks at 0.05 world units per second, independent of frame rate; at 60 fps that is
            // about 0.00083 units per frame.
            transform.position = new Vector2 (transform.position.x, transform.position.y - Time.deltaTime * 0.05f);
            // A bubble with all six links cleared has been cut off from the grid, so it spawns a
            // particle and removes itself.
            if (bottomLeft == null && bottomRight == null && topLeft == null && topRight == null && left == null && right == null) {
                DestroyNonAdjacent (gameObject);
                gameManager.InstantiateParticle (transform.position);
                SetAdjacentNull ();
                Destroy (gameObject);
            }
        }
    }
    /// <summary>
    /// Passes the call to every linked neighbour except srcGO, the bubble the call came from, so a
    /// chain never steps straight back. A bubble with no top neighbours also spawns a particle,
    /// unlinks and destroys itself; one with a top neighbour only forwards the call.
    /// </summary>
    public void DestroyNonAdjacent (GameObject srcGO) {
        if (topLeft == null && topRight == null) {
            if (topLeft != null && topLeft.GetInstanceID () != srcGO.GetInstanceID ()) {
                topLeft.GetComponent<BubbleMechanics> ().DestroyNonAdjacent (gameObject);
            }
            if (topRight != null && topRight.GetInstanceID () != srcGO.GetInstanceID ()) {
                topRight.GetComponent<BubbleMechanics> ().DestroyNonAdjacent (gameObject);
            }
            if (bottomRight != null && bottomRight.GetInstanceID () != srcGO.GetInstanceID ()) {
                bottomRight.GetComponent<BubbleMechanics> ().DestroyNonAdjacent (gameObject);
            }
            if (bottomLeft != null && bottomLeft.GetInstanceID () != srcGO.GetInstanceID ()) {
                bottomLeft.GetComponent<BubbleMechanics> ().DestroyNonAdjacent (gameObject);
            }
            if (left != null && left.GetInstanceID () != srcGO.GetInstanceID ()) {
                left.GetComponent<BubbleMechanics> ().DestroyNonAdjacent (gameObject);
            }
            if (right != null && right.GetInstanceID () != srcGO.GetInstanceID ()) {
                right.GetComponent<BubbleMechanics> ().DestroyNonAdjacent (gameObject);
            }
            // Unlinking before Destroy clears the neighbours' back links, so none keeps a
            // reference to this destroyed object.
            gameManager.InstantiateParticle (transform.position);
            SetAdjacentNull ();
            Destroy (gameObject);
        } else {
            // This bubble still has a top neighbour, so it stays and only forwards the call down
            // its links.
            if (topLeft != null && topLeft.GetInstanceID () != srcGO.GetInstanceID ()) {
                topLeft.GetComponent<BubbleMechanics> ().DestroyNonAdjacent (gameObject);
            }
            if (topRight != null && topRight.GetInstanceID () != srcGO.GetInstanceID ()) {
                topRight.GetComponent<BubbleMechanics> ().DestroyNonAdjacent (gameObject);
            }
            if (bottomRight != null && bottomRight.GetInstanceID () != srcGO.GetInstanceID ()) {
                bottomRight.GetComponent<BubbleMechanics> ().DestroyNonAdjacent (gameObject);
            }
            if (bottomLeft != null && bottomLeft.GetInstanceID () != srcGO.GetInstanceID ()) {
                bottomLeft.GetComponent<BubbleMechanics> ().DestroyNonAdjacent (gameObject);
            }
            if (left != null && left.GetInstanceID () != srcGO.GetInstanceID ()) {
                left.GetComponent<BubbleMechanics> ().DestroyNonAdjacent (gameObject);
            }
            if (right != null && right.GetInstanceID () != srcGO.GetInstanceID ()) {
                right.GetComponent<BubbleMechanics> ().DestroyNonAdjacent (gameObject);
            }
        }
    }
    public bool SetNewRowTrigger {
        get {
            return newRowTrigger;
        }
        set {
            newRowTrigger = value;
        }
    }
    /// <summary>
    /// Size of the group list; after AssignAdjacentBubbles this bubble counts itself, so a lone
    /// bubble gives 1.
    /// </summary>
    public int GetNumberOfBubbles {
        get {
            return sameAdjcent.Count ();
        }
    }
    /// <summary>
    /// Finds each neighbour by testing every GridBubble-tagged object against six slot centres,
    /// links both ways, and copies same-colour neighbours' group lists into this one. The merged
    /// list is then written back to every member, and a shot bubble pops the group if it holds
    /// three or more.
    /// </summary>
    void AssignAdjacentBubbles () {

        // Mathf.Sin and Mathf.Cos take radians, so 45.0F is 45 radians. With rad = 0.5 this gives
        // dy ≈ 0.425 and dx ≈ 0.263, the offsets used for the four diagonal neighbours.
        float dy = Mathf.Sin (45.0F) * rad;
        float dx = Mathf.Cos (45.0F) * rad;

        // Slot centres around this bubble: with rad = 0.5 the diagonal slots sit about 0.525
        // sideways and 0.851 up or down, and the side slots 1.0 sideways.
        Vector2 topLeftSlot = new Vector2 (transform.position.x - (2 * dx), transform.position.y + (2 * dy));
        Vector2 topRightSlot = new Vector2 (transform.position.x + (2 * dx), transform.position.y + (2 * dy));
        Vector2 bottomLeftSlot = new Vector2 (transform.position.x - (2 * dx), transform.position.y - (2 * dy));
        Vector2 bottomRightSlot = new Vector2 (transform.position.x + (2 * dx), transform.position.y - (2 * dy));
        Vector2 leftSlot = new Vector2 (transform.position.x - (2 * rad), transform.position.y);
        Vector2 rightSlot = new Vector2 (transform.position.x + (2 * rad), transform.position.y);

        // This bubble has usually already been tagged GridBubble, but it lies about 2 * rad from
        // every slot centre, so the rad tolerance never matches it to itself.
        GameObject[] gridBubbles = GameObject.FindGameObjectsWithTag ("GridBubble");
        for (int i = 0; i < gridBubbles.Length; i++) {
            // The checks form an else-if chain, so each grid bubble fills at most one slot.
            if (Vector2.Distance (gridBubbles [i].transform.position, topLeftSlot) >= 0f && Vector2.Distance (gridBubbles [i].transform.position, topLeftSlot) <= rad) {
                topLeft = gridBubbles [i];
                BubbleMechanics tm = topLeft.GetComponent<BubbleMechanics> ();
                // The back link is set at once, so the neighbour's own SetAdjacentNull can later
                // clear this side too.
                tm.bottomRight = gameObject;
                // Only same-colour neighbours add their group lists; other colours are linked for
                // position but never grouped.
                if (tm.currentBubbleState == this.currentBubbleState) {
                    tm.sameAdjcent = tm.sameAdjcent.Distinct ().ToList ();
                    foreach (GameObject go in tm.sameAdjcent) {
                        sameAdjcent.Add (go);
                    }
                }
            } else if (Vector2.Distance (gridBubbles [i].transform.position, topRightSlot) >= 0f && Vector2.Distance (gridBubbles [i].transform.position, topRightSlot) <= rad) {
                topRight = gridBubbles [i];
                BubbleMechanics tm = topRight.GetComponent<BubbleMechanics> ();
                tm.bottomLeft = gameObject;
                if (tm.currentBubbleState == this.currentBubbleState) {
                    tm.sameAdjcent = tm.sameAdjcent.Distinct ().ToList ();
                    foreach (GameObject go in tm.sameAdjcent) {
                        sameAdjcent.Add (go);
                    }
                }
            } else if (Vector2.Distance (gridBubbles [i].transform.position, bottomLeftSlot) >= 0f && Vector2.Distance (gridBubbles [i].transform.position, bottomLeftSlot) <= rad) {
                bottomLeft = gridBubbles [i];
                BubbleMechanics tm = bottomLeft.GetComponent<BubbleMechanics> ();
                tm.topRight = gameObject;
                if (tm.currentBubbleState == this.currentBubbleState) {
                    tm.sameAdjcent = tm.sameAdjcent.Distinct ().ToList ();
                    foreach (GameObject go in tm.sameAdjcent) {
                        sameAdjcent.Add (go);
                    }
                }
            } else if (Vector2.Distance (gridBubbles [i].transform.position, bottomRightSlot) >= 0f && Vector2.Distance (gridBubbles [i].transform.position, bottomRightSlot) <= rad) {
                bottomRight = gridBubbles [i];
                BubbleMechanics tm = bottomRight.GetComponent<BubbleMechanics> ();
                tm.topLeft = gameObject;
                if (tm.currentBubbleState == this.currentBubbleState) {
                    tm.sameAdjcent = tm.sameAdjcent.Distinct ().ToList ();
                    foreach (GameObject go in tm.sameAdjcent) {
                        sameAdjcent.Add (go);
                    }
                }
            } else if (Vector2.Distance (gridBubbles [i].transform.position, leftSlot) >= 0f && Vector2.Distance (gridBubbles [i].transform.position, leftSlot) <= rad) {
                left = gridBubbles [i];
                BubbleMechanics tm = left.GetComponent<BubbleMechanics> ();
                tm.right = gameObject;
                if (tm.currentBubbleState == this.currentBubbleState) {
                    tm.sameAdjcent = tm.sameAdjcent.Distinct ().ToList ();
                    foreach (GameObject go in tm.sameAdjcent) {
                        sameAdjcent.Add (go);
                    }
                }
            } else if (Vector2.Distance (gridBubbles [i].transform.position, rightSlot) >= 0f && Vector2.Distance (gridBubbles [i].transform.position, rightSlot) <= rad) {
                right = gridBubbles [i];
                BubbleMechanics tm = right.GetComponent<BubbleMechanics> ();
                tm.left = gameObject;
                if (tm.currentBubbleState == this.currentBubbleState) {
                    tm.sameAdjcent = tm.sameAdjcent.Distinct ().ToList ();
                    // For pre-placed grid bubbles the right neighbour itself is added as well,
                    // since it may not have started yet. Its full group list is copied either way.
                    if (isStatic && !isShooted) {
                        sameAdjcent.Add (right);
                    }
                    foreach (GameObject go in tm.sameAdjcent) {
                        sameAdjcent.Add (go);
                    }
                }
            }
        }
        // Members destroyed since they joined are dropped. Every remaining member of the merged
        // group gets the same deduplicated list plus this bubble.
        sameAdjcent = sameAdjcent.Where (go => go != null).Distinct ().ToList ();
        // Every member gets an equal copy of the list, so whichever member is hit later sees the
        // same group.
        foreach (GameObject go in sameAdjcent) {
            BubbleMechanics bm = go.GetComponent<BubbleMechanics> ();
            bm.sameAdjcent = sameAdjcent.Distinct ().ToList ();
            bm.sameAdjcent.Add (gameObject);
            bm.sameAdjcent = bm.sameAdjcent.Distinct ().ToList ();
        }
        // Added only after the loop, so this bubble does not fetch its own list in the loop above.
        sameAdjcent.Add (gameObject);

        // Example: a shot blue bubble touching two linked blue bubbles ends with three entries and
        // pops all three.
        if (isShooted && sameAdjcent.Count >= 3) {
            gameManager.GetComponent<AudioSource> ().Play ();
            gameManager.GetComponent<AudioSource> ().Play ();
            // The loop runs over a copy, so it reads a fixed snapshot of the group while members
            // are destroyed.
            var newSameAdjcentList = new List<GameObject>(sameAdjcent);
            foreach (GameObject go in newSameAdjcentList) {
                gameManager.GetComponent<AudioSource> ().Play ();
                // SetAdjacentNull clears every link first, so DestroyNonAdjacent on the same
                // object finds no neighbours to recurse into and goes straight to its particle and
                // Destroy. Former neighbours left with no links then remove themselves in their
                // own Update.
                go.GetComponent<BubbleMechanics> ().SetAdjacentNull ();
                go.GetComponent<BubbleMechanics> ().DestroyNonAdjacent (go);
                gameManager.InstantiateParticle (go.transform.position);
                Destroy (go);
            }
        }
    }
    public void DestroyAllBubble(GameObject go){

    }

    void OnCollisionEnter2D (Collision2D coll) {
        // Only a moving bubble reacts, and only when it hits a grid bubble, so a static bubble is
        // never moved twice.
        if (coll.gameObject.tag == "GridBubble" && !isStatic) {

            GetComponent<AudioSource> ().Play ();

            // Retagging lets later shots and neighbour searches treat this bubble as part of the
            // grid.
            gameObject.tag = "GridBubble";
            // The hit bubble's radius sets the grid spacing, since this bubble never read its own
            // in Start.
            rad = coll.gameObject.GetComponent<CircleCollider2D> ().radius;
            Vector2 collPosition = coll.transform.position;
            Vector2 contactPosition = coll.contacts [0].point;
            transform.rotation = Quaternion.Euler (Vector3.zero);
            // Removing the Rigidbody2D stops physics motion; from here on only the sinking in
            // Update moves it.
            Destroy (gameObject.transform.GetComponent<Rigidbody2D> ());
            isStatic = true;

            float dy = Mathf.Sin (45.0F) * rad;
            float dx = Mathf.Cos (45.0F) * rad;
            // The contact point's quadrant relative to the hit bubble picks the side. Its
            // horizontal offset beyond dx then picks the side slot or the diagonal slot.
            if (contactPosition.x < collPosition.x && contactPosition.y < collPosition.y) {
                //between left and top
                if (contactPosition.x < (collPosition.x - dx)) {
                    // Example with rad = 0.5 and dx ≈ 0.263: a contact 0.3 left of centre is past
                    // dx, so the bubble snaps 1.0 to the left on the same row; a contact 0.2 left
                    // takes the diagonal slot.
                    transform.position = new Vector2 (collPosition.x - 2 * rad, collPosition.y);
                } else {
                    transform.position = new Vector2 (collPosition.x - 2 * dx, collPosition.y - 2 * dy);
                }
            }
            else if (contactPosition.x >= collPosition.x && contactPosition.y < collPosition.y) {
                //between right and top
                if (contactPosition.x > (collPosition.x + dx)) {
                    transform.position = new Vector2 (collPosition.x + 2 * rad, collPosition.y);
                } else {
                    transform.position = new Vector2 (collPosition.x + 2 * dx, collPosition.y - 2 * dy);
                }
            } else if (contactPosition.x < collPosition.x && contactPosition.y >= collPosition.y) {
                //between left and bottom
                if (contactPosition.x < (collPosition.x - dx)) {
                    transform.position = new Vector2 (collPosition.x - 2 * rad, collPosition.y);
                } else {
                    transform.position = new Vector2 (collPosition.x - 2 * dx, collPosition.y + 2 * dy);
                }
            } else if (contactPosition.x >= collPosition.x && contactPosition.y >= collPosition.y) {
                //between right and bottom
                if (contactPosition.x > (collPosition.x + dx)) {
                    transform.position = new Vector2 (collPosition.x + 2 * rad, collPosition.y);
                } else {
                    transform.position = new Vector2 (collPosition.x + 2 * dx, collPosition.y + 2 * dy);
                }
            }
            // Linking runs after the snap, because the slot tests in AssignAdjacentBubbles rely on
            // the new position.
            AssignAdjacentBubbles ();

        }

    }
    /// <summary>
    /// Maps an index to a colour in its own order, not by enum value: 1 gives Cyan, whose enum
    /// value is 6. Any value outside 0 to 6 leaves the colour unchanged.
    /// </summary>
    public void SetType (int rnd) {

        if (rnd == 0) {
            currentBubbleState = BubbleState.Blue;
        } else if (rnd == 1) {
            currentBubbleState = BubbleState.Cyan;
        } else if (rnd == 2) {
            currentBubbleState = BubbleState.Gray;
        } else if (rnd == 3) {
            currentBubbleState = BubbleState.Green;
        } else if (rnd == 4) {
            currentBubbleState = BubbleState.Orange;
        } else if (rnd == 5) {
            currentBubbleState = BubbleState.Purple;
        } else if (rnd == 6) {
            currentBubbleState = BubbleState.Red;
        }
    }
    /// <summary>
    /// Clears each link on both sides: the neighbour's opposite slot is nulled first, then this
    /// bubble's own field.
    /// </summary>
    public void SetAdjacentNull () {
        if (topLeft != null) {
            topLeft.GetComponent<BubbleMechanics> ().bottomRight = null;
            topLeft = null;
        }
        if (topRight != null) {
            topRight.GetComponent<BubbleMechanics> ().bottomLeft = null;
            topRight = null;
        }
        if (bottomLeft != null) {
            bottomLeft.GetComponent<BubbleMechanics> ().topRight = null;
            bottomLeft = null;
        }
        if (bottomRight != null) {
            bottomRight.GetComponent<BubbleMechanics> ().topLeft = null;
            bottomRight = null;
        }
        if(left != null){
            left.GetComponent<BubbleMechanics> ().right = null;
            left = null;
        }
        if(right != null){
            right.GetComponent<BubbleMechanics> ().left = null;
            right = null;
        }
    }
}
