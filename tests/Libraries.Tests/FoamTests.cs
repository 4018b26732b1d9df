using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;
using foam_cswrapper;

public class FoamTests
{
    static readonly byte[] Bin = { 0, 1, 0x7F, 0xFF, (byte)'"' };

    static CsFoamDataUnit Sample()
    {
        CsFoamDataUnit d = new CsFoamDataUnit(true);
        d.setString("Name", "Fehler \"42\"\n\tä\\x");
        d.setLong("Result", -7);
        d.setULongLong("Big", UInt64.MaxValue);
        d.setDouble("Factor", 0.1);
        d.setBool("Flag", true);
        d.setString("Sparse", "a", 0);
        d.setString("Sparse", "d", 3);
        new CsFoamDataUnit(d.createSubUnit("Sub", 1)).setUShort("RegPort", 3217);
        return d;
    }

    static byte[] GetBin(CsFoamDataUnit d)
    {
        string sPath = Path.GetTempFileName();
        int err = 0;
        Assert.True(d.getFile("Bin", sPath, ref err));
        return File.ReadAllBytes(sPath);
    }

    [Fact]
    public void BuildAndReadValues()
    {
        CsFoamDataUnit d = Sample();
        int err = 0;
        Assert.Equal("Fehler \"42\"\n\tä\\x", d.getString("Name", null, ref err));
        Assert.Equal(-7, d.getLong("Result", 0, ref err));
        Assert.Equal(UInt64.MaxValue, d.getULongLong("Big", 0, ref err));
        Assert.Equal(0.1, d.getDouble("Factor", 0, ref err));
        Assert.True(d.getBool("Flag", false, ref err));
        Assert.Equal("d", d.getString("Sparse", null, ref err, 3));
        CsFoamDataUnit sub = new CsFoamDataUnit();
        Assert.True(d.getSubUnit("Sub", 1, ref sub));
        Assert.Equal(3217, sub.getUShort("RegPort", 0, ref err));
        Assert.NotEqual(0, err);
    }

    [Fact]
    public void DumpBufParsesBack()
    {
        CsFoamDataUnit d = new CsFoamDataUnit(true);
        d.setString("ErrText", "\"quote\" and (paren)");
        d.setStringArray("Coverpages", new[] { "a", "b" });
        new CsFoamDataUnit(d.createSubUnit("RegListComp", 0)).setString("RegName", "CFG");
        new CsFoamDataUnit(d.createSubUnit("RegListComp", 1)).setUShort("RegPort", 4000);
        d.setFloat("F", 1.5f);
        CsFoamDataUnit r = new CsFoamDataUnit(CsFoamDataUnit.createDataUnitFromBuffer(d.DumpBuf()), true);
        Assert.Equal(d.DumpBuf(), r.DumpBuf());
        Assert.Equal(CsFoamDataUnit.NULLDataUnit, CsFoamDataUnit.createDataUnitFromBuffer("( STRING a: \"x\" "));
    }

    [Fact]
    public void FileRoundTripKeepsEverything()
    {
        CsFoamDataUnit d = Sample();
        d.setBin("Bin", Bin);
        string sPath = Path.GetTempFileName();
        Assert.True(d.writeData(sPath));
        CsFoamDataUnit r = new CsFoamDataUnit();
        Assert.True(r.readData(sPath));
        Assert.Equal(d.DumpBuf(), r.DumpBuf());
        Assert.True(r.isElementSet("Sparse", 3));
        Assert.Equal(Bin, GetBin(r));
        Assert.False(r.readData(sPath + ".missing"));
    }

    [Fact]
    public void TcpExchangesOverOneConnection()
    {
        TcpListener l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        Thread t = new Thread(() =>
        {
            using (Socket s = l.AcceptSocket())
            using (NetworkStream ns = new NetworkStream(s))
            {
                for (int i = 0; i < 2; ++i)
                {
                    byte[] len = new byte[4];
                    ns.Read(len, 0, 4);
                    byte[] text = new byte[IPAddress.NetworkToHostOrder(BitConverter.ToInt32(len, 0))];
                    for (int n = 0; n < text.Length; )
                        n += ns.Read(text, n, text.Length - n);
                    CsFoamDataUnit req = new CsFoamDataUnit(CsFoamDataUnit.createDataUnitFromBuffer(Encoding.UTF8.GetString(text)), true);
                    int e = 0;
                    CsFoamDataUnit rep = new CsFoamDataUnit(true);
                    rep.setLong("Status", 0);
                    rep.setString("Echo", req.getString("Command", "", ref e));
                    rep.setString("BinText", Convert.ToBase64String(GetBin(req)));
                    byte[] reply = Encoding.UTF8.GetBytes(rep.DumpBuf());
                    ns.Write(BitConverter.GetBytes(IPAddress.HostToNetworkOrder(reply.Length)), 0, 4);
                    ns.Write(reply, 0, reply.Length);
                }
            }
        });
        t.Start();

        CsFoamConnection c = new CsFoamConnection("tcp/" + ((IPEndPoint)l.LocalEndpoint).Port + "/localhost");
        Assert.True(c.isOk(), CsFec.GetErrorString());
        CsFoamDataUnit d = new CsFoamDataUnit(true);
        d.setString("Command", "GetUserId");
        d.setBin("Bin", Bin);
        Assert.True(c.sendData(ref d));
        Assert.True(c.receiveDataTimeout(ref d, 10));
        int err = 0;
        Assert.Equal("GetUserId", d.getString("Echo", "", ref err));
        Assert.Equal(Convert.ToBase64String(Bin), d.getString("BinText", "", ref err));
        Assert.False(d.isElementSet("Command"));

        d.setString("Command", "GetUserInfo");
        d.setBin("Bin", Bin);
        Assert.True(c.sendData(ref d));
        CsFoamDataUnit r = new CsFoamDataUnit();
        Assert.True(c.receiveData(r));
        Assert.Equal("GetUserInfo", r.getString("Echo", "", ref err));
        Assert.Equal(0, r.getLong("Status", -1, ref err));
        c.disconnectFromServer();
        c.disconnectFromServer();
        t.Join();
        l.Stop();
    }

