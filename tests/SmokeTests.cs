using Xunit;

public class SmokeTests : GameTest
{
    [Fact]
    public void LaunchShowsHome()
    {
        Assert.Equal(0, UnityEngine.EngineHost.ActiveScene);
        Assert.Equal("Play", TextOf("playLabel"));
    }
}
