// Stand-in for the download server: serves the files of one folder over HTTP on 127.0.0.1, 404 for the rest.
// Usage: mono downloads.exe FOLDER PORT
using System;using System.IO;using System.Net;
class DownloadServer{static void Main(string[] a){HttpListener l=new HttpListener();l.Prefixes.Add("http://127.0.0.1:"+a[1]+"/");l.Start();
    while(true){HttpListenerContext c=l.GetContext();string f=Path.Combine(a[0],Path.GetFileName(Uri.UnescapeDataString(c.Request.Url.AbsolutePath)));
        try{if(!File.Exists(f))c.Response.StatusCode=404;else using(FileStream s=File.OpenRead(f)){c.Response.ContentLength64=s.Length;s.CopyTo(c.Response.OutputStream);}}catch(Exception){}
        try{c.Response.Close();}catch(Exception){}}}}
