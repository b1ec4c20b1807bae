/*
 * Wraps an SSH.NET SftpClient in an object whose methods report success as a bool and put
 * exception text in ErrorMessage instead of throwing. Connection settings come from the properties
 * or from FtpConnect's arguments. FtpConnect builds key and password authentication and an
 * optional HTTP proxy, and stores the connected client in SftpClient. Every file and directory
 * method uses that shared client, so FtpConnect must succeed first; UploadFile and DownloadFile
 * check for a missing client up front. FtpDisconnect, reached through Dispose or a failed connect,
 * tears the client down and clears it so a new connection can be made.
 */
using Renci.SshNet;
using System;
using System.IO;
using System.Data;
using VfpSharp.Ekstenzije;
using System.Text;
using System.Collections.Generic;
namespace VfpSharp.VfpSFtp
{  
public class VfpSFtp : IDisposable
{
    public string Hostname {get;set;}
    public int Port {get;set;}
    public string Username {get;set;}
    public string Password {get;set;}
    public string PrivateKeyFile {get;set;}
    public string PrivateKeyFilePassword {get;set;}
    /// <summary>
    /// Seconds; FtpConnect turns this into the client's OperationTimeout.
    /// </summary>
    public int Timeout {get;set;} = 20;
    /// <summary>
    /// Handed to the client's BufferSize as a uint when connecting.
    /// </summary>
    public int BufferSize {get;set;} = 80000;
    public string ProxyName { get;set;}
    public string ProxyPassword { get;set;}
    public string ProxyUsername { get;set;}
    /// <summary>
    /// Written only on failure and never cleared, so after a success it may still hold an earlier
    /// error.
    /// </summary>
    public string ErrorMessage { get;set;}
    /// <summary>
    /// Null until FtpConnect succeeds and again after FtpDisconnect; every remote operation goes
    /// through it.
    /// </summary>
    public SftpClient SftpClient {get;set;}    

    public VfpSFtp()
    {
       Port = 22;
    }

    /// <summary>
    /// An empty string or a zero port means the matching property is used. If a client already
    /// exists, it returns true at once without checking whether that client is still connected, so
    /// new settings apply only after Dispose.
    /// </summary>
    public bool FtpConnect(string server = "", int port = 0,  string username = "", string password = "")
    {
        if (SftpClient != null)
           return true;
        if (string.IsNullOrEmpty(server)) 
            server = Hostname;
        if (string.IsNullOrEmpty(username))
            username = Username;
        if (string.IsNullOrEmpty(password))
            password = Password;
        if (port == 0)
            port = Port;

        try
        {
            List<AuthenticationMethod> authenticationMethods = new List<AuthenticationMethod>();
            // Key and password methods can both be added, key first; with neither, an empty array
            // is passed on.
            if (!string.IsNullOrEmpty(PrivateKeyFile))
            {
                PrivateKeyFile[] privateKeyFile;
                if (string.IsNullOrEmpty(PrivateKeyFilePassword))
                    privateKeyFile = new PrivateKeyFile[] { new PrivateKeyFile(PrivateKeyFile) };
                else
                    privateKeyFile = new PrivateKeyFile[] { new PrivateKeyFile(PrivateKeyFile, PrivateKeyFilePassword) };        
                authenticationMethods.Add(new PrivateKeyAuthenticationMethod(username, privateKeyFile));
            }

            if (!string.IsNullOrEmpty(password))
              authenticationMethods.Add(new PasswordAuthenticationMethod(username, password));

            ConnectionInfo connectionInfo = null;

            // A port in the host string overrides both the argument and Port: "host:2222" gives
            // host "host" and port 2222. Only the first two pieces are read, and a non-numeric
            // port makes TryParse set port to 0.
            if (server.Contains(":"))
            {
                string[] arrHost = server.Split(':');
                server = arrHost[0];
                int.TryParse(arrHost[1], out port);
            }

            if (string.IsNullOrEmpty(ProxyName))
            {
                connectionInfo = new ConnectionInfo(server, port, username, authenticationMethods.ToArray());
            }
            else
            {
                string proxyhost = ProxyName;
                // Used when no port is given. The part after the last colon is the port: "host:3128"
                // gives host and 3128, and "http:host:3128" keeps "http:host" as the host.
                int proxyport = 8080;
                var arrHost = ProxyName.Split(':');
                if (arrHost.Length > 1)
                {
                  proxyhost = string.Join(":", arrHost[..^1]);
                  // A non-numeric part after the last colon makes TryParse set proxyport to 0, not
                  // 8080.
                  int.TryParse(arrHost[^1], out proxyport);
                }
                // The proxy is always treated as HTTP; ProxyUsername and ProxyPassword go to the
                // proxy, not to the SFTP server.
                connectionInfo = new ConnectionInfo(server, port, username, ProxyTypes.Http, proxyhost, proxyport,  ProxyUsername, ProxyPassword, authenticationMethods.ToArray());
            }
            
            // The client is stored before Connect runs; if the connection fails, the catch below
            // disposes it and sets SftpClient back to null, so a later FtpConnect tries again.
            SftpClient = new SftpClient(connectionInfo);
            SftpClient.OperationTimeout = TimeSpan.FromSeconds(Timeout);
            SftpClient.BufferSize = (uint)BufferSize;
            SftpClient.Connect();
        }
        catch (Exception e)
        {
            ErrorMessage = e.Message;
            FtpDisconnect();
            return false;
        }
        return true;
    }
    /// <summary>
    /// Writes the listing to fileName as XML with its schema embedded, through a DataTable named
    /// "tabela".
    /// </summary>
    public void ListDirectoryAsXmlFile(string path, string fileName) {
        FtpFile[] ftpFiles = ListDirectory(path);
        DataTable dataTable = ftpFiles.ToDataTable("tabela");
        dataTable.WriteXml(fileName, XmlWriteMode.WriteSchema);
    }
    /// <summary>
    /// Builds the same "tabela" table as the XML variant and returns it as tab-delimited text.
    /// </summary>
    public string ListDirectoryAsTabDelimited(string path) {
        FtpFile[] ftpFiles = ListDirectory(path);
        DataTable dataTable = ftpFiles.ToDataTable("tabela");
        StringBuilder tabDelimited = dataTable.GetTabDelimitedString(true);
        return tabDelimited.ToString();
    }
    
