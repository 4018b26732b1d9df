using System;
using System.IO;
using snfs_cswrapper;

// Mounts the export EXPORT of the SNFS server (the folder $SNFS_ROOT/EXPORT with the stand-in library), lists a
// folder, reads a text file, copies and writes a file, and unmounts. Without SNFS_ROOT a small export is made
// in a temporary folder.
class Program
{
    static int Main(string[] args)
    {
        string sExport = args.Length > 0 ? args[0] : "EXPORT";
        if (String.IsNullOrEmpty(Environment.GetEnvironmentVariable("SNFS_ROOT")))
        {
            string sRoot = Path.Combine(Path.GetTempPath(), "snfs-example");
            Directory.CreateDirectory(Path.Combine(sRoot, sExport, "data"));
            File.WriteAllText(Path.Combine(sRoot, sExport, "data", "hello.txt"), "Hallo SNFS\n");
            Environment.SetEnvironmentVariable("SNFS_ROOT", sRoot);
        }

        CsSnfsClient client = new CsSnfsClient("localhost", "3216", sExport, "EXAMPLE");
        if (!client.isData())
        {
            Console.WriteLine("mount failed: " + client.GetErrorString());
            return 1;
        }

        string[] dirs, files;
        if (client.GetDirectoryContent("data", out dirs, out files))
        {
            foreach (string s in dirs) Console.WriteLine("data/" + s + "/");
            foreach (string s in files) Console.WriteLine("data/" + s);
        }

        string sText;
        if (client.ReadTextFile("data/hello.txt", out sText)) Console.Write("data/hello.txt: " + sText);
        else Console.WriteLine("read failed: " + client.GetErrorString());

        Console.WriteLine("copy: " + client.CopyFileAA("data/hello.txt", client, "data/hello-copy.txt"));
        Console.WriteLine("write: " + client.WriteTextFile("data/written.txt", "written " + DateTime.Now + "\n"));
        long lLen;
        if (client.FileLength("data/written.txt", out lLen)) Console.WriteLine("data/written.txt: " + lLen + " bytes");

        Console.WriteLine("unmount: " + client.UMount());
        return 0;
    }
}
