/*
 * Drives the SFTP wrapper against a local SSH server fixture, checking connection by password,
 * key, host-and-port text and HTTP proxy, plus file and directory operations and directory
 * listings. All tests in the class share one SshServer, and remote is a fresh name for each test
 * instance so remote paths don't collide. The fixture's directory is on the local disk, so tests
 * write local files there and read results straight from disk. Most operations report failure by
 * returning false or null and setting ErrorMessage instead of throwing.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;
using Sftp = VfpSharp.VfpSFtp.VfpSFtp;

namespace VfpSharp.Tests;

public class VfpSFtpTests : IClassFixture<SshServer>
{
    private readonly SshServer server;
    private readonly string remote = "t" + Guid.NewGuid().ToString("N");

    public VfpSFtpTests(SshServer server) => this.server = server;

    private Sftp Connected()
    {
        // FtpConnect with no arguments takes host, port and credentials from these properties; a
        // failed assertion shows ErrorMessage.
        var sftp = new Sftp { Hostname = "127.0.0.1", Port = server.Port, Username = SshServer.User, Password = SshServer.Password };
        Assert.True(sftp.FtpConnect(), sftp.ErrorMessage);
        return sftp;
    }

    private string LocalFile(string name, string text)
    {
        string path = Path.Combine(server.Dir, name);
        File.WriteAllText(path, text);
        return path;
    }

    [Fact]
    public void ConnectsWithPasswordKeyOrPortInTheHostName()
    {
        using (Sftp byPassword = Connected())
            Assert.True(byPassword.SftpClient.IsConnected);

        // PrivateKeyFile is set and no password is given, so this connection authenticates with
        // the key.
        using var byKey = new Sftp { PrivateKeyFile = server.KeyFile };
        Assert.True(byKey.FtpConnect("127.0.0.1", server.Port, SshServer.User), byKey.ErrorMessage);
        Assert.NotNull(byKey.ListDirectory(""));

        using var hostPort = new Sftp { Port = 1 };
        // The port in the host text wins over both Port = 1 and the 0 argument.
        Assert.True(hostPort.FtpConnect("127.0.0.1:" + server.Port, 0, SshServer.User, SshServer.Password), hostPort.ErrorMessage);

        var proxy = new TcpListener(IPAddress.Loopback, 0);
        proxy.Start();
        Task relay = Relay(proxy);
        // ProxyName points at the local relay, so the SSH session goes through an HTTP CONNECT
        // tunnel.
        using var byProxy = new Sftp { ProxyName = "127.0.0.1:" + ((IPEndPoint)proxy.LocalEndpoint).Port };
        Assert.True(byProxy.FtpConnect("127.0.0.1", server.Port, SshServer.User, SshServer.Password), byProxy.ErrorMessage);
        Assert.NotNull(byProxy.ListDirectory(""));
        proxy.Stop();
    }

    /// <summary>An HTTP proxy for one connection: takes "CONNECT host:port", then relays bytes.</summary>
    private static async Task Relay(TcpListener proxy)
    {
        using TcpClient client = await proxy.AcceptTcpClientAsync();
        NetworkStream fromClient = client.GetStream();
        var request = new StringBuilder();
        // The request is read byte by byte until the blank line that ends the headers, or until
        // the stream ends.
        for (int b; !request.ToString().EndsWith("\r\n\r\n") && (b = fromClient.ReadByte()) >= 0; )
            request.Append((char)b);
        string[] target = request.ToString().Split(' ')[1].Split(':');
        using var upstream = new TcpClient(target[0], int.Parse(target[1]));
        await fromClient.WriteAsync(Encoding.ASCII.GetBytes("HTTP/1.0 200 Connection established\r\n\r\n"));
        // WhenAny ends the relay as soon as either direction stops copying.
        await Task.WhenAny(fromClient.CopyToAsync(upstream.GetStream()), upstream.GetStream().CopyToAsync(fromClient));
    }

    [Fact]
    public void WrongPasswordFailsThenTheRightOneConnects()
    {
        using var sftp = new Sftp { Hostname = "127.0.0.1", Port = server.Port, Username = SshServer.User };
        // Empty host, 0 and empty user fall back to the properties, so only the password differs
        // between the two calls.
        Assert.False(sftp.FtpConnect("", 0, "", "wrong"));
        Assert.False(string.IsNullOrEmpty(sftp.ErrorMessage));
        // The same object connects after a failed attempt.
        Assert.True(sftp.FtpConnect("", 0, "", SshServer.Password), sftp.ErrorMessage);
        Assert.NotNull(sftp.ListDirectory(""));
    }

    [Fact]
    public void UploadDownloadRenameExistsAndDelete()
    {
        using Sftp sftp = Connected();
        // Non-ASCII text and CRLF check that the transfer keeps the bytes exactly.
        string local = LocalFile(remote + ".up", "Šifra\r\n12");
        // The download target starts longer than the upload, so the equality check proves it is
        // overwritten and truncated.
        string back = LocalFile(remote + ".down", "an older and longer file");
        Assert.True(sftp.UploadFile(local, remote + ".txt"), sftp.ErrorMessage);
        Assert.True(sftp.RenameFile(remote + ".txt", remote + ".new"));
        Assert.False(sftp.Exists(remote + ".txt"));
        // DirExists is expected to be true for a regular file too.
        Assert.True(sftp.IsFileExists(remote + ".new") && sftp.DirExists(remote + ".new"));
        Assert.True(sftp.DownloadFile(remote + ".new", back), sftp.ErrorMessage);
        Assert.Equal(File.ReadAllBytes(local), File.ReadAllBytes(back));
        Assert.True(sftp.DeleteFile(remote + ".new"));
        Assert.False(sftp.Exists(remote + ".new"));
        // Once the file is gone, delete, download and rename all return false.
        Assert.False(sftp.DeleteFile(remote + ".new"));
        Assert.False(sftp.DownloadFile(remote + ".new", back));
        Assert.False(sftp.RenameFile(remote + ".new", remote + ".txt"));
    }

    [Fact]
    public void CreatesEntersAndRemovesDirectories()
    {
        using Sftp sftp = Connected();
        Assert.True(sftp.CreateDirectory(remote));
        // Creating a directory that already exists returns false.
        Assert.False(sftp.CreateDirectory(remote));
        Assert.True(sftp.UploadFile(LocalFile(remote, "x"), remote + "/inside.txt"));
        Assert.True(sftp.ChangeDirectory(remote));
        // After ChangeDirectory, the empty path lists the new working directory.
        Assert.Contains(sftp.ListDirectory(""), f => f.Name == "inside.txt");
        Assert.True(sftp.ChangeDirectory(".."));
        // Removing a directory that still holds a file fails.
        Assert.False(sftp.RemoveDirectory(remote));
        Assert.True(sftp.DeleteFile(remote + "/inside.txt"));
        Assert.True(sftp.RemoveDirectory(remote));
        Assert.False(sftp.DirExists(remote));
        Assert.False(sftp.ChangeDirectory(remote));
    }

    [Fact]
    public void ListsAsArrayTabDelimitedTextAndXml()
    {
        using Sftp sftp = Connected();
        sftp.CreateDirectory(remote);
        sftp.CreateDirectory(remote + "/sub");
        sftp.UploadFile(LocalFile(remote, "abc"), remote + "/a.txt");
        // The file is created through the local disk at the server's working directory, which is a
        // local path too; SetLength gives 3 GiB without writing data.
        using (var big = File.Create(Path.Combine(sftp.SftpClient.WorkingDirectory, remote, "big.bin")))
            big.SetLength(3L << 30);

        var files = sftp.ListDirectory(remote);
        var a = files.Single(f => f.Name == "a.txt");
        Assert.Equal((3, false, true), (a.Length, a.IsDirectory, a.IsRegularFile));
        Assert.EndsWith("/" + remote + "/a.txt", a.FullName);
        Assert.True(files.Single(f => f.Name == "sub").IsDirectory);
        // 3L << 30 is 3,221,225,472, above int.MaxValue, so Length must not be cut to 32 bits.
        Assert.Equal(3L << 30, files.Single(f => f.Name == "big.bin").Length);

        string[] lines = sftp.ListDirectoryAsTabDelimited(remote).Split(Environment.NewLine);
        Assert.Equal("FullName\tName\tLength\tLastWriteTime\tLastAccessTime\tIsDirectory\tIsRegularFile", lines[0]);
        // Header plus one line per entry, with no trailing empty line after the split.
        Assert.Equal(files.Length + 1, lines.Length);
        // The dates carry a leading '^' and use the yyyy-MM-ddTHH:mm:ss form, and the flags are
        // written as False and True.
        Assert.Matches(@"^[^\t]+/a\.txt\ta\.txt\t3\t\^\d{4}-\d\d-\d\dT\d\d:\d\d:\d\d\t\^[-\d:T]{19}\tFalse\tTrue$",
            lines.Single(l => l.Contains("\ta.txt\t")));

        string xml = Path.Combine(server.Dir, remote + ".xml");
        sftp.ListDirectoryAsXmlFile(remote, xml);
        var table = new DataTable();
        table.ReadXml(xml);
        Assert.Equal(files.Select(f => f.Name).Order(), table.Rows.Cast<DataRow>().Select(r => (string)r["Name"]).Order());
        // The XML keeps Length typed as long, so ReadXml returns 3L.
        Assert.Equal(3L, table.Rows.Cast<DataRow>().Single(r => (string)r["Name"] == "a.txt")["Length"]);

        // A missing directory gives null and an error message instead of an exception.
        Assert.Null(sftp.ListDirectory(remote + "/none"));
        Assert.False(string.IsNullOrEmpty(sftp.ErrorMessage));
        sftp.DeleteFile(remote + "/a.txt");
        sftp.DeleteFile(remote + "/big.bin");
        sftp.RemoveDirectory(remote + "/sub");
        sftp.RemoveDirectory(remote);
    }

    [Fact]
    public void WithoutConnectionUploadAndDownloadFail()
    {
        var sftp = new Sftp();
        Assert.False(sftp.UploadFile("a", "b"));
        Assert.Equal("Ne postoji SFTP konekcija!", sftp.ErrorMessage);
        // Clearing the message shows that the download call sets it again by itself.
        sftp.ErrorMessage = null;
        Assert.False(sftp.DownloadFile("a", "b"));
        Assert.Equal("Ne postoji SFTP konekcija!", sftp.ErrorMessage);
    }

    [Fact]
    public void DisposeThenConnectAgain()
    {
        Sftp sftp = Connected();
        sftp.Dispose();
        // Dispose releases the client and sets SftpClient to null, yet the object can connect
        // again from its stored properties.
        Assert.Null(sftp.SftpClient);
        Assert.True(sftp.FtpConnect(), sftp.ErrorMessage);
        Assert.True(sftp.SftpClient.IsConnected);
        sftp.Dispose();
    }
}
