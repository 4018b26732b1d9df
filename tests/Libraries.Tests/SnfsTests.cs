using System.IO;
using Xunit;
using snfs_cswrapper;

public class SnfsTests
{
    [Fact]
    public void Placeholder()
    {
        Assert.True(File.Exists(Path.Combine(Path.GetDirectoryName(typeof(CsSnfsClient).Assembly.Location), "libsnfs64.so")));
    }
}
