using System;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using BrareMex.Client.OutlookAddin.solbeTix;
using Microsoft.Win32.SafeHandles;
using OfficeStandIn;
using Xunit;

/// <summary>solbeTix started once in a stand-in Outlook; the fax client's files in a temporary
/// folder of the profile.</summary>
public sealed class FaxPipeFixture : AddIn
{
    public FaxPipeFixture() : base(typeof(OMClientAddin).Assembly)
    {
        Set(@"Software\Priroza\fomclient", "fmsname", "127.0.0.1");
        Start();
    }
}

public class FaxPipeTests : IClassFixture<FaxPipeFixture>
{
    private readonly FaxPipeFixture m_f;

    public FaxPipeTests(FaxPipeFixture f)
    {
        m_f = f;
    }

    [Fact]
    public void RequestIsSentAsFaxWithTheFilesAttached()
    {
        string a = FaxFile(m_f, "Angebot 4711.pdf"), b = FaxFile(m_f, "b.tif");
        string request = "2;" + a + ";" + b + ";@@MAILADDRESS@@FAX:M0711 123;@@MAILNAME@@Hans Mustermann;@@SUBJECT@@Angebot 4711 vom 14.12.";
        Assert.True(request.Length > 128, request);
        Assert.Equal("ThreadOK", Request(request));

        OutlookMailItem mail = Mail(m_f, "Angebot 4711 vom 14.12.", m => m.Folder != null);
        Assert.Equal("Sent Items", mail.Folder.Name);
        Assert.Contains("recipient olTo: Hans Mustermann [FAX:0711123]", mail.Describe());
        Assert.Contains("attachment: Angebot 4711.pdf (5 bytes)", mail.Describe());
        Assert.Contains("attachment: b.tif (5 bytes)", mail.Describe());
        // The files moved into the add-in's tempfax folder.
        Assert.False(File.Exists(a));
        Assert.True(File.Exists(Path.Combine(m_f.Dir, "FFUMS", "Clientoutl", "tempfax", "b.tif")));
    }

    [Fact]
    public void PreviewRequestIsDisplayedNotSent()
    {
        string a = FaxFile(m_f, "c.pdf");
        Assert.Equal("ThreadOK", Request("1;" + a + ";@@MAILADDRESS@@FAX:H0711 123;@@MAILNAME@@Eva;@@SUBJECT@@Vorschau;@@PREVIEW@@TRUE"));

        OutlookMailItem mail = Mail(m_f, "Vorschau", m => m.Inspector != null);
        Assert.False(mail.Sent);
        Assert.Equal(Microsoft.Office.Interop.Outlook.OlImportance.olImportanceHigh, mail.Importance);
        Assert.Contains("recipient olTo: Eva [FAX:0711123]", mail.Describe());
        Assert.Contains("attachment: c.pdf", mail.Describe());
    }

    [Fact]
    public void RequestEndingInAnAddressWithoutNameIsSent()
    {
        string a = FaxFile(m_f, "d.pdf");
        Assert.Equal("ThreadOK", Request("1;" + a + ";@@SUBJECT@@Ohne Namen;@@MAILADDRESS@@FAX:M0711 456"));

        OutlookMailItem mail = Mail(m_f, "Ohne Namen", m => m.Folder != null);
        Assert.Equal("Sent Items", mail.Folder.Name);
        Assert.Contains("[FAX:0711 456]", mail.Describe());
    }

    [Fact]
    public void EmptyRequestIsAnsweredNotOk()
    {
        Assert.Equal("NOT OK", Request(""));
    }

    private static string FaxFile(FaxPipeFixture f, string name)
    {
        string path = Path.Combine(Directory.CreateDirectory(Path.Combine(f.Dir, "Ausgehende Faxe")).FullName, name);
        File.WriteAllText(path, "%PDF-");
        return path;
    }

    /// <summary>The fax client's part: one UTF-16 request on a new connection, then the reply. An
    /// empty request ends the client's side of the pipe (a socket here) without writing.</summary>
    private static string Request(string text)
    {
        using (NamedPipeClientStream pipe = new NamedPipeClientStream(".", "FaxOutlAddinPipeServer_" + Environment.UserName))
        {
            pipe.Connect(10000);
            byte[] bytes = Encoding.Unicode.GetBytes(text);
            pipe.Write(bytes, 0, bytes.Length);
            if (bytes.Length == 0)
                ((Socket)typeof(SafePipeHandle).GetProperty("NamedPipeSocket", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(pipe.SafePipeHandle)).Shutdown(SocketShutdown.Send);
            byte[] reply = new byte[64];
            int n = pipe.Read(reply, 0, reply.Length);
            return (n > 1 && reply[1] == 0 ? Encoding.Unicode : Encoding.Default).GetString(reply, 0, n);
        }
    }

    /// <summary>The mail the add-in builds on its own thread, once it is done.</summary>
    private static OutlookMailItem Mail(FaxPipeFixture f, string subject, Func<OutlookMailItem, bool> done)
    {
        OutlookMailItem mail = Ui.Wait(() => f.Outlook.AllItems.OfType<OutlookMailItem>().FirstOrDefault(m => m.Subject == subject && done(m)), m => m != null);
        Assert.NotNull(mail);
        return mail;
    }
}
