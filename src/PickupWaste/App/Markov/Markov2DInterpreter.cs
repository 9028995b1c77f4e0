/*
 * Runs a two-dimensional rewrite script: placeholders are substituted, a grid line sets the
 * starting map, and each block of consecutive rule lines becomes one multi-row rule. The first
 * rule that matches anywhere, in any of its allowed variants, is applied at one seeded random
 * position on a fresh copy of the map, and that step is recorded. The search then restarts from
 * the first rule, or stops after a terminal rule or when no rule matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static PickupWaste.App.Markov.Markov2DRule;

namespace PickupWaste.App.Markov
{
    /// <summary>The map after the script's lines StartLine..EndLine (Code) ran.</summary>
    public sealed record Markov2DStep(byte[][] Map, int StartLine, int EndLine, string Code);

    /// <summary>Runs a .ma2 script: a "grid W H C" line, then rules of "PATTERN -> REPLACEMENT [flags]" lines.</summary>
    public sealed class Markov2DInterpreter
    {
        public byte[][] Interpret(string ma2String, int seed, Dictionary<string, string> args = null) =>
            InterpretWithHistory(ma2String, seed, args)[^1].Map;

        public List<Markov2DStep> InterpretWithHistory(string ma2String, int seed, Dictionary<string, string> args = null)
        {
            // Placeholders are swapped as plain text before parsing, so with w=3 the line "grid
            // {w} 2 B" becomes "grid 3 2 B".
            foreach (var arg in args ?? new())
                ma2String = ma2String.Replace("{" + arg.Key + "}", arg.Value);
            var lines = ma2String.Split('\n').Select(l => l.Trim()).ToArray();
            bool IsRule(int i) => i < lines.Length && !lines[i].StartsWith('#') && lines[i].Contains("->");

            var history = new List<Markov2DStep>();
            var rules = new List<(Markov2DRule Rule, int Start, int End)>();
            byte[][] map = null;
            for (int i = 0; i < lines.Length; i++)
            {
                var words = lines[i].Split(' ');
                // The words are width, height and fill character, so "grid 3 2 B" gives two rows
                // of three B bytes.
                if (words[0] == "grid")
                {
                    map = Enumerable.Range(0, int.Parse(words[2])).Select(_ => Enumerable.Repeat((byte)words[3][0], int.Parse(words[1])).ToArray()).ToArray();
                    history.Add(new Markov2DStep(map, i, i, lines[i]));
                }
                // A blank or comment line ends a block; lines start..i become one rule once the
                // next line is not a rule.
                for (int start = i; IsRule(i); i++)
                    if (!IsRule(i + 1)) rules.Add((ParseRule(lines[start..(i + 1)]), start, i));
            }

            var random = new Random(seed);
            for (int k = 0; k < rules.Count; k++)
            {
                var (rule, start, end) = rules[k];
                // Math.Max(0, ...) gives an empty range when a variant is larger than the map, so
                // that variant simply has no matches.
                var matches = (from v in Variants(rule)
                    from y in Enumerable.Range(0, Math.Max(0, map.Length - v.Pattern.Length + 1))
                    from x in Enumerable.Range(0, Math.Max(0, map[0].Length - v.Pattern[0].Length + 1))
                    where v.Pattern.Select((row, r) => map[y + r].AsSpan(x, row.Length).SequenceEqual(row)).All(same => same)
                    select (v.Replacement, x, y)).ToList();
                if (matches.Count == 0) continue;
                // A position matched by several variants appears once per variant, so it is that
                // much more likely to be chosen.
                var (replacement, mx, my) = matches[random.Next(matches.Count)];
                // Rows are copied so maps already stored in earlier steps stay unchanged.
                map = map.Select(r => r.ToArray()).ToArray();
                for (int r = 0; r < replacement.Length; r++)
                    replacement[r].CopyTo(map[my + r], mx);
                history.Add(new Markov2DStep(map, start, end, string.Join("\n", lines[start..(end + 1)])));
                k = rule.IsTerminal ? rules.Count : -1; // the run ends, or starts over from the first rule
            }
            return history;
        }

        private static Markov2DRule ParseRule(string[] lines)
        {
            // Turning "->" into a space leaves pattern, replacement and flags as words; flags from
            // any row apply to the whole rule, and all outranks rotations.
            var rows = lines.Select(l => l.Replace("->", " ").Split(' ', StringSplitOptions.RemoveEmptyEntries)).ToArray();
            var flags = rows.SelectMany(r => r.Skip(2)).ToArray();
            return new Markov2DRule(
                rows.Select(r => Cells(r[0])).ToArray(),
                rows.Select(r => Cells(r[1])).ToArray(),
                flags.Contains("terminal"),
                flags.Contains("all") ? TransformMode.All : flags.Contains("rotations") ? TransformMode.Rotations : TransformMode.None);
        }

        private static IEnumerable<(byte[][] Pattern, byte[][] Replacement)> Variants(Markov2DRule rule)
        {
            var v = (Pattern: rule.Pattern, Replacement: rule.Replacement);
            // Without transforms t starts at 3, so only the rule as written is yielded; rotations
            // yields four quarter turns, and all adds each turn's mirror for eight.
            for (int t = rule.Transforms == TransformMode.None ? 3 : 0; t < 4; t++, v = (Turn(v.Pattern), Turn(v.Replacement)))
            {
                yield return v;
                if (rule.Transforms == TransformMode.All) yield return (Mirror(v.Pattern), Mirror(v.Replacement));
            }
        }

        private static byte[] Cells(string row) => row.Select(c => (byte)c).ToArray();

        private static byte[][] Mirror(byte[][] a) => a.Select(r => Enumerable.Reverse(r).ToArray()).ToArray();

        /// <summary>
        /// Turns clockwise: row c of the result is column c read bottom to top, so [[a,b],[c,d]]
        /// becomes [[c,a],[d,b]].
        /// </summary>
        private static byte[][] Turn(byte[][] a) => Enumerable.Range(0, a[0].Length).Select(c => Enumerable.Reverse(a).Select(r => r[c]).ToArray()).ToArray();
    }
}
