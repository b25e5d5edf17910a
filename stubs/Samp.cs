// Stand-in for the SA-MP client (samp.exe), as GTA San Andreas can't be had here: it records the arguments it was
// started with into samp-args.txt in its working folder, and prints them.
using System;using System.IO;
class Samp{static void Main(string[] a){string line=String.Join(" ",a);File.WriteAllText("samp-args.txt",line+Environment.NewLine);Console.WriteLine(line);}}
