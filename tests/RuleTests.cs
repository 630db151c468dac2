/*
 * Checks rules that both bubble scenes share, using the Scene helpers. Clearing a bubble's links
 * must also clear the links back to it. A shot pops only the groups of its own colour. Touching
 * bubbles of one colour must end up in one group, whatever order they start in. SetType must map
 * numbers onto the seven colours, with numbers outside 0 to 6 falling back to Red. The host must
 * answer a bad command with a reason and still carry out the next good one.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The rules that the jobs rest on: links, groups, colours and the host's commands.</summary>
public class RuleTests
{
    /// <summary>
    /// Vertical step between a row and the row hung below it; the pairs in the shot test sit one
    /// step under the top row, so they touch it.
    /// </summary>
    const float RowHeight = 0.8509035f;

    [Theory]
    [InlineData("single", 0)]
    [InlineData("dual", -7.8f)]
    public void LinksAreClearedOnBothEnds(string scene, float x)
    {
        Scene.Load(scene);
        GameObject inner = Scene.Grid().OrderBy(b => Vector2.Distance(b.transform.position, new Vector2(x, 3))).First();
        dynamic bubble = Scene.Mechanics(inner);
        GameObject[] neighbours = { bubble.topLeft, bubble.topRight, bubble.left, bubble.right, bubble.bottomLeft, bubble.bottomRight };
        Assert.All(neighbours, n => Assert.NotNull(n));

        bubble.SetAdjacentNull();

        // The ?? chain gives null only when all six links are null, so one assertion covers every
        // side.
        Assert.Null(bubble.topLeft ?? bubble.topRight ?? bubble.left ?? bubble.right ?? bubble.bottomLeft ?? bubble.bottomRight);
        // Links are two-way, so each former neighbour is checked for a leftover reference back to
        // the inner bubble.
        foreach (GameObject neighbour in neighbours)
        {
            dynamic other = Scene.Mechanics(neighbour);
            Assert.DoesNotContain(inner, new GameObject[] { other.topLeft, other.topRight, other.left, other.right, other.bottomLeft, other.bottomRight });
        }
    }

    // Two pairs with a gap between them, hanging from a row of another colour; the shot fills the gap.
    [Theory]
    [InlineData(true, 0)]
    [InlineData(false, 5)]
    public void AShotPopsEveryGroupItJoinsOnlyWhenTheyMatchItsColour(bool sameColour, int left)
    {
        Scene.LoadEmpty("SinglePlayer");
        // Colours are worked mod 6. For example, shot 4 gives pairs 4 (same) or 5, and row 0. The
        // row therefore never matches the shot, and the pairs match it only when sameColour is
        // true.
        int shot = Scene.Shown("Shooter"), pairs = sameColour ? shot : (shot + 1) % 6, row = (shot + 2) % 6;
        GameObject[] top = new[] { -1.5f, -0.5f, 0.5f, 1.5f }.Select(x => Scene.Bubble(x, 3, row)).ToArray();
        // The pairs sit at x -2, -1 and 1, 2, leaving the slot at x 0 empty for the shot aimed
        // there.
        GameObject[] pair = new[] { -2f, -1f, 1f, 2f }.Select(x => Scene.Bubble(x, 3 - RowHeight, pairs)).ToArray();
        // The wait lets each bubble's Start run, so links and groups exist before the shot.
        Scene.Do("wait 0.1");

        Scene.Do("shoot 0 0");
        GameObject fired = Scene.Fired();
        Scene.Do("wait 0.2");

        Assert.All(top, b => Assert.True(b != null));
        // Destroyed objects compare equal to null through Unity's operator. With a match, the shot
        // joins both pairs into one group of five and all of them go, giving 0. Otherwise the four
        // pair bubbles and the shot remain, giving 5.
        Assert.Equal(left, pair.Count(b => b != null) + (fired == null ? 0 : 1));
    }

    // Laid out right to left, so each bubble's right neighbour has started and holds a group already.
    [Theory]
    [InlineData("SinglePlayer", 0, 1)]
    [InlineData("Dual", -7.8f, 0.8f)]
    public void TouchingBubblesOfOneColourShareOneGroupWhicheverStartsFirst(string scene, float x, float spacing)
    {
        Scene.LoadEmpty(scene);
        GameObject[] row = new[] { x + spacing, x, x - spacing }.Select(at => Scene.Bubble(at, 3, 0)).ToArray();
        Scene.Do("wait 0.1");

        // A count of 3 on every bubble shows the groups merged rather than each later bubble
        // keeping a group of its own.
        Assert.All(row, b => Assert.Equal(3, Scene.Mechanics(b).GetNumberOfBubbles));
    }

    [Fact]
    public void SetTypeMapsNumbersToColoursInTheSpritesOrder()
    {
        GameObject prefab = Engine.Prefab("Bubble");
        BubbleMechanics single = prefab.AddComponent<BubbleMechanics>();
        BubbleMechanics2 dual = prefab.AddComponent<BubbleMechanics2>();

        // Numbers 0 to 6 must follow Scene.Colours. Below, 7 and -1 fall outside that range and
        // both land on Red.
        for (int number = 0; number < 7; number++)
        {
            single.SetType(number);
            dual.SetType(number);
            Assert.Equal(Scene.Colours[number], single.currentBubbleState.ToString());
            Assert.Equal(Scene.Colours[number], dual.currentBubbleState.ToString());
        }
        single.SetType(7);
        dual.SetType(-1);
        Assert.Equal(BubbleMechanics.BubbleState.Red, single.currentBubbleState);
        Assert.Equal(BubbleMechanics2.BubbleState2.Red, dual.currentBubbleState);
    }

    [Fact]
    public void TheHostAnswersACommandItCannotCarryOutAndGoesOn()
    {
        Scene.Load("single");

        // Each bad command returns text starting with its reason, not the empty string that
        // Scene.Do requires.
        Assert.StartsWith("unknown command", Host.Command("jump"));
        Assert.StartsWith("shoot needs", Host.Command("shoot 1"));
        Assert.StartsWith("wait needs", Host.Command("wait soon"));
        Assert.StartsWith("this scene has no restart", Host.Command("restart"));
        Scene.Do("shoot 0 0");
        // A count of 1 shows that none of the bad commands fired and that the good one still ran.
        Assert.Equal(1, Scene.Get<GameManager>("GameManager").shots);
    }
}
