/*
 * Runs the game on a three-command script, expecting each command echoed after "> " and a missing
 * object reported with "!".
 */
using Xunit;

public class StartTests
{
    [Fact]
    public void StartRunsFramesAndEndsOnQuit()
    {
        using (var run = new StartRun())
        {
            string output = run.Run("wait 1\nshow NoSuchObject\nquit\n");
            Assert.Contains("> wait 1", output);
            Assert.Contains("! no object at 'NoSuchObject'", output);
            Assert.Contains("> quit", output);
        }
    }
}
