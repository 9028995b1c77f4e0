/*
 * Exposes the Markov interpreter to Godot scripts by turning Godot arguments into plain C# values
 * and turning the grid results back into nested Godot arrays. Each call builds a fresh
 * interpreter, so calls share no state and the same text, seed and arguments go to it unchanged.
 */
using Godot;
using PickupWaste.App.Markov;

/// <summary>
/// Wrapper to expose Markov2DInterpreter to Godot.
/// </summary>
[GlobalClass]
public partial class Markov2DWrapper : RefCounted
{
    public Godot.Collections.Array Interpret(string ma2String, int seed, Godot.Collections.Dictionary args = null)
    {
        var interpreter = new Markov2DInterpreter();
        
        // A null args dictionary is passed on as null rather than as an empty dictionary;
        // otherwise every key and value goes through AsString, so two keys with the same string
        // form keep only the later value.
        System.Collections.Generic.Dictionary<string, string> dictArgs = null;
        if (args != null)
        {
            dictArgs = new System.Collections.Generic.Dictionary<string, string>();
            foreach (var key in args.Keys)
            {
                dictArgs[key.AsString()] = args[key].AsString();
            }
        }
        
        var result = interpreter.Interpret(ma2String, seed, dictArgs);
        
        var gdArray = new Godot.Collections.Array();
        // Each row is copied using its own length, so rows of different widths keep their shape in
        // the output.
        for (int i = 0; i < result.Length; i++)
        {
            var rowArr = new Godot.Collections.Array();
            for (int j = 0; j < result[i].Length; j++)
            {
                rowArr.Add(result[i][j]);
            }
            gdArray.Add(rowArr);
        }
        return gdArray;
    }

    public Godot.Collections.Array InterpretWithHistory(string ma2String, int seed, Godot.Collections.Dictionary args = null)
    {
        var interpreter = new Markov2DInterpreter();
        
        System.Collections.Generic.Dictionary<string, string> dictArgs = null;
        if (args != null)
        {
            dictArgs = new System.Collections.Generic.Dictionary<string, string>();
            foreach (var key in args.Keys)
            {
                dictArgs[key.AsString()] = args[key].AsString();
            }
        }
        
        var history = interpreter.InterpretWithHistory(ma2String, seed, dictArgs);
        
        var gdHistory = new Godot.Collections.Array();
        // Each history step becomes one dictionary whose map holds that step's grid as nested
        // rows, alongside its start_line, end_line and code.
        foreach (var step in history)
        {
            var mapContent = step.Map;
            var mapRows = new Godot.Collections.Array();
            for (int i = 0; i < mapContent.Length; i++)
            {
                var rowArr = new Godot.Collections.Array();
                for (int j = 0; j < mapContent[i].Length; j++)
                {
                    rowArr.Add(mapContent[i][j]);
                }
                mapRows.Add(rowArr);
            }
            
            var stepDict = new Godot.Collections.Dictionary
            {
                { "map", mapRows },
                { "start_line", step.StartLine },
                { "end_line", step.EndLine },
                { "code", step.Code }
            };
            gdHistory.Add(stepDict);
        }
        
        return gdHistory;
    }
}
