using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[Collection("launcher")]
public class WindowTests : Harness
{
    [Fact]
    public void StartEndsTheIntroAtFullSizeWithTheClientNotInstalled()
    {
        Make();
        Assert.Equal("Brasil Play Jovem", Form.Text);
        Assert.Equal(FormBorderStyle.None, Form.FormBorderStyle);
        Assert.Equal(new Size(1120, 630), Form.ClientSize);
        Assert.Same(Get<TextBox>("nick"), Form.ActiveControl);
        Assert.Equal("Cliente nao instalado", Text("clientState"));
        Assert.Equal("INSTALAR AGORA", Text("playButton"));
    }

    [Fact]
    public void TopBarDragsMinimizesAndCloses()
    {
        Make();
        Panel top = Form.Controls.OfType<Panel>().First(p => p.Top == 0 && p.Height == 50);
        Point start = Form.Location;
        Cursor.Position = new Point(300, 100);
        Mouse(top, "OnMouseDown");
        Cursor.Position = new Point(340, 125);
        Mouse(top, "OnMouseMove");
        Mouse(top, "OnMouseUp");
        Assert.Equal(new Point(start.X + 40, start.Y + 25), Form.Location);
        Click("—");
        Assert.True(Wait(() => Form.WindowState == FormWindowState.Minimized, 5000));
        Click("×");
        Assert.True(Wait(() => Form.IsDisposed));
    }

    static void Mouse(Control c, string handler)
    {
        typeof(Control).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 10, 10, 0) });
    }
}
