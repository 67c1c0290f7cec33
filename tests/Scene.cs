using System;
using System.IO;
using Xunit;

// Tests change the engine's static settings, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Scene
{
    /// <summary>The scene's components, loaded as the example loads them.</summary>
    public static GameManager Load()
    {
        return Program.LoadScene(false);
    }

    /// <summary>Runs the action and gives what it logged as errors.</summary>
    public static string Errors(Action action)
    {
        var saved = Console.Error;
        var errors = new StringWriter();
        Console.SetError(errors);
        try
        {
            action();
        }
        finally
        {
            Console.SetError(saved);
        }
        return errors.ToString();
    }
}
