/*
 * Runs the program's Main and asserts it returns 0.
 */
using Xunit;

public class StartTests : TestScene
{
    [Fact]
    public void TheStartPlaysTheTowLevelToSuccess()
    {
        Assert.Equal(0, Program.Main());
    }
}
