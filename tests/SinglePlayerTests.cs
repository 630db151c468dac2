/*
 * Plays the single-player scene through the host's commands and checks each of its jobs. The scene
 * lays out a seven-row grid whose bubbles link both ways and group by colour. It fires the loaded
 * bubble toward the pointer, snaps a hit into the slot beside the target, and pops a match of
 * three, dropping what is left unlinked. It also sinks the grid, adds rows, ends the game in the
 * dead zone, pauses, and removes destroy effects. All tests share Scene's static state, with
 * parallel runs switched off, and compare positions using RowHeight and the rows' x offsets.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The jobs of the single-player scene, played through the host program.</summary>
public class SinglePlayerTests
{
    /// <summary>
    /// Distance between row centres; the layout test expects seven rows spaced by it below the top
    /// row at 4.784.
    /// </summary>
    const float RowHeight = 0.8509035f;

    static BubbleMechanics Mechanics(GameObject bubble)
    {
        return bubble.GetComponent<BubbleMechanics>();
    }

    /// <summary>
    /// The six links in a fixed order from topLeft round to bottomRight; entries are null where a
    /// bubble has no neighbour on that side.
    /// </summary>
    static GameObject[] Links(BubbleMechanics b)
    {
        return new[] { b.topLeft, b.topRight, b.left, b.right, b.bottomLeft, b.bottomRight };
    }

    [Fact]
    public void StartLaysOutAGridOfLinkedAndGroupedBubbles()
    {
        Scene.Load("single");

        GameObject[] grid = Scene.Grid();
        // Rows are grouped by y rounded to two places, so float drift cannot split a row, then
        // ordered top first.
        var rows = grid.GroupBy(b => (float)System.Math.Round(b.transform.position.y, 2)).OrderByDescending(r => r.Key).ToArray();
        Assert.Equal(new[] { 9, 10, 9, 10, 9, 10, 9 }, rows.Select(r => r.Count()));
        Assert.Equal(4.784f, rows[0].Key, 2);
        Assert.Equal(4.784f - 6 * RowHeight, rows[6].Key, 2);
        // A 9-bubble row starts at x -4 and a 10-bubble row at -4.5, half a bubble further left.
        Assert.All(rows, r => Assert.Equal(r.Count() == 9 ? -4f : -4.5f, r.Min(b => b.transform.position.x), 3));
        foreach (GameObject bubble in grid)
        {
            BubbleMechanics b = Mechanics(bubble);
            Assert.True(b.isStatic);
            Assert.Equal(b.currentBubbleState.ToString(), bubble.GetComponent<SpriteRenderer>().sprite.name);
            // Each link is checked back from its far end. With no link, both sides of the Equal
            // are null and the check passes.
            Assert.Equal(b.bottomRight == null ? null : bubble, b.bottomRight == null ? null : Mechanics(b.bottomRight).topLeft);
            Assert.Equal(b.bottomLeft == null ? null : bubble, b.bottomLeft == null ? null : Mechanics(b.bottomLeft).topRight);
            Assert.Equal(b.right == null ? null : bubble, b.right == null ? null : Mechanics(b.right).left);
            // Neighbours of the same colour must list each other in sameAdjcent.
            foreach (GameObject link in Links(b).Where(l => l != null && Mechanics(l).currentBubbleState == b.currentBubbleState))
            {
                Assert.Contains(link, b.sameAdjcent);
                Assert.Contains(bubble, Mechanics(link).sameAdjcent);
            }
        }
        // The fifth bubble of the fourth row is away from every edge, so all six of its links must
        // be set.
        GameObject inner = rows[3].OrderBy(b => b.transform.position.x).ElementAt(4);
        Assert.All(Links(Mechanics(inner)), link => Assert.NotNull(link));
        // With seed 1, the grid uses all seven colours.
        Assert.Equal(7, grid.Select(b => Mechanics(b).currentBubbleState).Distinct().Count());
        Assert.InRange(Scene.Shown("Shooter"), 0, 6);
        Assert.InRange(Scene.Shown("NextBall"), 0, 6);
    }

    [Fact]
    public void ShootFiresTheLoadedBubbleTowardThePointer()
    {
        Scene.Load("single");
        int loaded = Scene.Shown("Shooter"), next = Scene.Shown("NextBall");

        Scene.Do("shoot 3 0");

        GameObject shot = Scene.Fired();
        Vector2 velocity = shot.GetComponent<Rigidbody2D>().velocity;
        float aim = Scene.Angle(new Vector3(3, 6.5f, 0));
        // The velocity must point along (3, 6.5), about 65.2 degrees, and have length 90.
        Assert.Equal(aim, Scene.Angle(velocity), 2);
        Assert.Equal(90f, Vector2.Distance(velocity, Vector2.zero), 2);
        Assert.Equal(aim - 90, Scene.Get<Transform>("Shooter").rotation.eulerAngles.z, 2);
        Assert.True(Mechanics(shot).isShooted);
        Assert.Equal(Scene.Colours[loaded], shot.GetComponent<SpriteRenderer>().sprite.name);
        Assert.Equal(Scene.Colours[loaded], Mechanics(shot).currentBubbleState.ToString());
        Assert.Equal(1, Scene.Get<GameManager>("GameManager").shots);
        Assert.Equal(1, Scene.Get<AudioSource>("Shooter").timesPlayed);
        // The preview moves into the shooter, so the shooter now shows what NextBall showed before
        // the shot.
        Assert.Equal(next, Scene.Shown("Shooter"));
        // Red, the last of the seven, comes up as a preview too.
        Assert.Contains(6, Enumerable.Range(0, 40).Select(i => { Scene.Do("shoot 3 0"); return Scene.Shown("NextBall"); }).ToArray());
    }

    [Fact]
    public void AFiredBubbleSnapsIntoTheSlotBesideTheBubbleItHits()
    {
        Scene.Load("single");
        // Lowest row first, then the bubble nearest x 0, which lies in the path of the shot aimed
        // at x 0.
        GameObject target = Scene.Grid().OrderBy(b => b.transform.position.y).ThenBy(b => System.Math.Abs(b.transform.position.x)).First();
        Assert.Equal(0f, target.transform.position.x, 3);

        Scene.Do("shoot 0 0");
        GameObject shot = Scene.Fired();
        Scene.Do("wait 0.2");

        // A bubble that lands becomes a grid bubble: tagged, static, and without its Rigidbody2D.
        Assert.Equal("GridBubble", shot.tag);
        Assert.True(Mechanics(shot).isStatic);
        Assert.Null(shot.GetComponent<Rigidbody2D>());
        // Hit from straight below: the slot below and to the right.
        Vector3 offset = shot.transform.position - target.transform.position;
        Assert.Equal(2 * Mathf.Cos(45) * 0.5f, offset.x, 3);
        Assert.Equal(-RowHeight, offset.y, 3);
        // The link is set from both ends: the shot's topLeft is the target, and the target's
        // bottomRight is the shot.
        Assert.Equal(target, Mechanics(shot).topLeft);
        Assert.Equal(shot, Mechanics(target).bottomRight);
    }

    [Fact]
    public void AMatchOfThreePopsAndABubbleLeftWithoutLinksFalls()
    {
        Scene.LoadEmpty("SinglePlayer");
        // Adding one mod 6 never returns the same colour; for example, colour 6 gives 1 and colour
        // 5 gives 0.
        int colour = Scene.Shown("Shooter"), other = (colour + 1) % 6;
        GameObject a = Scene.Bubble(-1, 3, colour), b = Scene.Bubble(0, 3, colour);
        GameObject c = Scene.Bubble(1, 3, other), d = Scene.Bubble(2, 3, other);
        // The hanging bubble's only neighbour is a, above it to the right, so popping a leaves it
        // with no links.
        GameObject hanging = Scene.Bubble(-1.5f, 3 - RowHeight, other);
        Scene.Do("wait 0.1");
        Assert.Equal(a, Mechanics(hanging).topRight);

        Scene.Do("shoot 0 0");
        GameObject shot = Scene.Fired();
        Scene.Do("wait 0.2");

        // The shot joins a and b into three of one colour, and all three are destroyed.
        Assert.True(a == null && b == null && shot == null);
        Assert.True(hanging == null);
        // c and d hold the other colour, stay in place and keep their link.
        Assert.True(c != null && d != null);
        Assert.Equal(d, Mechanics(c).right);
        // Three or more sounds and a Particle clone show that the pop ran its effects.
        Assert.True(Scene.Get<AudioSource>("GameManager").timesPlayed >= 3);
        Assert.NotNull(GameObject.Find("Particle(Clone)"));
    }

    [Fact]
    public void TheGridSinksAtAConstantRate()
    {
        Scene.Load("single");
        GameObject bubble = Scene.Grid()[0];
        float y = bubble.transform.position.y;

        Scene.Do("wait 2");

        // Two seconds lower the grid by 0.1, a sink rate of 0.05 per second.
        Assert.Equal(y - 0.1f, bubble.transform.position.y, 3);
    }

    [Fact]
    public void NewRowsComeAsTheGridSinksIntoTheTrigger()
    {
        Scene.Load("single");

        // At 0.05 per second, 17 seconds sink the grid by 0.85, about one RowHeight. Each wait
        // therefore brings one new row above y 4.7.
        Scene.Do("wait 17.5");
        GameObject[] first = Scene.Grid().Where(b => b.transform.position.y > 4.7f).ToArray();
        Scene.Do("wait 17");
        GameObject[] second = Scene.Grid().Where(b => b.transform.position.y > 4.7f).ToArray();

        // The starting top row has 9 bubbles, so the first added row has 10 from x -4.5 and the
        // next has 9 from x -4.
        Assert.Equal(10, first.Length);
        Assert.Equal(-4.5f, first.Min(b => b.transform.position.x), 3);
        Assert.Equal(9, second.Length);
        Assert.Equal(-4f, second.Min(b => b.transform.position.x), 3);
        // The 66 starting bubbles (9+10+9+10+9+10+9) plus the 19 added.
        Assert.Equal(66 + 19, Scene.Grid().Length);
    }

    [Fact]
    public void AGridBubbleInTheDeadZoneEndsTheGame()
    {
        Scene.Load("single");
        // GameState is reset first, so a 2 read later can only come from this game's end.
        Admanager.GameState = 0;

        Scene.Do("wait 75");
        GameManager manager = Scene.Get<GameManager>("GameManager");
        float y = Scene.Grid()[0].transform.position.y;
        // After game over, the shot must neither count nor fly: shots stays 0 and no bubble is
        // marked isShooted.
        Scene.Do("shoot 0 0");
        Scene.Do("wait 1");

        Assert.True(manager.IsGameOver);
        Assert.True(Scene.Get<Animator>("GameOver").GetBool("open"));
        Assert.Equal(2, Admanager.GameState);
        // The grid stops sinking once the game ends, so the y read before the shot is unchanged a
        // second later.
        Assert.Equal(y, Scene.Grid()[0].transform.position.y);
        Assert.Equal(0, manager.shots);
        Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<BubbleMechanics>(), b => b.isShooted);
    }

    [Fact]
    public void ABubbleInFlightIsIgnoredByTheDeadZone()
    {
        Scene.Load("single");
        // Shoot is called directly with the pointer set in Input.mousePosition, not through the
        // host's shoot command.
        Input.mousePosition = new Vector3(0, 0, 0);
        Scene.Get<ShooterManager>("Shooter").Shoot();
        // Even tagged as a grid bubble, a bubble that is not static yet is let through.
        Scene.Fired().tag = "GridBubble";

        Scene.Do("wait 0.5");

        Assert.False(Scene.Get<GameManager>("GameManager").IsGameOver);
    }

    [Fact]
    public void PauseStopsTheSinkingAndResumeStartsIt()
    {
        Scene.Load("single");
        GameManager manager = Scene.Get<GameManager>("GameManager");
        GameObject bubble = Scene.Grid()[0];

        Scene.Do("pause");
        float y = bubble.transform.position.y;
        Scene.Do("wait 1");
        Assert.True(manager.isPause && Scene.Get<Animator>("pausepanel").GetBool("Pause"));
        // While paused, a full second of waiting leaves the bubble where it was.
        Assert.Equal(y, bubble.transform.position.y);

        Scene.Do("resume");
        Scene.Do("wait 1");
        Assert.False(manager.isPause || Scene.Get<Animator>("pausepanel").GetBool("Pause"));
        Assert.True(bubble.transform.position.y < y);

        // esc pauses as well, taking effect without a wait.
        Scene.Do("esc");
        Assert.True(manager.isPause);
    }

    [Fact]
    public void ADestroyEffectDrawsInFrontAndRemovesItself()
    {
        Scene.Load("single");
        // The effect is created at (1, 1) and found by its clone name; after one second in all, it
        // has destroyed itself.
        Scene.Get<GameManager>("GameManager").InstantiateParticle(new Vector2(1, 1));
        Scene.Do("wait 0.5");
        ParticleSystemRenderer effect = Scene.Get<ParticleSystemRenderer>("Particle(Clone)");

        Assert.Equal("foreground", effect.sortingLayerName);
        Assert.Equal(1, effect.sortingOrder);
        Scene.Do("wait 0.5");
        Assert.True(effect.gameObject == null);
    }
}
