/*
 * Checks, through the wrapper with seed 1, that scripts run to the expected maps and that steps
 * carry their line range and code. It also covers how terminal rules, restarts and transforms
 * behave.
 */
using System.Linq;
using Xunit;

namespace PickupWaste.Tests
{
    /// <summary>The wrapper's jobs as Godot calls them, and the interpreter's rules.</summary>
    public class Markov2DWrapperTests
    {
        private static string Rows(Godot.Variant map) =>
            string.Join("/", map.AsGodotArray().Select(row => string.Concat(row.AsGodotArray().Select(cell => (char)cell.AsInt32()))));

        private static string Interpret(string script, Godot.Collections.Dictionary args = null) =>
            Rows(new Markov2DWrapper().Interpret(script, 1, args));

        [Fact]
        public void InterpretReturnsTheFinalMap()
        {
            Assert.Equal("WWW/WWW", Interpret("grid {w} 2 B\nB -> W", new() { { "w", "3" } }));
        }

        [Fact]
        public void InterpretWithHistoryGivesEachStep()
        {
            var steps = new Markov2DWrapper().InterpretWithHistory("grid 2 2 B\n#\nB -> R\nB -> R", 1).Select(s => s.AsGodotDictionary()).ToArray();
            // Either column may be rewritten first, so BR is normalized to RB before comparing.
            Assert.Equal(new[] { "BB/BB", "RB/RB", "RR/RR" }, steps.Select(s => Rows(s["map"]).Replace("BR", "RB")));
            Assert.Equal("2 3 B -> R\nB -> R", $"{steps[1]["start_line"].AsInt32()} {steps[1]["end_line"].AsInt32()} {steps[1]["code"].AsString()}");
        }

        [Fact]
        public void TerminalRuleEndsTheRunAndRulesStartOverAfterEachFiring()
        {
            // Rule one cannot match until rule two turns a B into W; the restart then lets the
            // terminal rule turn it to G, leaving one B.
            Assert.Equal("BG", string.Concat(Interpret("grid 2 1 B\nW -> G terminal\n\nB -> W").Order()));
        }

        [Theory]
        [InlineData("WB -> GG", false)]
        [InlineData("WB -> GG rotations", true)]
        [InlineData("WWB -> GGG\nBBB -> GGG all", true)]
        public void TransformsMatchTurnedAndMirroredPatterns(string rule, bool matches)
        {
            // The two-row first rule fires once, leaving BWW/BBB, which only a vertical WB or a
            // mirrored WWB/BBB can match.
            Assert.Equal(matches, Interpret("grid 3 2 B\nBBB -> BWW\nBBB -> BBB\n\n" + rule) != "BWW/BBB");
        }

        [Fact]
        public void RuleOfUnevenShapeIsRefused()
        {
            Assert.Throws<System.ArgumentException>(() => Interpret("grid 2 1 B\nBB -> W"));
        }
    }
}
