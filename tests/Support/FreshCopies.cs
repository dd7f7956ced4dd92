using System;
using System.IO;
using System.Reflection;
using System.Runtime.Loader;

/// <summary>
/// Fresh copies of the game, the engine stand-in, the start and these tests (the runtime's own assemblies are shared),
/// so a game booted in them keeps its statics apart from the other tests.
/// </summary>
public sealed class FreshCopies : AssemblyLoadContext
{
    static readonly string[] Own = { "Game", "Stubs", "Start", "Game.Tests" };

    FreshCopies() : base("fresh copies") { }

    protected override Assembly Load(AssemblyName name)
    {
        return Array.IndexOf(Own, name.Name) >= 0 ? LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, name.Name + ".dll")) : null;
    }

    /// <summary>Runs the static method <paramref name="method"/> of <paramref name="type"/> in fresh copies, in the data
    /// folder given; the data folder and the standard output are restored afterwards.</summary>
    public static object Run(string dataDir, Type type, string method, params object[] arguments)
    {
        Assembly tests = new FreshCopies().LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, Path.GetFileName(type.Assembly.Location)));
        MethodInfo run = tests.GetType(type.FullName).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Static);
        string old = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
        TextWriter console = Console.Out;
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", dataDir);
        try { return run.Invoke(null, arguments); }
        finally
        {
            Environment.SetEnvironmentVariable("GAME_DATA_DIR", old);
            Console.SetOut(console);
        }
    }
}
