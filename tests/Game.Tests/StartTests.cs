using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
    [Fact]
    public void HomeScreenShowsTheSaveAndTheSongList()
    {
        Start();
        Assert.Equal("0", TextAt("HomePageTopView/Bar/Gold"));
        string screen = StandIn.Show();
        foreach (string s in new[] { "\"All\"", "\"Easy\"", "\"Hard\"", "\"Favorites\"", "\"Morning Lantern\"", "\"50\"", "UI_Sign" })
            Assert.Contains(s, screen);

        Data.SyncGoldStar(120, 1);
        Data.SyncGoldStar(5, 2);
        NewRun();
        Start();
        Assert.Equal("120", TextAt("HomePageTopView/Bar/Gold"));
        Assert.Equal("5", TextAt("HomePageTopView/Bar/Stars"));
    }
}