    [Fact]
    public void MissingMemberGivesDefaultAndZero()
    {
        CsFoamDataUnit d = Sample();
        int err = 1;
        Assert.Equal("dflt", d.getString("Nope", "dflt", ref err));
        Assert.Equal(0, err);
        err = 1;
        Assert.Equal(5, d.getLong("Name", 5, ref err));
        Assert.Equal(0, err);
        Assert.Equal(FOAM_DATA_TYPE.FoamTypeInvalid, d.getElementType("Nope"));
    }

    [Fact]
    public void IndexWalksAreSparseAndAscending()
    {
        CsFoamDataUnit d = new CsFoamDataUnit(true);
        d.setString("val", "c", 7);
        d.setString("val", "a", 0);
        d.setString("val", "b", 3);
        IntPtr e = CsFoamDataUnit.NULLEnumHandle;
        Assert.Equal(0, d.getFirstIndex("val", ref e));
        Assert.Equal(3, d.getNextIndex("val", ref e));
        Assert.Equal(7, d.getNextIndex("val", ref e));
        Assert.Equal(-1, d.getNextIndex("val", ref e));
        Assert.True(d.isElementSet("val[3]", -1));
        Assert.False(d.isElementSet("val[4]", -1));
        int err = 0;
        Assert.Equal(new[] { "a" }, d.getStringArray("val", null, ref err));
        Assert.Equal(3, d.getMemberCount("val"));
        Assert.Equal(new[] { "a", "b", "c" }, d.getStringArray("val", null, ref err));
        Assert.True(d.removeElement("val", 1));
        Assert.Equal("c", d.getString("val", null, ref err, 2));
    }

    [Fact]
    public void SubUnitsWalkAndCopy()
    {
        CsFoamDataUnit d = Sample();
        string sName = null;
        IntPtr e = CsFoamDataUnit.NULLEnumHandle;
        string sNames = "";
        for (FOAM_DATA_TYPE t = d.getFirstElement(ref sName, ref e); t != FOAM_DATA_TYPE.FoamTypeInvalid; t = d.getNextElement(ref sName, ref e))
            sNames += sName + ":" + t + " ";
        Assert.Equal("Name:FoamTypeString Result:FoamTypeLong Big:FoamTypeULongLong Factor:FoamTypeDouble Flag:FoamTypeBool "
            + "Sparse:FoamTypeString Sub:FoamTypeStruct ", sNames);

        CsFoamDataUnit c = new CsFoamDataUnit(true);
        Assert.True(c.copyElementFrom(ref d, null));
        Assert.Equal(d.DumpBuf(), c.DumpBuf());
        Assert.True(c.isElementSet("Sparse", 3));
        Assert.True(c.isElementSet("Sub", 1));
        Assert.False(c.isElementSet("Sub", 0));

        CsFoamDataUnit one = new CsFoamDataUnit(true);
        int err = 0;
        Assert.True(one.copyElementFrom(ref d, "Sparse[3]"));
        Assert.Equal("d", one.getString("Sparse", null, ref err, 3));
        Assert.False(one.isElementSet("Sparse", 0));
    }

    [Fact]
    public void FailedConnectionGivesErrorNotException()
    {
        foreach (string s in new[] { "tcp//", "tcp/0/localhost", "file/", "xyz", null })
        {
            Assert.False(new CsFoamConnection(s).isOk());
            Assert.Equal("invalid connection string \"" + s + "\"", CsFec.GetErrorString());
        }
        TcpListener l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int iPort = ((IPEndPoint)l.LocalEndpoint).Port;
        CsFoamConnection c = new CsFoamConnection("tcp/" + iPort + "/127.0.0.1");
        Assert.True(c.isOk());
        CsFoamDataUnit d = Sample();
        Assert.True(c.sendData(ref d));
        Assert.False(c.receiveDataTimeout(ref d, 1));
        c.disconnectFromServer();
        Assert.Equal("timeout", CsFec.GetErrorString());
        Assert.False(c.isOk());
        l.Stop();
        Assert.False(new CsFoamConnection("tcp/" + iPort + "/127.0.0.1").isOk());
        Assert.StartsWith("cannot connect", CsFec.GetErrorString());
    }
}
