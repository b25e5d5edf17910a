using System;
using System.Windows.Forms;
using System.IO;
using Microsoft.Win32;
using System.Net.Sockets;
using System.Net;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Drawing.Imaging;
using System.Security.Cryptography;
using System.Threading;
using System.IO.Compression;

class VELNONEX : Form
{
    static readonly string Host = Environment.GetEnvironmentVariable("VELNONEX_HOST") ?? "203.0.113.10";
    const string Port = "27437";
    const string Discord = "https://discord.gg/EXAMPLE";
    static readonly string Downloads = Environment.GetEnvironmentVariable("VELNONEX_DOWNLOADS") ?? "https://downloads.example";
    static readonly string InstallUrl = Downloads + "/samp-install.exe";
    const string InstallHash = "550321da5b10c472bc719bca2c0df74b240f80eff828079eb5253598fe112ae3";
    const int IntroPopupMs = 420;
    const int IntroFadeMs = 2500;
    static readonly string GameUrl = Downloads + "/velnonex-game.zip";
    static readonly string MetadataUrl = Downloads + "/velnonex-game.zip.manifest.txt";

    TextBox nick = new TextBox();
    TextBox folder = new TextBox();
    Label status = new Label(), online = new Label(), clientState = new Label();
    Button playButton, settingsButton;
    ProgressBar progress = new ProgressBar();
    bool installing;
    string config=Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),"ZalraTo","config.txt");
    Image city,hero;Bitmap introFrame;Rectangle introBounds;IntroSurface intro;System.Windows.Forms.Timer introTimer;Stopwatch introClock;
    System.Windows.Forms.Timer poll=new System.Windows.Forms.Timer();
    bool busy,dragging;Point drag;
    Color ink=Color.FromArgb(16,20,29),blue=Color.FromArgb(24,105,232),muted=Color.FromArgb(170,183,200);

    [STAThread]static void Main(){Application.EnableVisualStyles();Application.SetCompatibleTextRenderingDefault(false);Application.Run(new VELNONEX());}

    Image Asset(string name)
    {
        using(var stream=typeof(VELNONEX).Assembly.GetManifestResourceStream(name))
        using(var image=Image.FromStream(stream))return new Bitmap(image);
    }

    VELNONEX()
    {
        Text="Brasil Play Jovem";Opacity=0;using(var iconStream=typeof(VELNONEX).Assembly.GetManifestResourceStream("velnonex.ico"))using(var icon=new Icon(iconStream))Icon=(Icon)icon.Clone();
        AutoScaleMode=AutoScaleMode.None;ClientSize=new Size(1120,630);StartPosition=FormStartPosition.CenterScreen;FormBorderStyle=FormBorderStyle.None;
        BackColor=ink;DoubleBuffered=true;Font=new Font("Segoe UI",10);ForeColor=Color.White;
        city=Asset("cidade.jpg");hero=Asset("personagem.png");

        Panel top=new Panel();top.BackColor=Color.FromArgb(14,18,26);top.SetBounds(0,0,1120,50);Controls.Add(top);
        Label title=MakeLabel("VELNONEX  /  BRASIL PLAY JOVEM",22,9,450,32,Color.White,13,true);top.Controls.Add(title);title.BringToFront();
        top.Controls.Add(ButtonAt("—",1020,7,40,36,ink,delegate{WindowState=FormWindowState.Minimized;}));
        top.Controls.Add(ButtonAt("×",1068,7,40,36,Color.FromArgb(105,29,40),delegate{Close();}));
        Control[] draggers=new Control[]{top,title};foreach(Control c in draggers){c.MouseDown+=delegate(object o,MouseEventArgs e){if(e.Button==MouseButtons.Left){drag=Cursor.Position;dragging=true;}};c.MouseMove+=delegate{if(dragging){Point p=Cursor.Position;Location=new Point(Left+p.X-drag.X,Top+p.Y-drag.Y);drag=p;}};c.MouseUp+=delegate{dragging=false;};}

        Panel panel=new Panel();panel.BackColor=ink;panel.SetBounds(645,255,431,305);Controls.Add(panel);
        online=MakeLabel("Verificando servidor...",20,12,390,27,muted,11,true);panel.Controls.Add(online);
        panel.Controls.Add(MakeLabel("NOME DO PERSONAGEM",20,47,390,20,muted,9,true));
        SetupField(nick,20,70,390,30);nick.MaxLength=24;panel.Controls.Add(nick);
        panel.Controls.Add(MakeLabel("CLIENTE VELNONEX",20,108,390,20,muted,9,true));
        clientState=MakeLabel("Verificando instalacao...",20,131,390,32,Color.White,11,true);panel.Controls.Add(clientState);
        playButton=ButtonAt("JOGAR AGORA",20,180,390,55,blue,Play);panel.Controls.Add(playButton);
        progress.SetBounds(665,566,390,8);progress.Visible=false;Controls.Add(progress);
        panel.Controls.Add(ButtonAt("DISCORD",20,245,120,38,Color.FromArgb(65,73,125),delegate{try{Process.Start(Discord);}catch(Exception ex){MessageBox.Show(ex.Message);}}));
        panel.Controls.Add(ButtonAt("COPIAR IP",150,245,120,38,Color.FromArgb(43,52,68),delegate{Clipboard.SetText(Host+":"+Port);status.Text="Endereco copiado.";}));
        settingsButton=ButtonAt("OPCOES",280,245,130,38,Color.FromArgb(43,52,68),Settings);panel.Controls.Add(settingsButton);
        status=MakeLabel("Verificando cliente...",645,574,460,25,muted,9,false);Controls.Add(status);

        try{if(File.Exists(config)){string[] d=File.ReadAllLines(config);if(d.Length>0)nick.Text=d[0];if(d.Length>1)folder.Text=d[1];}
            if(folder.Text==""){using(RegistryKey k=Registry.CurrentUser.OpenSubKey("Software\\SAMP")){if(k!=null){string x=k.GetValue("gta_sa_exe","").ToString();if(File.Exists(x))folder.Text=Path.GetDirectoryName(x);}}}}catch{}
        if(!HasGta(folder.Text))DetectGta();
        folder.TextChanged+=delegate{RefreshAction();};RefreshAction();
        FormClosing+=delegate(object sender,FormClosingEventArgs e){if(installing){e.Cancel=true;MessageBox.Show("Aguarde a instalacao terminar.");}};
        SetStyle(ControlStyles.UserPaint|ControlStyles.AllPaintingInWmPaint|ControlStyles.OptimizedDoubleBuffer,true);
        poll.Interval=20000;poll.Tick+=delegate{Query();};poll.Start();
        Shown+=delegate{BeginIntro();};
        FormClosed+=delegate{StopIntro();poll.Stop();city.Dispose();hero.Dispose();};
    }

    void BeginIntro(){
        introBounds=Bounds;
        try{introFrame=new Bitmap(ClientSize.Width,ClientSize.Height,PixelFormat.Format32bppArgb);DrawToBitmap(introFrame,new Rectangle(Point.Empty,ClientSize));
        intro=new IntroSurface();intro.Frame=introFrame;intro.Dock=DockStyle.Fill;Controls.Add(intro);intro.BringToFront();intro.Select();
        introClock=Stopwatch.StartNew();introTimer=new System.Windows.Forms.Timer();introTimer.Interval=16;introTimer.Tick+=IntroTick;IntroTick(this,EventArgs.Empty);introTimer.Start();}
        catch{FinishIntro();}
    }

    void IntroTick(object sender,EventArgs e){
        double t=introClock.Elapsed.TotalMilliseconds;
        double popup=Math.Min(1,t/IntroPopupMs);
        double eased=1-Math.Pow(1-popup,3);
        double scale=0.88+0.12*eased;
        int w=(int)Math.Round(introBounds.Width*scale),h=(int)Math.Round(introBounds.Height*scale);
        Rectangle next=new Rectangle(introBounds.X+(introBounds.Width-w)/2,introBounds.Y+(introBounds.Height-h)/2,w,h);
        if(Bounds!=next)Bounds=next;
        Opacity=Math.Min(1,popup*1.25);
        double linear=Math.Max(0,Math.Min(1,(t-IntroPopupMs)/IntroFadeMs));
        intro.Alpha=(float)(linear*linear*(3-2*linear));intro.Invalidate();
        if(linear>=1)FinishIntro();
    }

    void StopIntro(){
        if(introTimer!=null){introTimer.Stop();introTimer.Dispose();introTimer=null;}
        if(intro!=null){Controls.Remove(intro);intro.Dispose();intro=null;}
        if(introFrame!=null){introFrame.Dispose();introFrame=null;}
    }

    void FinishIntro(){
        StopIntro();Bounds=introBounds;Opacity=1;nick.Select();Invalidate(true);Query();
    }

    protected override bool ProcessCmdKey(ref Message msg,Keys keyData){
        if(intro!=null)return true;
        return base.ProcessCmdKey(ref msg,keyData);
    }

    Label MakeLabel(string t,int x,int y,int w,int h,Color c,int size,bool bold){Label l=new Label();l.Text=t;l.SetBounds(x,y,w,h);l.ForeColor=c;l.BackColor=Color.Transparent;l.Font=new Font("Segoe UI",size,bold?FontStyle.Bold:FontStyle.Regular);return l;}
    void SetupField(TextBox t,int x,int y,int w,int h){t.SetBounds(x,y,w,h);t.BackColor=Color.FromArgb(35,44,59);t.ForeColor=Color.White;t.BorderStyle=BorderStyle.FixedSingle;t.Font=new Font("Segoe UI",11);}
    Button ButtonAt(string t,int x,int y,int w,int h,Color c,EventHandler e){Button b=new Button();b.Text=t;b.SetBounds(x,y,w,h);b.BackColor=c;b.ForeColor=Color.White;b.FlatStyle=FlatStyle.Flat;b.FlatAppearance.BorderSize=0;b.FlatAppearance.MouseOverBackColor=ControlPaint.Light(c);b.Font=new Font("Segoe UI",11,FontStyle.Bold);b.Cursor=Cursors.Hand;b.Click+=e;return b;}

    protected override void OnPaint(PaintEventArgs e){base.OnPaint(e);Graphics g=e.Graphics;g.InterpolationMode=InterpolationMode.HighQualityBicubic;g.SmoothingMode=SmoothingMode.AntiAlias;
        float w=1120,h=630,s=1.025f;float dw=w*s,dh=h*s;g.PixelOffsetMode=PixelOffsetMode.Half;
        g.DrawImage(city,new RectangleF((w-dw)*.4f,(h-dh)*.42f,dw,dh));
        using(LinearGradientBrush h1=new LinearGradientBrush(new Rectangle(0,0,1120,630),Color.FromArgb(0,8,12,20),Color.FromArgb(240,9,13,21),0f))g.FillRectangle(h1,0,0,1120,630);
        using(LinearGradientBrush h2=new LinearGradientBrush(new Rectangle(0,460,1120,170),Color.FromArgb(0,10,13,19),Color.FromArgb(255,10,13,19),90))g.FillRectangle(h2,0,460,1120,170);
        float x=12,y=87;g.DrawImage(hero,new RectangleF(x,y,600,548));
        using(LinearGradientBrush h3=new LinearGradientBrush(new Rectangle(0,540,620,90),Color.FromArgb(0,10,13,19),Color.FromArgb(255,10,13,19),90))g.FillRectangle(h3,0,540,620,90);
        Draw(g,"A CIDADE E SUA.",647,83,14,Color.FromArgb(110,185,255),true);Draw(g,"BRASIL",640,111,43,Color.FromArgb(255,57,65),true);Draw(g,"PLAY",640,172,39,Color.White,true);Draw(g,"JOVEM",804,172,39,Color.FromArgb(255,57,65),true);Draw(g,"VINGADORES NA CIDADE  /  RPG",646,230,11,Color.White,true);
    }

    void Draw(Graphics g,string s,float x,float y,int pt,Color c,bool bold){using(Font f=new Font("Segoe UI",pt,bold?FontStyle.Bold:FontStyle.Regular))using(SolidBrush b=new SolidBrush(c))g.DrawString(s,f,b,x,y);}    

    void Query(){if(busy)return;busy=true;BackgroundWorker w=new BackgroundWorker();
        w.DoWork+=delegate(object o,DoWorkEventArgs a){try{using(UdpClient u=new UdpClient()){u.Client.ReceiveTimeout=IntroFadeMs;u.Connect(Host,int.Parse(Port));
 byte[] ip=IPAddress.Parse(Host).GetAddressBytes();int port=int.Parse(Port);byte[] p=new byte[]{83,65,77,80,0,0,0,0,0,0,105};p[4]=ip[0];p[5]=ip[1];p[6]=ip[2];p[7]=ip[3];p[8]=(byte)(port&255);p[9]=(byte)(port>>8);
 u.Send(p,p.Length);IPEndPoint s=new IPEndPoint(IPAddress.Any,0);byte[] r=u.Receive(ref s);if(r.Length<16||r[10]!=105)throw new Exception();
 a.Result=BitConverter.ToUInt16(r,12)+" / "+BitConverter.ToUInt16(r,14)+" jogadores online";}}catch{a.Result=null;}};
        w.RunWorkerCompleted+=delegate(object o,RunWorkerCompletedEventArgs a){busy=false;if(IsDisposed)return;online.Text=a.Result==null?"Status indisponivel - tente jogar":"ONLINE  |  "+a.Result;online.ForeColor=a.Result==null?muted:Color.FromArgb(88,231,151);w.Dispose();};w.RunWorkerAsync();}
    void Choose(object s,EventArgs e){if(installing)return;using(FolderBrowserDialog d=new FolderBrowserDialog()){d.Description="Selecione a pasta que contem gta_sa.exe e samp.exe";if(Directory.Exists(folder.Text))d.SelectedPath=folder.Text;if(d.ShowDialog()==DialogResult.OK)folder.Text=d.SelectedPath;}}
    bool HasGta(string p){try{return !String.IsNullOrWhiteSpace(p)&&File.Exists(Path.Combine(p,"gta_sa.exe"));}catch{return false;}}
    bool HasSamp(string p){try{return HasGta(p)&&File.Exists(Path.Combine(p,"samp.exe"))&&File.Exists(Path.Combine(p,"samp.dll"))&&File.Exists(Path.Combine(p,"samp.saa"));}catch{return false;}}
    void DetectGta(){if(HasGta(GamePath)){folder.Text=GamePath;return;}string[] roots=new string[]{Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles),Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86),@"C:\Games","C:\\"};
        foreach(string r in roots){string[] names=new string[]{@"Rockstar Games\GTA San Andreas","GTA San Andreas",@"Steam\steamapps\common\Grand Theft Auto San Andreas"};foreach(string n in names){string p=Path.Combine(r,n);if(HasGta(p)){folder.Text=p;return;}}}}
    string GamePath{get{return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),"ZalraTo","Game");}}
    void SaveConfig(){Directory.CreateDirectory(Path.GetDirectoryName(config));File.WriteAllLines(config,new string[]{nick.Text.Trim(),folder.Text.Trim()});}
    void Settings(object sender,EventArgs e){if(installing)return;using(Form f=new Form()){f.Text="Configuracoes VELNONEX";f.ClientSize=new Size(530,145);f.StartPosition=FormStartPosition.CenterParent;f.FormBorderStyle=FormBorderStyle.FixedDialog;f.MaximizeBox=false;f.MinimizeBox=false;
            f.Controls.Add(MakeLabel("Local da instalacao (opcional)",15,12,490,25,Color.Black,10,true));
            TextBox field=new TextBox();field.SetBounds(15,42,500,25);field.Text=folder.Text;f.Controls.Add(field);
            Button manual=new Button();manual.Text="Localizar";manual.SetBounds(15,85,110,35);manual.Click+=delegate{using(FolderBrowserDialog browse=new FolderBrowserDialog()){browse.Description="Selecione uma instalacao compativel";if(Directory.Exists(field.Text))browse.SelectedPath=field.Text;if(browse.ShowDialog()==DialogResult.OK)field.Text=browse.SelectedPath;}};f.Controls.Add(manual);
            Button detect=new Button();detect.Text="Detectar";detect.SetBounds(135,85,110,35);detect.Click+=delegate{DetectGta();field.Text=folder.Text;};f.Controls.Add(detect);
            Button save=new Button();save.Text="Salvar";save.SetBounds(405,85,110,35);save.Click+=delegate{folder.Text=field.Text.Trim();try{SaveConfig();}catch(Exception ex){MessageBox.Show(ex.Message);}f.Close();};f.Controls.Add(save);
            f.ShowDialog(this);}}
    void RefreshAction(){if(installing)return;bool sampReady=HasSamp(folder.Text),gtaFound=HasGta(folder.Text);playButton.Text=sampReady?"JOGAR AGORA":gtaFound?"CONCLUIR INSTALACAO":"INSTALAR AGORA";clientState.Text=sampReady?"Cliente pronto":gtaFound?"Instalacao incompleta":"Cliente nao instalado";clientState.ForeColor=sampReady?Color.FromArgb(88,231,151):Color.White;status.Text=sampReady?"Tudo pronto para jogar.":gtaFound?"Instale os componentes restantes.":"Instale os arquivos necessarios para jogar.";}
    void InstallGame(){Uri url=new Uri(GameUrl);if(Directory.Exists(GamePath)){MessageBox.Show("Ja existe uma pasta do cliente. Localize-a em OPCOES ou mova-a antes de reinstalar, para preservar seus arquivos.","VELNONEX");return;}installing=true;playButton.Enabled=false;settingsButton.Enabled=false;progress.Visible=true;progress.Value=0;playButton.Text="BAIXANDO...";clientState.Text="Preparando cliente";status.Text="Iniciando download...";
 BackgroundWorker worker=new BackgroundWorker();worker.WorkerReportsProgress=true;
 worker.ProgressChanged+=delegate(object sender,ProgressChangedEventArgs a){progress.Value=Math.Max(0,Math.Min(100,a.ProgressPercentage));status.Text=(string)a.UserState;if(a.ProgressPercentage>=90)playButton.Text="INSTALANDO...";};
 worker.DoWork+=delegate(object sender,DoWorkEventArgs a){string parent=Path.GetDirectoryName(GamePath);Directory.CreateDirectory(parent);string zip=Path.Combine(parent,Guid.NewGuid().ToString("N")+".zip");string stage=Path.Combine(parent,"stage-"+Guid.NewGuid().ToString("N"));
 string hash;long expected;
 try{ServicePointManager.SecurityProtocol=SecurityProtocolType.Tls12;worker.ReportProgress(0,"Consultando disponibilidade do cliente...");
  HttpWebRequest rm=(HttpWebRequest)WebRequest.Create(MetadataUrl);rm.Timeout=15000;rm.ReadWriteTimeout=15000;rm.AllowAutoRedirect=false;try{using(WebResponse response=rm.GetResponse())using(StreamReader reader=new StreamReader(response.GetResponseStream())){char[] buf=new char[512];int n=0,c;while(n<buf.Length&&(c=reader.Read(buf,n,buf.Length-n))>0)n+=c;if(n==buf.Length)throw new IOException("Manifesto invalido.");string[] lines=new string(buf,0,n).Trim().Replace("\r","").Split('\n');if(lines.Length!=2||!System.Text.RegularExpressions.Regex.IsMatch(lines[0].Trim(),"^[a-fA-F0-9]{64}$")||!long.TryParse(lines[1].Trim(),out expected)||expected<=0||expected>8000000000)throw new IOException("Manifesto invalido.");hash=lines[0].Trim();}}catch(WebException){throw new IOException("Cliente completo ainda indisponivel. Tente novamente mais tarde.");}
 HttpWebRequest web=(HttpWebRequest)WebRequest.Create(url);web.AllowAutoRedirect=false;web.Timeout=30000;web.ReadWriteTimeout=30000;
 using(WebResponse response=web.GetResponse())using(Stream input=response.GetResponseStream())using(FileStream output=File.Create(zip)){byte[] buffer=new byte[128*1024];long total=0;int read;Stopwatch watch=Stopwatch.StartNew();long last=0;
  while((read=input.Read(buffer,0,buffer.Length))>0){total+=read;if(total>expected)throw new IOException("Tamanho inesperado.");output.Write(buffer,0,read);if(watch.ElapsedMilliseconds-last>250){last=watch.ElapsedMilliseconds;worker.ReportProgress((int)(total*89/(double)expected),string.Format("{0:F0} / {1:F0} MB - {2:F1} MB/s",total/1000000.0,expected/1000000.0,(total/1000000.0)/Math.Max(0.1,watch.Elapsed.TotalSeconds)));}}
  if(total!=expected)throw new IOException("Download incompleto.");}
 using(SHA256 sha=SHA256.Create())using(FileStream zipStream=File.OpenRead(zip)){string sum=BitConverter.ToString(sha.ComputeHash(zipStream)).Replace("-","");if(!String.Equals(sum,hash,StringComparison.OrdinalIgnoreCase))throw new IOException("Integridade invalida.");}
 worker.ReportProgress(90,"Verificando e extraindo arquivos...");Directory.CreateDirectory(stage);string baseDir=Path.GetFullPath(stage)+Path.DirectorySeparatorChar;using(ZipArchive archive=ZipFile.OpenRead(zip)){long total=0;foreach(ZipArchiveEntry entry in archive.Entries){total=checked(total+entry.Length);if(total>32212254720L)throw new IOException("Pacote excede limite de extracao.");string dest=Path.GetFullPath(Path.Combine(stage,entry.FullName));if(!dest.StartsWith(baseDir,StringComparison.OrdinalIgnoreCase)||entry.FullName.Contains(":"))throw new IOException("Caminho invalido no pacote.");if(String.IsNullOrEmpty(entry.Name))Directory.CreateDirectory(dest);else{Directory.CreateDirectory(Path.GetDirectoryName(dest));entry.ExtractToFile(dest,false);}}}
 if(!HasGta(stage)||!Directory.Exists(Path.Combine(stage,"models"))||!Directory.Exists(Path.Combine(stage,"data")))throw new IOException("Pacote base incompleto.");Directory.Move(stage,GamePath);worker.ReportProgress(100,"Cliente base instalado.");
 }finally{try{File.Delete(zip);}catch{}try{if(Directory.Exists(stage))Directory.Delete(stage,true);}catch{}}};
 worker.RunWorkerCompleted+=delegate(object sender,RunWorkerCompletedEventArgs a){installing=false;playButton.Enabled=true;settingsButton.Enabled=true;progress.Visible=false;if(a.Error!=null){RefreshAction();MessageBox.Show(a.Error.Message,"VELNONEX");}else{folder.Text=GamePath;try{SaveConfig();}catch{}RefreshAction();if(!HasSamp(GamePath))InstallSamp(GamePath);}worker.Dispose();};worker.RunWorkerAsync();}
    void InstallSamp(string p){installing=true;playButton.Enabled=false;settingsButton.Enabled=false;folder.Enabled=false;progress.Visible=true;progress.Value=0;playButton.Text="BAIXANDO...";status.Text="Preparando download...";
 BackgroundWorker worker=new BackgroundWorker();worker.WorkerReportsProgress=true;
 worker.ProgressChanged+=delegate(object sender,ProgressChangedEventArgs a){progress.Value=Math.Max(0,Math.Min(100,a.ProgressPercentage));status.Text=(string)a.UserState;if(a.ProgressPercentage==100)playButton.Text="INSTALANDO...";};
 worker.DoWork+=delegate(object sender,DoWorkEventArgs a)
 {
 string installer=Path.Combine(Path.GetTempPath(),"VELNONEX-"+Guid.NewGuid().ToString("N")+".exe");
 const long expected=15531734;
 try
 {
 ServicePointManager.SecurityProtocol=SecurityProtocolType.Tls12;
 HttpWebRequest request=(HttpWebRequest)WebRequest.Create(InstallUrl);
 request.Timeout=30000;
 request.ReadWriteTimeout=30000;
 using(WebResponse response=request.GetResponse())
 using(Stream input=response.GetResponseStream())
 using(FileStream output=File.Create(installer))
 {
  byte[] buffer=new byte[65536];
  long total=0;
  int read;
  Stopwatch speed=Stopwatch.StartNew();
  long lastReport=0;
  while((read=input.Read(buffer,0,buffer.Length))>0)
  {
   total+=read;
   if(total>expected)throw new IOException("Tamanho inesperado.");
   output.Write(buffer,0,read);
   if(speed.ElapsedMilliseconds-lastReport>150)
   {
    lastReport=speed.ElapsedMilliseconds;
    double mb=total/1000000.0;
    double rate=mb/Math.Max(0.1,speed.Elapsed.TotalSeconds);
    worker.ReportProgress((int)(total*99/expected),string.Format("{0:F1} / {1:F1} MB - {2:F1} MB/s",mb,expected/1000000.0,rate));
   }
  }
  if(total!=expected)throw new IOException("Download incompleto.");
 }
 using(SHA256 sha=SHA256.Create())
 using(FileStream stream=File.OpenRead(installer))
 {
  string checksum=BitConverter.ToString(sha.ComputeHash(stream)).Replace("-","").ToLowerInvariant();
  if(checksum!=InstallHash)throw new IOException("Integridade invalida. Instalacao cancelada.");
 }
 worker.ReportProgress(100,"Arquivo verificado. Instalando componentes...");
 ProcessStartInfo info=new ProcessStartInfo(installer,"/S /D="+p);
 info.UseShellExecute=true;
 info.WorkingDirectory=p;
 try
 {
  using(Process run=Process.Start(info))
  {
   run.WaitForExit();
   if(run.ExitCode!=0)throw new IOException("Instalador retornou erro: "+run.ExitCode);
  }
 }
 catch(System.ComponentModel.Win32Exception ex)
 {
  if(ex.NativeErrorCode!=740)throw;
  info.Verb="runas";
  using(Process run=Process.Start(info))
  {
   run.WaitForExit();
   if(run.ExitCode!=0)throw new IOException("Instalador retornou erro: "+run.ExitCode);
  }
 }
 if(!HasSamp(p))
  throw new IOException("Instalacao nao confirmada. Confira a pasta do GTA.");
 }
 finally
 {
  try{File.Delete(installer);}catch{}
 }
 };
 worker.RunWorkerCompleted+=delegate(object sender,RunWorkerCompletedEventArgs a){
  installing=false;playButton.Enabled=true;settingsButton.Enabled=true;folder.Enabled=true;progress.Visible=false;RefreshAction();
  if(a.Error!=null){status.Text="Falha na instalacao.";MessageBox.Show(a.Error.Message,"VELNONEX");}
  else status.Text="Cliente instalado! Clique em JOGAR AGORA.";
  worker.Dispose();};
 worker.RunWorkerAsync();}
    void Play(object s,EventArgs e)
    {
        if(installing)return;
        if(!HasGta(folder.Text)){InstallGame();return;}
        if(!HasSamp(folder.Text)){InstallSamp(Path.GetFullPath(folder.Text.Trim()));return;}
        string name=nick.Text.Trim();
        string gamePath=folder.Text.Trim();
        if(!Regex.IsMatch(name,"^[A-Za-z0-9_\\[\\]\\(\\)\\$@.=]{3,24}$"))
        {
            MessageBox.Show("Digite um nome SA-MP valido (3 a 24 caracteres, sem espacos).");
            return;
        }
        try
        {
            string samp=Path.Combine(gamePath,"samp.exe");
            string gta=Path.Combine(gamePath,"gta_sa.exe");
            if(!File.Exists(samp)||!File.Exists(gta))
            {
                MessageBox.Show("Selecione a pasta correta do GTA com SA-MP instalado.");
                return;
            }
            Directory.CreateDirectory(Path.GetDirectoryName(config));
            File.WriteAllLines(config,new string[]{name,gamePath});
            using(RegistryKey key=Registry.CurrentUser.CreateSubKey("Software\\SAMP"))
            {
                key.SetValue("PlayerName",name);
                key.SetValue("gta_sa_exe",gta);
            }
            ProcessStartInfo info=new ProcessStartInfo(samp,Host+":"+Port);
            info.WorkingDirectory=gamePath;
            info.UseShellExecute=true;
            try
            {
                Process.Start(info);
            }
            catch(System.ComponentModel.Win32Exception ex)
            {
                if(ex.NativeErrorCode!=740)throw;
                info.Verb="runas";
                Process.Start(info);
            }
            status.Text="SA-MP iniciado. Confira a conexao no jogo.";
        }
        catch(Exception ex)
        {
            MessageBox.Show("Nao foi possivel iniciar: "+ex.Message);
        }
    }

    sealed class IntroSurface : Control
    {
        public Bitmap Frame;
        public float Alpha;
        public IntroSurface(){
            SetStyle(ControlStyles.UserPaint|ControlStyles.OptimizedDoubleBuffer|ControlStyles.AllPaintingInWmPaint|ControlStyles.ResizeRedraw|ControlStyles.Selectable,true);
            TabStop=false;
        }

        protected override void OnPaint(PaintEventArgs e){
            e.Graphics.Clear(Color.FromArgb(16,20,29));
            if(Frame==null||Alpha<=0)return;
            e.Graphics.InterpolationMode=InterpolationMode.HighQualityBicubic;
            using(ImageAttributes attributes=new ImageAttributes()){
                ColorMatrix matrix=new ColorMatrix();matrix.Matrix33=Alpha;
                attributes.SetColorMatrix(matrix);
                e.Graphics.DrawImage(Frame,ClientRectangle,0,0,Frame.Width,Frame.Height,GraphicsUnit.Pixel,attributes);
            }
        }
    }
}
