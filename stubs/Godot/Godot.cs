// Stand-in for the Godot engine's C# API (GodotSharp runs only inside the engine).
using System.Collections.Generic;

namespace Godot
{
    /// <summary>A class that GDScript sees.</summary>
    public class GlobalClassAttribute : System.Attribute
    {
    }

    /// <summary>A reference-counted object.</summary>
    public class RefCounted
    {
    }

    /// <summary>Any engine value.</summary>
    public readonly record struct Variant(object Value)
    {
        /// <summary>
        /// Keeps the byte as is, so it differs as a dictionary key from a Variant made from the
        /// same int. Godot stores both as one 64-bit integer.
        /// </summary>
        public static implicit operator Variant(byte value) => new(value);
        public static implicit operator Variant(int value) => new(value);
        public static implicit operator Variant(string value) => new(value);
        public static implicit operator Variant(Collections.Array value) => new(value);
        public static implicit operator Variant(Collections.Dictionary value) => new(value);
        public string AsString() => $"{Value}";
        public int AsInt32() => System.Convert.ToInt32(Value);
        public Collections.Array AsGodotArray() => (Collections.Array)Value;
        public Collections.Dictionary AsGodotDictionary() => (Collections.Dictionary)Value;
    }
}

namespace Godot.Collections
{
    /// <summary>A list of variants.</summary>
    public class Array : List<Variant>
    {
    }

    /// <summary>A variant-to-variant dictionary.</summary>
    public class Dictionary : Dictionary<Variant, Variant>
    {
    }
}
