using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace VfpSharp.Tests;

/// <summary>
/// Debian's OpenSSH sshd with its internal SFTP subsystem, on 127.0.0.1 at a free port, with a
/// throwaway config, host key and client key in a temp folder; stopped when the tests end.
/// Needs root, to create the login account and run sshd. The folder is opened to all (755), as
/// sshd reads the authorized keys as the login account.
/// </summary>
public sealed class SshServer : IDisposable
{
    public const string User = "vfpsftp";
    public const string Password = "Vfp-Sftp-Test-1";
    public readonly string Dir = Directory.CreateTempSubdirectory("sshd").FullName;
    public readonly int Port;
    public string KeyFile => Path.Combine(Dir, "client_key");
    private readonly Process sshd;

    public SshServer()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        Port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();

        Run($"id {User} >/dev/null 2>&1 || useradd -m {User}; echo '{User}:{Password}' | chpasswd");
        Run($"chmod 755 {Dir} && cd {Dir} && ssh-keygen -q -t ed25519 -N '' -f host_key && ssh-keygen -q -t rsa -b 2048 -m PEM -N '' -f client_key && cp client_key.pub authorized_keys");
        File.WriteAllText(Path.Combine(Dir, "sshd_config"), $"""
            ListenAddress 127.0.0.1
            Port {Port}
            HostKey {Dir}/host_key
            PidFile {Dir}/sshd.pid
            AuthorizedKeysFile {Dir}/authorized_keys
            StrictModes no
            UsePAM no
            PasswordAuthentication yes
            KbdInteractiveAuthentication no
            Subsystem sftp internal-sftp
            """);
        Directory.CreateDirectory("/run/sshd");
        sshd = Process.Start("/usr/sbin/sshd", new[] { "-D", "-e", "-f", Path.Combine(Dir, "sshd_config") });

        for (int i = 0; ; i++)
        {
            try
            {
                using var client = new TcpClient("127.0.0.1", Port);
                return;
            }
            catch (SocketException) when (i < 100 && !sshd.HasExited)
            {
                Thread.Sleep(100);
            }
        }
    }

    private static void Run(string command)
    {
        using var process = Process.Start("bash", new[] { "-c", command });
        process.WaitForExit();
        if (process.ExitCode != 0)
            throw new InvalidOperationException($"'{command}' exited with {process.ExitCode}");
    }

    public void Dispose()
    {
        sshd.Kill(true);
        sshd.WaitForExit();
        Directory.Delete(Dir, true);
    }
}
