// The boot, from the host's boot root to UpdateWin's Enter button, and what Enter opens for a new
// and for a returning player.
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StartTest
{
    [Fact]
    public void NewPlayerEntersMission1001AndSeesTheComic()
    {
        // An empty save is a new player, so Enter should lead straight into mission 1001 with its
        // comic shown on top.
        TestWorld.BootAndEnter();
        TestWorld.Until(() => WindowMgr.Instance.HasShow("CartoonSimpleWin"));
        Assert.Equal("Chapter1", SceneManager.GetActiveScene().name);
        TestWorld.Until(() => !WindowMgr.Instance.HasShow("LoadingWin"), 5);
        // The loading window is hidden but kept: HasShow is false while GetWindow still returns
        // it.
        Assert.NotNull(WindowMgr.Instance.GetWindow<LoadingWin>("LoadingWin"));
        Assert.Equal(1, DataUtils.GetIntData("alreadyenterlevel_1001", 0));
        // Entering the mission costs one energy, leaving one less than GetEnergy()[0].
        Assert.Equal(GlobalConfMgr.Instance.GetEnergy()[0] - 1, ItemComponent.Instance.Energy);
        Assert.Contains("[CartoonSimpleWin]", Program.Screen());
    }

    [Fact]
    public void ReturningPlayerEntersTheMap()
    {
        // Stars on mission 1001 and the firstplay flag make a returning player, whose Enter opens
        // the map.
        TestWorld.BootAndEnter(("chapterstarkey_1_1001", 3), ("firstplay", 1));
        TestWorld.Until(() => WindowMgr.Instance.HasShow("MainWin"));
        Assert.Equal("Main", SceneManager.GetActiveScene().name);
        TestWorld.Until(() => !WindowMgr.Instance.HasShow("LoadingWin"), 5);
        Assert.False(WindowMgr.Instance.HasShow("CartoonSimpleWin"));
    }
}
