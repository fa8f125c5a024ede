using Xunit;

public class SmokeTests
{
    [Fact]
    public void Level1IsPlayedToWellDone()
    {
        World.Launch("Menu");
        Assert.True(World.Click("ButtonLevel1"));
        Assert.True(World.Click("ButtonBlocker"));
        World.RunUntil(() => World.game.lemmings.Count > 0);
        UnityEngine.Engine.Run(1f);
        Assert.True(Program.Tap(0));
        World.RunUntil(() => World.Label("LabelText") == "WELL DONE!", 40);
        Assert.Empty(UnityEngine.Engine.exceptions);
    }
}
