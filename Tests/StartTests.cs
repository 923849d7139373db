using Xunit;

public class StartTests
{
    [Fact]
    public void DefaultBattleOpensWithTheFirstSideActing()
    {
        GameHost host = Play.Battle();
        Assert.Contains("東軍の行動。", Play.Text("CameraCanvas/MessagePanel/MessageText").Replace("<color=#FF7D7D>", "").Replace("</color>", ""));
        Assert.True(GameHost.FindPath("CameraCanvas/StateActionEndButton").GetComponent<UnityEngine.UI.Button>().interactable);
    }
}
