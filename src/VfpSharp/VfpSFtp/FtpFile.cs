using System;
namespace VfpSharp.VfpSFtp
{
  public class FtpFile
  {
    public string FullName { get; internal set; }
    public string Name { get; internal set; }
    /// <summary>
    /// Filled from the SFTP entry length through Convert.ToInt32, so a remote file of 2 GiB or more
    /// makes the listing fail.
    /// </summary>
    public int Length { get; internal set; }
    public DateTime LastWriteTime { get; internal set; }
    public DateTime LastAccessTime { get; internal set; }
    public bool IsDirectory { get; internal set; }
    public bool IsRegularFile { get; internal set; }
  }
}
