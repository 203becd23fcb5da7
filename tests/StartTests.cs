using Xunit;

public class StartTests
{
    [Fact]
    public void PreloaderGoesToTheMenuConnectedInTheLobby()
    {
        Harness.Start();
        Harness.ToMenu();
        Assert.Equal("Custom", PhotonNetwork.lobby.Name);
    }
}
