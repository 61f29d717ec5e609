/*
 * Pairs an IPEndPoint with a UdpClient; the constructor sets both to null.
 */
using System.Net;
using System.Net.Sockets;

public class UdpState{
    public UdpState(){
        e = null;
        u = null;
    }

    public IPEndPoint e;
    public UdpClient u;
}
