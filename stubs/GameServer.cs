// Stand-in for the game's server (SA-MP), which is not rebuilt: it answers the launcher's info query on UDP 127.0.0.1:27437
// with the query's 11 bytes, a password byte, then the number of players and the player limit (16-bit little-endian).
// Usage: mono gameserver.exe PLAYERS LIMIT
using System;using System.Net;using System.Net.Sockets;
class GameServer{static void Main(string[] a){ushort players=ushort.Parse(a[0]),limit=ushort.Parse(a[1]);
    using(UdpClient u=new UdpClient(new IPEndPoint(IPAddress.Loopback,27437)))while(true){IPEndPoint from=new IPEndPoint(IPAddress.Any,0);byte[] q=u.Receive(ref from);
        if(q.Length!=11||q[0]!='S'||q[1]!='A'||q[2]!='M'||q[3]!='P'||q[10]!='i')continue;
        byte[] r=new byte[16];Array.Copy(q,r,11);BitConverter.GetBytes(players).CopyTo(r,12);BitConverter.GetBytes(limit).CopyTo(r,14);u.Send(r,r.Length,from);}}}
