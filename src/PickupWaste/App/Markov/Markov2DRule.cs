using System;

namespace PickupWaste.App.Markov
{
    /// <summary>
    /// A small 2D Markov rule: pattern-match + replacement at the same location.
    /// Row 0 is TOP row, and subsequent rows go DOWN.
    /// All rows must have the same width.
    /// </summary>
    public sealed class Markov2DRule
    {
        /// <summary>
        /// Pattern element array (height rows). Each row has same width.
        /// </summary>
        public byte[][] Pattern { get; }

        /// <summary>
        /// Replacement element array (height rows). Must match Pattern shape.
        /// </summary>
        public byte[][] Replacement { get; }

        /// <summary>
        /// If true, once this rule fires, the generator should stop processing further rules / re-sweeps.
        /// </summary>
        public bool IsTerminal { get; }

        /// <summary>
        /// Optional transformation mode: apply rotations/reflections.
        /// If you don't need this, keep None.
        /// </summary>
        public TransformMode Transforms { get; }

        public int Height => Pattern.Length;
        /// <summary>
        /// The constructor always requires at least one row, so the zero fallback applies only if
        /// that is bypassed.
        /// </summary>
        public int Width => Pattern.Length > 0 ? Pattern[0].Length : 0;

        public Markov2DRule(byte[][] pattern, byte[][] replacement, bool isTerminal = false, TransformMode transforms = TransformMode.None)
        {
            if (pattern == null) throw new ArgumentNullException(nameof(pattern));
            if (replacement == null) throw new ArgumentNullException(nameof(replacement));
            if (pattern.Length == 0) throw new ArgumentException("Pattern must have at least 1 row", nameof(pattern));
            // Equal heights must be checked before the row loop, which indexes replacement by
            // pattern row.
            if (pattern.Length != replacement.Length) throw new ArgumentException("Pattern and Replacement height mismatch");

            int w = pattern[0].Length;
            if (w == 0) throw new ArgumentException("Pattern must have at least 1 column", nameof(pattern));

            for (int r = 0; r < pattern.Length; r++)
            {
                if (pattern[r] == null || pattern[r].Length != w)
                    throw new ArgumentException("Pattern rows must have same length");
                if (replacement[r] == null || replacement[r].Length != w)
                    throw new ArgumentException("Replacement rows must match pattern size");
            }

            // The arrays are kept by reference, not copied, so later edits by the caller skip the
            // checks above.
            Pattern = pattern;
            Replacement = replacement;
            IsTerminal = isTerminal;

            // A 1x1 pattern looks the same under every rotation or reflection, so transforms are
            // forced to None for it.
            Transforms = (pattern.Length <= 1 && pattern[0].Length <= 1) ? TransformMode.None : transforms;
        }

        public enum TransformMode
        {
            None = 0,
            Rotations = 1,
            All = 2,
        }
    }
}
