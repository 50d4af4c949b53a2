using UnityEngine;
using Xunit;

public class BootTests
{
    [Fact]
    public void BootReachesTheMenuStartState()
    {
        TestGame.Boot();
        TestGame.Run("wait 2");
        Assert.Equal("Menu", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.True(TestGame.Find<Menu_Start>().gameObject.activeInHierarchy);
        Assert.False(TestGame.Find<MenuMgr>().transform.Find("Level").gameObject.activeSelf);
        Assert.Equal(11, StaticData.StaticDataMgr.mInstance.mLevelDataMap.Count);
    }
}