    /// <summary>
    /// An empty path lists the client's current working directory, which ChangeDirectory sets. On
    /// failure it returns null rather than an empty array, so callers must tell the two apart.
    /// </summary>
    public FtpFile[] ListDirectory(string path) {
        if (string.IsNullOrEmpty(path))
          path = SftpClient.WorkingDirectory;
        try
        {
          var listDirectory = SftpClient.ListDirectory(path);
          List<FtpFile> ftpList = new List<FtpFile>();
          foreach (var file in listDirectory) {
              // Copies each entry into a plain FtpFile, so callers never hold SSH.NET objects.
              ftpList.Add( new FtpFile { 
                FullName=file.FullName, Name=file.Name, Length=file.Length, 
                LastWriteTime=file.LastWriteTime, LastAccessTime=file.LastAccessTime, 
                IsDirectory=file.IsDirectory, IsRegularFile=file.IsRegularFile});
          }
        return ftpList.ToArray();           
        }
        catch (Exception e)
        {
            ErrorMessage = e.Message;
            return null;
        }
    }
    public bool DeleteFile(string remoteFilename) {
        try
        {
          SftpClient.DeleteFile(remoteFilename);
        }
        catch (Exception e)
        {
            ErrorMessage = e.Message;
            return false;
        }
        return true;
    }
    /// <summary>
    /// Both names forward to Exists, which does not tell a file from a directory.
    /// </summary>
    public bool DirExists(string remoteFileOrDir) {
        return Exists(remoteFileOrDir);
    }
    
    public bool IsFileExists(string remoteFileOrDir) {
        return Exists(remoteFileOrDir);
    }
    /// <summary>
    /// False means either that the path is absent or that the check threw; ErrorMessage is written
    /// only in the second case.
    /// </summary>
    public bool Exists(string remoteFileOrDir) {
        try
        {
          return SftpClient.Exists(remoteFileOrDir);
        }
        catch (Exception e)
        {
            ErrorMessage = e.Message;
            return false;
        }
    }
    
    public bool RenameFile(string remoteFile, string remoteNewFile) {
        try
        {
            SftpClient.RenameFile(remoteFile, remoteNewFile);
        }
        catch (Exception e)
        {
          ErrorMessage = e.Message;
          return false;
        }        
        return true;
    }
    /// <summary>
    /// The new working directory is what ListDirectory uses when given an empty path.
    /// </summary>
    public bool ChangeDirectory(string remotePath) {
        try
        {
          SftpClient.ChangeDirectory(remotePath);
        }
        catch (Exception e)
        {
            ErrorMessage = e.Message;
            return false;
        }        
        return true;
    }
    public bool CreateDirectory(string remotePath) {
        try
        {
          SftpClient.CreateDirectory(remotePath);
        }
        catch (Exception e)
        {
            ErrorMessage = e.Message;
            return false;
        }        
        return true;
    }
    public bool RemoveDirectory(string remotePath) {
        try
        {
          SftpClient.DeleteDirectory(remotePath);
        }
        catch (Exception e)
        {
            ErrorMessage = e.Message;
            return false;
        }        
        return true;
    }
    public bool UploadFile(string localFilename, string remoteFilename) {

        if (SftpClient == null)
        {
            ErrorMessage = "Ne postoji SFTP konekcija!";
            return false;
        }

        try
        {
          // The using block closes the local file even when the upload throws.
          using (var fileStream = File.OpenRead(localFilename))
          {
            SftpClient.UploadFile(fileStream, remoteFilename);
          }
        }
        catch (Exception e)
        {
            ErrorMessage = e.Message;
            return false;
        }
        return true;
    }
    public bool DownloadFile(string remoteFilename, string localFilename) {
        if (SftpClient == null)
        {
            ErrorMessage = "Ne postoji SFTP konekcija!";
            return false;
        }

        try
        {
          // File.OpenWrite does not truncate, so the old file is deleted first; otherwise a
          // shorter download would leave the old file's trailing bytes. File.Delete does not throw
          // when the file is missing.
          File.Delete(localFilename);
          using (var fileStream = File.OpenWrite(localFilename))
          {
            SftpClient.DownloadFile(remoteFilename, fileStream);
          }
        }
        catch (Exception e)
        {
            ErrorMessage = e.Message;
            return false;
        }
        return true;
    }
    /// <summary>
    /// Errors from Disconnect or Dispose are swallowed, so cleanup always reaches the null
    /// assignment.
    /// </summary>
    private void FtpDisconnect()
    {
        if (SftpClient == null)
            return;

        try
        {
            if (SftpClient.IsConnected)
                SftpClient.Disconnect();
            SftpClient.Dispose();
        }
        catch
        {
        }
        // Clearing the field is what lets FtpConnect build a fresh client next time, since it
        // returns early while a client exists.
        SftpClient = null;
    }
    public void Dispose() => FtpDisconnect();

}
}
