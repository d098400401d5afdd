/*
 * Runs three scene components without the rest of the program, each test starting from
 * Engine.Reset so no earlier scene is left over. The letter spacing is fed a hand-made vertex
 * stream and judged by the x positions it writes back. The flicker is stepped in 0.01 s frames
 * while each change of a canvas group's alpha is recorded. The world UI container is judged by the
 * text it writes to the console after checking which boundary renderers are visible.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Components that a scene of the program can carry on their own.</summary>
public class ComponentTests : GameTest
{
    [Fact]
    public void LetterSpacingSpreadsLettersByPercentOfTheFontSizeKeepingAlignment()
    {
        Engine.Reset();
        GameObject label = new GameObject("Label", typeof(RectTransform), typeof(Text));
        Text text = label.GetComponent<Text>();
        text.text = "AB\nC";
        text.fontSize = 20;
        LetterSpacing spacing = label.AddComponent<LetterSpacing>();
        spacing.spacing = 10;

        Func<TextAnchor, float[]> offsets = alignment =>
        {
            text.alignment = alignment;
            // Six vertices a character, the newline's included, all at the origin.
            VertexHelper mesh = new VertexHelper();
            // Four characters of six vertices each (A, B, the newline and C), so any x that is not
            // zero after ModifyMesh came from the spacing.
            mesh.AddUIVertexTriangleStream(Enumerable.Repeat(new UIVertex(), 6 * 4).ToList());
            spacing.ModifyMesh(mesh);
            List<UIVertex> verts = new List<UIVertex>();
            mesh.GetUIVertexStream(verts);
            // 0, 6 and 18 are the first vertices of A, B and C; index 12 is the newline, and C
            // starts a second line of one letter.
            return new[] { 0, 6, 18 }.Select(i => verts[i].position.x).ToArray();
        };

        // 10 percent of 20 is 2 units a letter; centring shifts the line back by half its growth.
        Assert.Equal(new[] { 0f, 2f, 0f }, offsets(TextAnchor.UpperLeft));
        Assert.Equal(new[] { -1f, 1f, 0f }, offsets(TextAnchor.MiddleCenter));
        // Right alignment moves the line back by its whole growth: A at -2 and B at 2 - 2 = 0,
        // while C, alone on its line, has nothing to spread and stays at 0.
        Assert.Equal(new[] { -2f, 0f, 0f }, offsets(TextAnchor.LowerRight));
    }

    [Fact]
    public void FlickerTogglesTheAlphaThreeOrFourTimesThenRestsAtOne()
    {
        Engine.Reset();
        CanvasGroup group = new GameObject("Sign", typeof(CanvasGroup), typeof(SpriteFlickerEffect)).GetComponent<CanvasGroup>();
        List<float> alphas = new List<float>();
        float firstDrop = -1;
        // A flicker lasts under 0.4 s and the next comes at least 1 s after it.
        for (float time = 0; firstDrop < 0 ? time < 4.5f : time < firstDrop + 0.6f; time += 0.01f)
        {
            Engine.Frame(0.01f);
            // Only changes are kept, so the list reads as the sequence of alpha levels rather than
            // one entry per frame.
            if (alphas.Count == 0 || alphas[alphas.Count - 1] != group.alpha)
                alphas.Add(group.alpha);
            if (firstDrop < 0 && group.alpha < 1)
                firstDrop = time;
        }

        Assert.InRange(firstDrop, 0.5f, 4.1f);
        Assert.Equal(new[] { 1f, 0.5f, 1f, 0.5f, 1f }, alphas);
    }

    [Fact]
    public void WorldUIContainerLogsWhetherItsBoundariesAreAllVisible()
    {
        Engine.Reset();
        WorldUIContainer container = new GameObject("WorldUI", typeof(WorldUIContainer)).GetComponent<WorldUIContainer>();
        container.boundaries = new GameObject("Boundaries").transform;
        foreach (string side in new[] { "Right", "Left", "Top", "Bottom" })
        {
            GameObject edge = new GameObject(side, typeof(MeshRenderer));
            edge.transform.SetParent(container.boundaries);
            // Every edge but Top reports visible, so both side edges are seen while the top one is
            // not.
            edge.GetComponent<MeshRenderer>().isVisible = side != "Top";
        }

        TextWriter console = Console.Out;
        StringWriter log = new StringWriter();
        // Output is captured in a StringWriter, and the finally block puts the console back even
        // if the call throws, so later tests write to the real console.
        Console.SetOut(log);
        try
        {
            container.fitBoundsToCamera();
        }
        finally
        {
            Console.SetOut(console);
        }
        Assert.Contains("UI Width Fits", log.ToString());
        Assert.Contains("UI Too Tall", log.ToString());
    }
}
