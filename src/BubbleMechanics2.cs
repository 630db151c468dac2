/*
 * Drives one bubble in the two-player grid. A fired bubble snaps into a slot beside the bubble it
 * hits, links to its six hex neighbours, and merges the groups of same-coloured neighbours into a
 * shared list. Each member of a group holds its own copy of that list, which includes itself. When
 * a fired bubble completes a group of three or more, every member is unlinked and destroyed with a
 * particle and sound. Static bubbles drift down each frame, and a bubble left with no neighbour
 * links destroys itself. Links are two-way: setting or clearing one side also sets or clears the
 * matching side on the neighbour.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BubbleMechanics2 : MonoBehaviour
{
    
    //0: blue, 1: red, 2: orange, 3: green, 4: purple, 5: gray, 6: cyan
    public enum BubbleState2 { Blue, Red, Orange, Green, Purple, Gray, Cyan }
    public BubbleState2 currentBubbleState = BubbleState2.Blue;

    /// <summary>
    /// Links to the six hex neighbours. AssignAdjacentBubbles fills them, SetAdjacentNull clears
    /// them on both sides, and Update removes a bubble whose six links are all null.
    /// </summary>
    public GameObject topLeft, topRight, left, right, bottomLeft, bottomRight;
    public bool isStatic = false;
    public bool isShooted = false;

    public bool isInOddRow;

    /// <summary>
    /// Radius used to space the slots. Pre-placed bubbles read it from their own collider; a
    /// landing bubble takes the hit bubble's collider radius times 0.8.
    /// </summary>
    private float rad;


    public int bubbleNumbers = 1;

    /// <summary>
    /// The same-coloured connected group this bubble belongs to, which includes itself once
    /// AssignAdjacentBubbles has run. Each member holds a separate list.
    /// </summary>
    public List<GameObject> sameAdjcent = new List<GameObject>();

    private bool newRowTrigger = false;
    

    DualGameManager gameManager;

    /// <summary>
    /// Read by DeadZoneHandler to decide which side loses when this bubble reaches the dead zone.
    /// </summary>
    public bool isCpu;
    // Use this for initialization
    void Start()
    {
        // Assumes an object named DualGameManager exists in the scene.
        gameManager = GameObject.Find("DualGameManager").GetComponent<DualGameManager>();

        // Only pre-placed grid bubbles link here; a fired bubble links in OnCollisionEnter2D once
        // it lands.
        if (!isShooted && isStatic)
        {
            rad = GetComponent<CircleCollider2D>().radius;
            AssignAdjacentBubbles();
        }
    }
   

	// Update is called once per frame
	void Update ()
    {
        if (this.isStatic && !gameManager.IsGameOver && !gameManager.isPause)
        {
            // Moves the grid down by 0.05 units per second. During game over or pause the grid
            // stays put.
            this.transform.position = new Vector2(this.transform.position.x, this.transform.position.y - Time.deltaTime * 0.05f);
            // With no links left, nothing holds this bubble in the grid, so it removes itself with
            // a particle.
            if (bottomLeft == null && bottomRight == null && topLeft == null && topRight == null && left == null && right == null)
            {
                DestroyNonAdjacent(this.gameObject);
                gameManager.InstantiateParticle(transform.position);
                SetAdjacentNull();
                Destroy(this.gameObject);
            }
        }
    }
    
    /// <summary>
    /// Walks the neighbour links and calls itself on each linked neighbour except srcGO, the bubble
    /// the call came from. A bubble whose two upper links are both empty passes the call on, then
    /// spawns a particle, unlinks itself and is destroyed. A bubble with an upper link only passes
    /// the call on and stays.
    /// </summary>
    public void DestroyNonAdjacent(GameObject srcGO)
    {
        if (topLeft == null && topRight == null)
        {
            if (topLeft != null && topLeft.GetInstanceID() != srcGO.GetInstanceID())
            {
                topLeft.GetComponent<BubbleMechanics2>().DestroyNonAdjacent(this.gameObject);
            }
            if (topRight != null && topRight.GetInstanceID() != srcGO.GetInstanceID())
            {
                topRight.GetComponent<BubbleMechanics2>().DestroyNonAdjacent(this.gameObject);
            }

            if (bottomRight != null && bottomRight.GetInstanceID() != srcGO.GetInstanceID())
            {
                bottomRight.GetComponent<BubbleMechanics2>().DestroyNonAdjacent(this.gameObject);
            }
            if (bottomLeft != null && bottomLeft.GetInstanceID() != srcGO.GetInstanceID())
            {
                bottomLeft.GetComponent<BubbleMechanics2>().DestroyNonAdjacent(this.gameObject);
            }
            if (left != null && left.GetInstanceID() != srcGO.GetInstanceID())
            {
                left.GetComponent<BubbleMechanics2>().DestroyNonAdjacent(this.gameObject);
            }
            if (right != null && right.GetInstanceID() != srcGO.GetInstanceID())
            {
                right.GetComponent<BubbleMechanics2>().DestroyNonAdjacent(this.gameObject);
            }
            gameManager.InstantiateParticle(transform.position);
            SetAdjacentNull();
            Destroy(this.gameObject);
        }
        else
        {
            // Still held from above, so this branch only forwards the walk to the neighbours.
            if (topLeft != null && topLeft.GetInstanceID() != srcGO.GetInstanceID())
            {
                topLeft.GetComponent<BubbleMechanics2>().DestroyNonAdjacent(this.gameObject);
            }
            if (topRight != null && topRight.GetInstanceID() != srcGO.GetInstanceID())
            {
                topRight.GetComponent<BubbleMechanics2>().DestroyNonAdjacent(this.gameObject);
            }

            if (bottomRight != null && bottomRight.GetInstanceID() != srcGO.GetInstanceID())
            {
                bottomRight.GetComponent<BubbleMechanics2>().DestroyNonAdjacent(this.gameObject);
            }
            if (bottomLeft != null && bottomLeft.GetInstanceID() != srcGO.GetInstanceID())
            {
                bottomLeft.GetComponent<BubbleMechanics2>().DestroyNonAdjacent(this.gameObject);
            }
            if (left != null && left.GetInstanceID() != srcGO.GetInstanceID())
            {
                left.GetComponent<BubbleMechanics2>().DestroyNonAdjacent(this.gameObject);
            }
            if (right != null && right.GetInstanceID() != srcGO.GetInstanceID())
            {
                right.GetComponent<BubbleMechanics2>().DestroyNonAdjacent(this.gameObject);
            }
        }
    }

    public bool SetNewRowTrigger
    {
        get { return newRowTrigger; }
        set { newRowTrigger = value; }
    }

    public int GetNumberOfBubbles
    {
        // Size of this bubble's same-coloured group, self included once AssignAdjacentBubbles has
        // run.
        get { return sameAdjcent.Count(); }
    }

    /// <summary>
    /// Finds the bubble in each of the six slots around this one, links both ways, and unions the
    /// groups of same-coloured neighbours into sameAdjcent. It then hands the merged list to every
    /// member and adds this bubble, so all members agree on the group. Only a fired bubble can
    /// trigger a clear here.
    /// </summary>
    private void AssignAdjacentBubbles()
    {
        // Mathf.Sin and Mathf.Cos take radians, so with rad = 1, dy is about 0.85 and dx about 0.53.
        float dy = Mathf.Sin(45) * rad;
        float dx = Mathf.Cos(45) * rad;

        Vector2 topLeftSlot, topRightSlot, bottomLeftSlot, bottomRightSlot, rightSlot, leftSlot;

        // With rad = 1, the diagonal slots sit about 1.05 across and 1.70 up or down, while the
        // side slots sit 2 across.
        topLeftSlot = new Vector2(this.transform.position.x - 2 * dx, this.transform.position.y + 2 * dy);

        topRightSlot = new Vector2(this.transform.position.x + 2 * dx, this.transform.position.y + 2 * dy);

        bottomLeftSlot = new Vector2(this.transform.position.x - 2 * dx, this.transform.position.y - 2 * dy);

        bottomRightSlot = new Vector2(this.transform.position.x + 2 * dx, this.transform.position.y - 2 * dy);

        leftSlot = new Vector2(this.transform.position.x - 2 * rad, this.transform.position.y);
        
        rightSlot = new Vector2(this.transform.position.x + 2 * rad, this.transform.position.y);

        // Only objects tagged GridBubble are searched, so a fired bubble must be retagged before
        // this runs.
        GameObject[] bubbleList = GameObject.FindGameObjectsWithTag("GridBubble");

        // The else-if chain puts each grid bubble in at most one slot. A bubble counts as being in
        // a slot when its centre lies within rad of the slot point.
        for (int i = 0; i < bubbleList.Length; i++)
        {
            if (Vector2.Distance(bubbleList[i].transform.position, topLeftSlot) >= 0 && Vector2.Distance(bubbleList[i].transform.position, topLeftSlot) <= rad)
            {
                topLeft = bubbleList[i];
                BubbleMechanics2 bm1 = topLeft.GetComponent<BubbleMechanics2>();
                
                // Mirror link on the neighbour, so later unlinking from either side clears both.
                bm1.bottomRight = this.gameObject;

                // Groups merge only when the colour matches; a neighbour of another colour is
                // linked, but its group is left out.
                if (bm1.currentBubbleState == this.currentBubbleState)
                {
                    // Duplicates in the neighbour's list are dropped before they are copied in.
                    bm1.sameAdjcent = bm1.sameAdjcent.Distinct().ToList();
                    foreach (GameObject go in bm1.sameAdjcent)
                    {
                        sameAdjcent.Add(go);
                    }
                }
            }
            else if (Vector2.Distance(bubbleList[i].transform.position, topRightSlot) >= 0 && Vector2.Distance(bubbleList[i].transform.position, topRightSlot) <= rad)
            {
                topRight = bubbleList[i];
                BubbleMechanics2 bm1 = topRight.GetComponent<BubbleMechanics2>();
               
                bm1.bottomLeft = this.gameObject;

                if (bm1.currentBubbleState == this.currentBubbleState)
                {
                    bm1.sameAdjcent = bm1.sameAdjcent.Distinct().ToList();
                    foreach (GameObject go in bm1.sameAdjcent)
                    {
                        sameAdjcent.Add(go);
                    }
                }

            }
            else if (Vector2.Distance(bubbleList[i].transform.position, bottomLeftSlot) >= 0 && Vector2.Distance(bubbleList[i].transform.position, bottomLeftSlot) <= rad)
            {
                bottomLeft = bubbleList[i];
                BubbleMechanics2 bm1 = bottomLeft.GetComponent<BubbleMechanics2>();
               
                bm1.topRight = this.gameObject;

                if (bm1.currentBubbleState == this.currentBubbleState)
                {
                    bm1.sameAdjcent = bm1.sameAdjcent.Distinct().ToList();
                    foreach (GameObject go in bm1.sameAdjcent)
                    {
                        sameAdjcent.Add(go);
                    }
                }
            }
            else if (Vector2.Distance(bubbleList[i].transform.position, bottomRightSlot) >= 0 && Vector2.Distance(bubbleList[i].transform.position, bottomRightSlot) <= rad)
            {
                bottomRight = bubbleList[i];
                BubbleMechanics2 bm1 = bottomRight.GetComponent<BubbleMechanics2>();
               
                bm1.topLeft = this.gameObject;
                if (bm1.currentBubbleState == this.currentBubbleState)
                {
                    bm1.sameAdjcent = bm1.sameAdjcent.Distinct().ToList();
                    foreach (GameObject go in bm1.sameAdjcent)
                    {
                        sameAdjcent.Add(go);
                    }
                }
            }
            else if (Vector2.Distance(bubbleList[i].transform.position, leftSlot) >= 0 && Vector2.Distance(bubbleList[i].transform.position, leftSlot) <= rad)
            {
                left = bubbleList[i];
                BubbleMechanics2 bm1 = left.GetComponent<BubbleMechanics2>();
               
                bm1.right = this.gameObject;

                if (bm1.currentBubbleState == this.currentBubbleState)
                {
                    bm1.sameAdjcent = bm1.sameAdjcent.Distinct().ToList();
                    foreach (GameObject go in bm1.sameAdjcent)
                    {
                        sameAdjcent.Add(go);
                    }
                }
            }

            else if (Vector2.Distance(bubbleList[i].transform.position, rightSlot) >= 0 && Vector2.Distance(bubbleList[i].transform.position, rightSlot) <= rad)
            {
                right = bubbleList[i];
                BubbleMechanics2 bm1 = right.GetComponent<BubbleMechanics2>();
                
                bm1.left = this.gameObject;

                if (bm1.currentBubbleState == this.currentBubbleState)
                {
                    bm1.sameAdjcent = bm1.sameAdjcent.Distinct().ToList();
                    // For a bubble placed statically, the right neighbour itself is added as well,
                    // since it may not have started yet. Its whole group is added either way.
                    if (isStatic && !isShooted)
                    {
                        sameAdjcent.Add(right);
                    }
                    foreach (GameObject go in bm1.sameAdjcent)
                    {
                        sameAdjcent.Add(go);
                    }
                }
            }
        }
        // The merge can bring in the same object from several neighbours, and bubbles destroyed
        // since they joined, so both are dropped before the list is shared.
        sameAdjcent = sameAdjcent.Where(go => go != null).Distinct().ToList();

        foreach (GameObject go in sameAdjcent)
        {
            BubbleMechanics2 bubbleMech = go.GetComponent<BubbleMechanics2>();
            // Each member gets its own copy of the merged group plus this bubble, so later changes
            // to one list do not show in the others.
            bubbleMech.sameAdjcent = sameAdjcent.Distinct().ToList();
            bubbleMech.sameAdjcent.Add(this.gameObject);

            bubbleMech.sameAdjcent = bubbleMech.sameAdjcent.Distinct().ToList();
        }

        // Added after the loop, so the members' copies already hold this bubble and this list
        // gains it only here.
        sameAdjcent.Add(this.gameObject);

        // Example: a fired red bubble touching a red pair merges their two-member group and adds
        // itself, giving a count of 3, so all three are cleared. A fired bubble must have
        // isShooted set, or it only joins the group.
        if (isShooted && sameAdjcent.Count >= 3)
        {            
            foreach (GameObject go in sameAdjcent)
            {
                gameManager.GetComponent<AudioSource>().Play();

                // Neighbours lose their links to this member first, so bubbles left hanging find
                // no links and remove themselves in their next Update.
                go.GetComponent<BubbleMechanics2>().SetAdjacentNull();
                go.GetComponent<BubbleMechanics2>().DestroyNonAdjacent(go);
                gameManager.InstantiateParticle(go.transform.position);
                Destroy(go);
            }    
        }
    }

    
    public void DestroyAllBubble(GameObject go)
    {
        
    }

    void OnCollisionEnter2D(Collision2D coll)
    {
        // Only a bubble still in flight lands; hits involving an already static bubble are ignored
        // here.
        if (coll.gameObject.tag == "GridBubble" && !isStatic)
        {
            GetComponent<AudioSource>().Play();
            // Retagged so that this bubble's own and later bubbles' GridBubble searches find it in
            // the grid.
            this.gameObject.tag = "GridBubble";

            // Taking 0.8 of the hit bubble's radius packs the slots tighter than the collider.
            // With a radius of 0.5, rad is 0.4, dx is about 0.21 and the side slot lies 0.8 from
            // the centre.
            rad = coll.gameObject.GetComponent<CircleCollider2D>().radius * 0.8f;

            Vector2 center = coll.transform.position;

            //coll.contacts[0].point, this will give us the point where the object is supposed to collided on the collider.
            //if the x value is smaller than the contact point, it means that the bubble is supposed to be instantiated on the left side.
            //else if the x value of the contact point is bigger than the collider, the bubble will be instantiated on the right side.
            Vector2 contact = coll.contacts[0].point;

            //freeze bubble's rotation so that it won't flip out from orbit of the neighbor bubbles.
            this.transform.rotation = Quaternion.Euler(Vector3.zero);
            
            // Removing the Rigidbody2D stops physics from moving the bubble after it snaps.
            Destroy(this.gameObject.GetComponent<Rigidbody2D>());

            // Set before linking, so AssignAdjacentBubbles sees a static bubble and Update starts
            // moving it with the grid.
            isStatic = true;

            float dy = Mathf.Sin(45) * rad;
            float dx = Mathf.Cos(45) * rad;

            // The quadrant of the contact point relative to the hit centre picks the side. Within
            // it, a contact further out than dx from the centre goes to the same-row slot, and a
            // nearer one goes to the diagonal slot above or below.
            if (contact.x < center.x && contact.y < center.y)
            {
                // With dx about 0.21, a contact 0.3 left of the centre and below it goes to the
                // side slot, while one 0.1 left goes to the lower-left diagonal.
                if (contact.x < center.x - dx)
                {
                    this.transform.position = new Vector2(center.x - 2 * rad, center.y);
                }
                else
                {
                    this.transform.position = new Vector2(center.x - 2 * dx, center.y - 2 * dy);
                }
            }
            else if (contact.x >= center.x && contact.y < center.y)
            {
                if (contact.x > center.x + dx)
                {
                    this.transform.position = new Vector2(center.x + 2 * rad, center.y);
                }
                else
                {
                    this.transform.position = new Vector2(center.x + 2 * dx, center.y - 2 * dy);
                }
            }
            else if (contact.x < center.x && contact.y >= center.y)
            {
                if (contact.x < center.x - dx)
                {
                    this.transform.position = new Vector2(center.x - 2 * rad, center.y);
                }
                else
                {
                    this.transform.position = new Vector2(center.x - 2 * dx, center.y + 2 * dy);
                }
            }
            else if (contact.x >= center.x && contact.y >= center.y)
            {
                if (contact.x > center.x + dx)
                {
                    this.transform.position = new Vector2(center.x + 2 * rad, center.y);
                }
                else
                {
                    this.transform.position = new Vector2(center.x + 2 * dx, center.y + 2 * dy);
                }
            }

			AssignAdjacentBubbles();
        }
    }

    /// <summary>
    /// Maps an index to a colour in an order unlike the enum's, so 1 gives Cyan and 6 gives Red.
    /// Values outside 0 to 6 leave the colour unchanged.
    /// </summary>
    public void SetType(int rnd)
    {
        switch (rnd)
        {
            case 0:
                currentBubbleState = BubbleState2.Blue;
                break;
            case 1:
                currentBubbleState = BubbleState2.Cyan;
                break;
            case 2:
                currentBubbleState = BubbleState2.Gray;
                break;
            case 3:
                currentBubbleState = BubbleState2.Green;
                break;
            case 4:
                currentBubbleState = BubbleState2.Orange;
                break;
            case 5:
                currentBubbleState = BubbleState2.Purple;
                break;
            case 6:
                currentBubbleState = BubbleState2.Red;
                break;
        }
    }

    /// <summary>
    /// Clears each link and the matching back link on the neighbour, so no neighbour keeps a
    /// reference to this bubble once it is destroyed.
    /// </summary>
    public void SetAdjacentNull()
    {
        if (topLeft != null)
        {
            topLeft.GetComponent<BubbleMechanics2>().bottomRight = null;
            topLeft = null;
        }
        if (topRight != null)
        {
            topRight.GetComponent<BubbleMechanics2>().bottomLeft = null;
            topRight = null;
        }
        if (bottomLeft != null)
        {
            bottomLeft.GetComponent<BubbleMechanics2>().topRight = null;
            bottomLeft = null;
        }
        if (bottomRight != null)
        {
            bottomRight.GetComponent<BubbleMechanics2>().topLeft = null;
            bottomRight = null;
        }
        if (left != null)
        {
            left.GetComponent<BubbleMechanics2>().right = null;
            left = null;
        }
        if (right != null)
        {
            right.GetComponent<BubbleMechanics2>().left = null;
            right = null;
        }
    }
}
