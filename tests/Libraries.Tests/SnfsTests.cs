using System;
using System.IO;
using System.Linq;
using Xunit;
using snfs_cswrapper;

public class SnfsTests : IDisposable
{
    readonly string m_sRoot = Path.Combine(Path.GetTempPath(), "snfs-" + Guid.NewGuid().ToString("N"));
    readonly string m_sExport;
    readonly CsSnfsClient m_client;

    public SnfsTests()
    {
        m_sExport = Directory.CreateDirectory(Path.Combine(m_sRoot, "EXP")).FullName;
        Environment.SetEnvironmentVariable("SNFS_ROOT", m_sRoot);
        m_client = new CsSnfsClient("localhost", "3216", "EXP", "A" + Guid.NewGuid().ToString("N"));
    }

    public void Dispose()
    {
        m_client.Dispose();
        Directory.Delete(m_sRoot, true);
    }

    string Local(string arg_sName) { return Path.Combine(m_sExport, arg_sName); }

    [Fact]
    public void MountAndUMount()
    {
        File.WriteAllText(Local("a.txt"), "x");
        string s;
        Assert.True(m_client.isData());
        Assert.True(m_client.ReadTextFile("a.txt", out s));
        string sAlias = m_client.Alias;
        Assert.True(m_client.UMount());
        Assert.False(m_client.isData());
        Assert.False(m_client.ReadTextFile("a.txt", out s));
        Assert.True(m_client.Mount("[localhost:3216]/EXP", sAlias));
    }

    [Fact]
    public void ListSplitsFoldersAndFiles()
    {
        Directory.CreateDirectory(Local(@"data/voice/Proj"));
        File.WriteAllText(Local("data/voice/event.ini"), "Type=Project");
        string[] dirs, files;
        Assert.True(m_client.GetDirectoryContent(@"data\voice", out dirs, out files));
        Assert.Equal(new[] { "Proj" }, dirs);
        Assert.Equal(new[] { "event.ini" }, files);
    }

    [Fact]
    public void ReadTextFileJoinsLongLines()
    {
        string sText = new string('a', 3000) + "\r\nName=Prüfung\n";
        File.WriteAllText(Local("t.ini"), sText);
        string s;
        Assert.True(m_client.ReadTextFile("/t.ini", out s));
        Assert.Equal(sText, s);
    }

    [Fact]
    public void WriteAndReadBack()
    {
        byte[] data = Enumerable.Range(0, 2500).Select(i => (byte)i).ToArray();
        byte[] back;
        Assert.True(m_client.WriteFile("b.bin", data));
        Assert.True(m_client.ReadFile("b.bin", out back));
        Assert.Equal(data, back);
        Assert.True(m_client.WriteTextFile("t.txt", "hello\n"));
        Assert.Equal("hello\n", File.ReadAllText(Local("t.txt")));
    }

    [Fact]
    public void CopyBetweenMountsAndLocalPaths()
    {
        Directory.CreateDirectory(Path.Combine(m_sRoot, "OTHER"));
        string sLocal = Path.Combine(m_sRoot, "local.txt");
        File.WriteAllText(sLocal, "copied");
        using (CsSnfsClient other = new CsSnfsClient("localhost", "3216", "OTHER", "B" + Guid.NewGuid().ToString("N")))
        {
            Assert.True(m_client.CopyFilePA(sLocal, "in.txt"));
            Assert.True(m_client.CopyFileAA("in.txt", other, "aa.txt"));
            Assert.True(other.CopyFileAP("aa.txt", sLocal + ".back"));
        }
        Assert.Equal("copied", File.ReadAllText(sLocal + ".back"));
    }

    [Fact]
    public void LocalMountUsesDefaultAlias()
    {
        File.WriteAllText(Path.Combine(m_sRoot, "local.txt"), "lokal");
        CsSnfsClient c = new CsSnfsClient(m_sRoot);
        string s;
        Assert.Equal("ALIAS_" + m_sRoot, c.Alias);
        Assert.True(c.ReadTextFile("local.txt", out s));
        Assert.Equal("lokal", s);
        Assert.True(c.UMount());
    }

    [Fact]
    public void FileLengthGivesSize()
    {
        File.WriteAllBytes(Local("f.bin"), new byte[5000]);
        long lLen;
        Assert.True(m_client.FileLength("f.bin", out lLen));
        Assert.Equal(5000, lLen);
    }

    [Fact]
    public void MissingFileFailsWithENOENT()
    {
        string s;
        Assert.False(m_client.ReadTextFile("missing.txt", out s));
        Assert.Null(s);
        Assert.Equal(2, m_client.GetError());
        Assert.Equal("No such file or directory", m_client.GetErrorString());
    }

    [Fact]
    public void BadMountSpecFails()
    {
        CsSnfsClient c = new CsSnfsClient();
        Assert.False(c.Mount("[EXP", "C1"));
        Assert.Equal(22, c.GetError());
        Assert.False(c.Mount("", "", "EXP", "C1"));
        Assert.Equal(113, c.GetError());
        Assert.False(c.Mount("localhost", "3216", "NOPE", "C1"));
        Assert.Equal(2, c.GetError());
        Assert.False(c.isData());
    }

    [Fact]
    public void ListingOfEmptyFolderEnds()
    {
        Directory.CreateDirectory(Local("empty"));
        string[] dirs, files;
        Assert.True(m_client.GetDirectoryContent("empty", out dirs, out files));
        Assert.Empty(dirs);
        Assert.Empty(files);
    }
}
