/*
 * Tests drive the player-against-computer scene through Scene commands (shoot at a world point,
 * wait some seconds, pause, resume, esc, restart, exit, menu) and then read positions, sound
 * counts, animator flags and scene names. Each test first loads a fresh scene, so bubbles, timers
 * and behaviours from an earlier test are gone; Admanager.GameState is not among these, which is
 * why the dead-zone test sets it itself. The helpers split grid bubbles by their isCpu flag and
 * fetch the manager by its object's name.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The jobs of the player-against-computer scene, played through the host program.</summary>
public class DualTests
{
    static BubbleMechanics2 Mechanics(GameObject bubble)
    {
        return bubble.GetComponent<BubbleMechanics2>();
    }

    static GameObject[] Side(bool isCpu)
    {
        return Scene.Grid().Where(b => Mechanics(b).isCpu == isCpu).ToArray();
    }

    static DualGameManager Manager()
    {
        return Scene.Get<DualGameManager>("DualGameManager");
    }

    [Fact]
    public void StartLaysOutTwoGridsAndClosesTheGameOverPanel()
    {
        Scene.Load("dual");

        foreach (var (isCpu, spawnX) in new[] { (false, -11f), (true, -0.7f) })
        {
            GameObject[] side = Side(isCpu);
            // 66 matches seven rows alternating 9 and 10 wide: 4 × 9 + 3 × 10.
            Assert.Equal(66, side.Length);
            // Only the top row lies above y 4.7. Its spacing of 0.8 is twice the radius of 0.4,
            // and the side's leftmost bubble sits one radius left of the spawn, in a 10-wide row.
            GameObject[] top = side.Where(b => b.transform.position.y > 4.7f).OrderBy(b => b.transform.position.x).ToArray();
            Assert.Equal(9, top.Length);
            Assert.Equal(spawnX, top[0].transform.position.x, 3);
            Assert.Equal(0.8f, top[1].transform.position.x - top[0].transform.position.x, 3);
            Assert.Equal(spawnX - 0.4f, side.Min(b => b.transform.position.x), 3);
            Assert.Equal(7, side.Select(b => Mechanics(b).currentBubbleState).Distinct().Count());
        }
        Assert.False(Scene.Get<Animator>("GameOver").GetBool("open"));
    }

    [Fact]
    public void ThePlayerShootsTowardThePointer()
    {
        Scene.Load("dual");
        int loaded = Scene.Shown("PlayerShooter");

        Scene.Do("shoot -6 2");

        GameObject shot = Scene.Fired();
        Assert.False(Mechanics(shot).isCpu);
        Assert.True(Mechanics(shot).isShooted);
        Assert.Equal(Scene.Colours[loaded], Mechanics(shot).currentBubbleState.ToString());
        // The shot flies from the shooter toward the pointer: (-6, 2) less (1.8, 8.5) puts the
        // shooter at (-7.8, -6.5).
        Assert.Equal(Scene.Angle(new Vector3(1.8f, 8.5f, 0)), Scene.Angle(shot.GetComponent<Rigidbody2D>().velocity), 2);
        Assert.Equal(110f, Vector2.Distance(shot.GetComponent<Rigidbody2D>().velocity, Vector2.zero), 2);
        Assert.Equal(1, Scene.Get<AudioSource>("PlayerShooter").timesPlayed);
    }

    [Fact]
    public void TheComputerShootsAtItsOwnGridEveryHalfToOneSecond()
    {
        Scene.Load("dual");
        AudioSource shots = Scene.Get<AudioSource>("CpuShooter");
        // The computer has already fired once by the time the scene is loaded.
        Assert.Equal(1, shots.timesPlayed);

        // 180 frames of 0.0167 s come to about 3 s, so a shot every 0.5 to 1 s gives 3 to 6 in
        // all.
        for (int frame = 0; frame < 180; frame++)
        {
            int before = shots.timesPlayed;
            Scene.Do("wait 0.0167");
            if (shots.timesPlayed > before)
            {
                // The aim is a point with x from 0 to 5 and y from -1.1 to 2.2, seen from (2.5, -6.5).
                float turn = Scene.Get<Transform>("CpuShooter").rotation.eulerAngles.z;
                // The bounds are the directions from (2.5, -6.5) to the aim's lowest corners (5,
                // -1.1) and (0, -1.1), each less 90.
                Assert.InRange(turn, Scene.Angle(new Vector3(2.5f, 5.4f, 0)) - 90, Scene.Angle(new Vector3(-2.5f, 5.4f, 0)) - 90);
            }
        }

        Assert.InRange(shots.timesPlayed, 3, 6);
        BubbleMechanics2[] fired = Object.FindObjectsOfType<BubbleMechanics2>().Where(b => b.isShooted).ToArray();
        Assert.NotEmpty(fired);
        Assert.All(fired, b => Assert.True(b.isCpu));
    }

    [Fact]
    public void AFiredBubbleSnapsByFourFifthsOfTheRadiusAndAMatchOfThreePops()
    {
        Scene.LoadEmpty("Dual");
        int colour = Scene.Shown("PlayerShooter"), other = (colour + 1) % 6;
        GameObject a = Scene.Bubble(-8.6f, 3, colour), b = Scene.Bubble(-7.8f, 3, colour);
        GameObject c = Scene.Bubble(-7f, 3, other), d = Scene.Bubble(-6.2f, 3, other);
        // 0.6807 is 2 · sin(45) · 0.4, with 45 taken as radians (sin ≈ 0.851), and x -9 is one
        // radius left of a. That makes a the hanging bubble's top-right neighbour, its only link.
        GameObject hanging = Scene.Bubble(-9f, 3 - 0.6807f, other);
        // The wait lets the new bubbles start and link to their neighbours before the shot.
        Scene.Do("wait 0.1");
        Assert.Equal(a, Mechanics(hanging).topRight);

        Scene.Do("shoot -7.8 0");
        GameObject shot = Scene.Fired();
        Scene.Do("wait 0.2");

        Vector3 offset = shot.transform.position - b.transform.position;
        // The shot settles below and right of b: 2 · cos(45) · 0.4 ≈ 0.420 across and 0.681 down.
        Assert.Equal(2 * Mathf.Cos(45) * 0.4f, offset.x, 3);
        Assert.Equal(-2 * Mathf.Sin(45) * 0.4f, offset.y, 3);
        // a, b and the shot make three of one colour and pop; the hanging bubble loses its only
        // link and goes too. A destroyed object compares equal to null.
        Assert.True(a == null && b == null && shot == null);
        Assert.True(hanging == null);
        Assert.True(c != null && d != null);
        Assert.True(Scene.Get<AudioSource>("DualGameManager").timesPlayed >= 3);
        Assert.NotNull(GameObject.Find("Particle(Clone)"));
    }

    [Fact]
    public void BothGridsSink()
    {
        Scene.Load("dual");
        GameObject player = Side(false)[0], cpu = Side(true)[0];
        float playerY = player.transform.position.y, cpuY = cpu.transform.position.y;

        Scene.Do("wait 2");

        // Two seconds of play lower each grid by 0.1.
        Assert.Equal(playerY - 0.1f, player.transform.position.y, 3);
        Assert.Equal(cpuY - 0.1f, cpu.transform.position.y, 3);
    }

    [Fact]
    public void EachSidesTriggerAddsARowToItsOwnGrid()
    {
        Scene.Load("dual");

        Scene.Do("wait 14");

        GameObject[] player = Side(false).Where(b => b.transform.position.y > 4.7f).ToArray();
        GameObject[] cpu = Side(true).Where(b => b.transform.position.y > 4.7f).ToArray();
        // After 14 s each grid has a new 10-wide top row starting one radius left of its spawn:
        // -11 - 0.4 and -0.7 - 0.4.
        Assert.Equal(10, player.Length);
        Assert.Equal(-11.4f, player.Min(b => b.transform.position.x), 3);
        Assert.Equal(10, cpu.Length);
        Assert.Equal(-1.1f, cpu.Min(b => b.transform.position.x), 3);
    }

    [Theory]
    [InlineData(true, "Winner")]
    [InlineData(false, "Looser")]
    public void TheSideWhoseGridReachesTheDeadZoneLoses(bool cpuGrid, string picture)
    {
        Scene.LoadEmpty("Dual");
        Admanager.GameState = 0;
        // Two bubbles placed near the dead zone end the game for the side that owns them, so a
        // computer grid there makes the player the winner.
        Scene.Bubble(-12, -3.95f, 0, cpuGrid);
        Scene.Bubble(-11.2f, -3.95f, 0, cpuGrid);

        Scene.Do("wait 1.5");
        // The counts and the height are taken after the game has ended; the player's shot, the
        // computer and the sinking must all stay still from then on.
        int cpuShots = Scene.Get<AudioSource>("CpuShooter").timesPlayed;
        float y = Scene.Grid()[0].transform.position.y;
        Scene.Do("shoot -7.8 0");
        Scene.Do("wait 2");

        Assert.True(Manager().IsGameOver);
        Assert.Equal(picture, Scene.Get<Image>("WinnerLooser").sprite.name);
        Assert.True(Scene.Get<Animator>("GameOver").GetBool("open"));
        Assert.Equal(2, Admanager.GameState);
        Assert.Equal(cpuShots, Scene.Get<AudioSource>("CpuShooter").timesPlayed);
        Assert.Equal(0, Scene.Get<AudioSource>("PlayerShooter").timesPlayed);
        Assert.Equal(y, Scene.Grid()[0].transform.position.y);
    }

    [Fact]
    public void WhilePausedNothingSinksAndTheComputerHoldsFire()
    {
        Scene.Load("dual");
        AudioSource cpuShots = Scene.Get<AudioSource>("CpuShooter");
        GameObject bubble = Scene.Grid()[0];

        Scene.Do("pause");
        int shots = cpuShots.timesPlayed;
        float y = bubble.transform.position.y;
        Scene.Do("wait 2");
        Assert.True(Manager().isPause && Scene.Get<Animator>("pausepanel").GetBool("Pause"));
        Assert.Equal(shots, cpuShots.timesPlayed);
        Assert.Equal(y, bubble.transform.position.y);

        Scene.Do("resume");
        Scene.Do("wait 2");
        Assert.False(Manager().isPause || Scene.Get<Animator>("pausepanel").GetBool("Pause"));
        Assert.True(cpuShots.timesPlayed > shots);
        Assert.True(bubble.transform.position.y < y);

        // The Escape key pauses just as the pause button does.
        Scene.Do("esc");
        Assert.True(Manager().isPause);
    }

    [Fact]
    public void RestartReloadsTheSceneUnpaused()
    {
        Scene.Load("dual");
        DualGameManager before = Manager();
        Scene.Do("shoot -6 2");
        Scene.Do("pause");

        Scene.Do("restart");

        // The reload destroys the old manager, so the reference taken before it now equals null.
        Assert.True(before == null);
        Assert.Equal("Dual", Application.loadedLevelName);
        Assert.False(Manager().isPause || Scene.Get<Animator>("pausepanel").GetBool("Pause"));
        // 132 is both sides' 66 bubbles laid out again.
        Assert.Equal(132, Scene.Grid().Length);
        Assert.Equal(0, Scene.Get<AudioSource>("PlayerShooter").timesPlayed);
    }

    [Fact]
    public void ExitAndMenuGoBackToTheMainMenu()
    {
        Scene.Load("dual");
        Scene.Do("exit");
        Assert.Equal("MainMenu", Application.loadedLevelName);

        Scene.Do("dual");
        Scene.Do("menu");
        // The menu command ends on the first registered scene, and none of the dual scene's
        // objects survive the load.
        Assert.Equal(0, Application.loadedLevel);
        Assert.Null(GameObject.Find("DualGameManager"));
    }
}
