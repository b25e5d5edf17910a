using System.Drawing;
using System.Windows.Forms;
using Xunit;

[Collection("launcher")]
public class StatusTests : Harness
{
    [Fact]
    public void StatusShowsThePlayersTheServerAnswers()
    {
        using (var server = Stub("gameserver.exe", "12 100"))
        {
            try
            {
                System.Threading.Thread.Sleep(1000);
                Make();
                Assert.True(Wait(() => Text("online") != "Verificando servidor..."));
                Assert.Equal("ONLINE  |  12 / 100 jogadores online", Text("online"));
                Assert.Equal(Color.FromArgb(88, 231, 151), Get<Label>("online").ForeColor);
            }
            finally { server.Kill(); server.WaitForExit(); }
        }
    }

    [Fact]
    public void StatusIsUnavailableWithNothingListening()
    {
        Make();
        Assert.True(Wait(() => Text("online") != "Verificando servidor..."));
        Assert.Equal("Status indisponivel - tente jogar", Text("online"));
    }

    [Fact]
    public void CopyIpPutsTheServerAddressOnTheClipboard()
    {
        Make();
        Click("COPIAR IP");
        Assert.Equal("127.0.0.1:27437", Clipboard.GetText());
        Assert.Equal("Endereco copiado.", Text("status"));
    }
}
