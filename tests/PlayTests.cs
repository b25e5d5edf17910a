using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

[Collection("launcher")]
public class PlayTests : Harness
{
    // Starts the launcher on a ready game folder, types the nick and clicks JOGAR AGORA; returns the folder.
    string PlayAs(string nick)
    {
        string game = GameFolder(Path.Combine(Data, "gta"), true);
        WriteConfig("", game);
        Make();
        Get<TextBox>("nick").Text = nick;
        Click("JOGAR AGORA");
        return game;
    }

    [Fact]
    public void PlayStartsSampConnectedToTheServerAndRemembersTheNameAndFolder()
    {
        string game = PlayAs("Jogador_1");
        Assert.Empty(Messages);
        Assert.Equal("SA-MP iniciado. Confira a conexao no jogo.", Text("status"));
        string recorded = Path.Combine(game, "samp-args.txt");
        Assert.True(Wait(() => File.Exists(recorded) && File.ReadAllText(recorded).Length > 0), "samp.exe did not start");
        Assert.Equal("127.0.0.1:27437", File.ReadAllText(recorded).Trim());
        Assert.Equal(new[] { "Jogador_1", game }, File.ReadAllLines(Config));
        using (RegistryKey key = Registry.CurrentUser.OpenSubKey("Software\\SAMP"))
        {
            Assert.Equal("Jogador_1", key.GetValue("PlayerName"));
            Assert.Equal(Path.Combine(game, "gta_sa.exe"), key.GetValue("gta_sa_exe"));
        }
    }

    [Fact]
    public void PlayRefusesANickWithASpace()
    {
        string game = PlayAs("Jogador 1");
        Assert.Equal("Digite um nome SA-MP valido (3 a 24 caracteres, sem espacos).", Messages.Single());
        System.Threading.Thread.Sleep(1000);
        Assert.False(File.Exists(Path.Combine(game, "samp-args.txt")));
        Assert.Null(Registry.CurrentUser.OpenSubKey("Software\\SAMP"));
    }

    [Theory]
    [InlineData("config", "Cliente pronto", "JOGAR AGORA")]
    [InlineData("registry", "Instalacao incompleta", "CONCLUIR INSTALACAO")]
    [InlineData("detection", "Cliente pronto", "JOGAR AGORA")]
    public void StartTakesTheFolderFromConfigThenRegistryThenDetection(string source, string state, string button)
    {
        string game = source == "detection" ? GameFolder(GamePath, true) : GameFolder(Path.Combine(Data, "gta"), source == "config");
        if (source == "config") WriteConfig("Jogador_1", game);
        if (source == "registry") using (RegistryKey key = Registry.CurrentUser.CreateSubKey("Software\\SAMP")) key.SetValue("gta_sa_exe", Path.Combine(game, "gta_sa.exe"));
        Make();
        Assert.Equal(source == "config" ? "Jogador_1" : "", Text("nick"));
        Assert.Equal(game, Text("folder"));
        Assert.Equal(state, Text("clientState"));
        Assert.Equal(button, Text("playButton"));
    }

    [Fact]
    public void OptionsDetectsAndSavesTheFolder()
    {
        string typed = GameFolder(Path.Combine(Data, "gta"), true);
        Make();
        string detected = GameFolder(GamePath, false);
        string seen = null;
        OnDialog = dialog =>
        {
            TextBox field = dialog.Controls.OfType<TextBox>().Single();
            Find(dialog, "Detectar").PerformClick();
            seen = field.Text;
            field.Text = typed;
            Find(dialog, "Salvar").PerformClick();
        };
        Click("OPCOES");
        Assert.Equal(detected, seen);
        Assert.Equal(typed, Text("folder"));
        Assert.Equal(typed, File.ReadAllLines(Config)[1]);
        Assert.Equal("Cliente pronto", Text("clientState"));
    }
}
