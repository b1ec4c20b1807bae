/*
 * Holds a copy of one remote directory entry, filled by VfpSFtp.ListDirectory; the setters are
 * internal, so only this assembly fills it.
 */
using System;
namespace VfpSharp.VfpSFtp
{
  public class FtpFile
  {
    public string FullName { get; internal set; }
    public string Name { get; internal set; }
    public long Length { get; internal set; }
    public DateTime LastWriteTime { get; internal set; }
    public DateTime LastAccessTime { get; internal set; }
    public bool IsDirectory { get; internal set; }
    public bool IsRegularFile { get; internal set; }
  }
}
