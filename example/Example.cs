/*
 * Runs the .ma2 script file named by the first argument, using the seed from the second and the
 * remaining name=value arguments. It prints each step's line range, code and map, then the final
 * map; an exception prints its message and exits with 1.
 */
#:project ../src/PickupWaste.csproj
// Plays Godot's part: prints each step of FILE.ma2, then the final map.
var script = File.ReadAllText(args[0]);
int seed = int.Parse(args[1]);
var scriptArgs = new Godot.Collections.Dictionary();
// Splitting at the first '=' only lets a value itself contain '='.
foreach (var nameValue in args[2..].Select(pair => pair.Split('=', 2)))
    scriptArgs[nameValue[0]] = nameValue[1];
var wrapper = new Markov2DWrapper();
try
{
    foreach (var step in wrapper.InterpretWithHistory(script, seed, scriptArgs))
    {
        var s = step.AsGodotDictionary();
        Console.WriteLine($"lines {s["start_line"].AsInt32()}-{s["end_line"].AsInt32()}:\n{s["code"].AsString()}");
        Print(s["map"]);
    }
    Console.WriteLine("final map:");
    Print(wrapper.Interpret(script, seed, scriptArgs));
}
catch (Exception e)
{
    Console.Error.WriteLine(e.Message);
    return 1;
}
return 0;

static void Print(Godot.Variant map)
{
    foreach (var row in map.AsGodotArray())
        Console.WriteLine(string.Concat(row.AsGodotArray().Select(cell => (char)cell.AsInt32())));
    Console.WriteLine();
}
