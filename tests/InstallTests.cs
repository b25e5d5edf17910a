using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Windows.Forms;
using Xunit;

[Collection("launcher")]
public class InstallTests : Harness
{
    static readonly string[] BaseClient = { "gta_sa.exe", "models/carro.dff", "data/mapa.dat" };

    public InstallTests() { foreach (string f in Directory.GetFiles(Downloads.Folder)) File.Delete(f); }

    // Serves velnonex-game.zip with these entries, and its manifest (the zip's SHA-256 and size unless given).
    static void Serve(string[] entries, string manifest = null)
    {
        string zip = Path.Combine(Downloads.Folder, "velnonex-game.zip");
        using (ZipArchive archive = new ZipArchive(File.Create(zip), ZipArchiveMode.Create))
            foreach (string name in entries) using (StreamWriter w = new StreamWriter(archive.CreateEntry(name).Open())) w.Write("placeholder");
        byte[] bytes = File.ReadAllBytes(zip);
        using (SHA256 sha = SHA256.Create())
            File.WriteAllText(zip + ".manifest.txt", manifest ?? string.Concat(sha.ComputeHash(bytes).Select(b => b.ToString("x2"))) + "\n" + bytes.Length + "\n");
    }

    void WaitInstalled() { Assert.True(Wait(() => !Get<bool>("installing") && Messages.Count > 0, 60000), "the install did not end"); }

    [Fact]
    public void InstallPutsTheBaseClientInTheGameFolderAndGoesOnToSamp()
    {
        Serve(BaseClient);
        Make();
        Click("INSTALAR AGORA");
        Assert.False(Get<Button>("playButton").Enabled);
        Assert.True(Get<ProgressBar>("progress").Visible);
        Form.Close();
        Assert.Equal("Aguarde a instalacao terminar.", Messages[0]);
        Assert.False(Form.IsDisposed);
        Assert.True(Wait(() => !Get<bool>("installing") && Messages.Count == 2, 60000), "the install did not end");
        foreach (string name in BaseClient) Assert.True(File.Exists(Path.Combine(GamePath, name)), name);
        Assert.Equal(GamePath, File.ReadAllLines(Config)[1]);
        Assert.Equal("Instalacao incompleta", Text("clientState"));
        Assert.Empty(Directory.GetDirectories(Path.GetDirectoryName(GamePath), "stage-*"));
    }

    [Fact]
    public void SampInstallerFailingTheHashCheckIsRefused()
    {
        string game = GameFolder(Path.Combine(Data, "gta"), false);
        WriteConfig("", game);
        using (FileStream f = File.Create(Path.Combine(Downloads.Folder, "samp-install.exe"))) f.SetLength(15531734);
        Make();
        Assert.Equal("Instalacao incompleta", Text("clientState"));
        Click("CONCLUIR INSTALACAO");
        WaitInstalled();
        Assert.Equal("Integridade invalida. Instalacao cancelada.", Messages.Single());
        Assert.Equal("Falha na instalacao.", Text("status"));
        Assert.True(Get<Button>("playButton").Enabled && Get<Button>("settingsButton").Enabled);
        Assert.False(File.Exists(Path.Combine(game, "samp.exe")));
    }

    [Theory]
    [InlineData("manifest", "Manifesto invalido.")]
    [InlineData("hash", "Integridade invalida.")]
    [InlineData("escape", "Caminho invalido no pacote.")]
    [InlineData("incomplete", "Pacote base incompleto.")]
    [InlineData("exists", "Ja existe uma pasta do cliente. Localize-a em OPCOES ou mova-a antes de reinstalar, para preservar seus arquivos.")]
    public void BaseInstallRefusesABadPackage(string fault, string message)
    {
        if (fault == "manifest") Serve(BaseClient, "nao e um manifesto\n");
        else if (fault == "hash") { Serve(BaseClient); File.WriteAllText(Path.Combine(Downloads.Folder, "velnonex-game.zip.manifest.txt"), new string('0', 64) + "\n" + new FileInfo(Path.Combine(Downloads.Folder, "velnonex-game.zip")).Length); }
        else if (fault == "escape") Serve(BaseClient.Concat(new[] { "../fora.txt" }).ToArray());
        else if (fault == "incomplete") Serve(new[] { "gta_sa.exe", "models/carro.dff" });
        else { Serve(BaseClient); Directory.CreateDirectory(GamePath); }
        Make();
        Click("INSTALAR AGORA");
        WaitInstalled();
        Assert.Equal(message, Messages.Single());
        Assert.Equal(fault == "exists", Directory.Exists(GamePath));
        Assert.False(File.Exists(Path.Combine(Path.GetDirectoryName(GamePath), "fora.txt")));
        Assert.Equal("Cliente nao instalado", Text("clientState"));
        Assert.True(Get<Button>("playButton").Enabled);
    }
}
