/*
 * Splits a version string from a commit suffix after a dash and turns the version part into a
 * System.Version or a single comparable number.
 */
using System;

namespace GalraLio.Utils {
  /// <summary>
  /// Представление версиии с добавкой номера коммита
  /// </summary>
  public class ExtendedVersion {
    private readonly string version;
    
    public string Commit { get; }

    public ExtendedVersion(string version) {
      if (version.Contains("-")) {
        var versionCommit = version.Split('-');
        this.version = versionCommit[0];
        this.Commit = versionCommit[1];
      } else {
        this.version = version;
      }
    }
    

    public Version ToVersion() => new Version(version);

    public long ToNumeric() {
      var parsedVersion = new Version(version);

      var build = parsedVersion.Build == -1 ? 0 : parsedVersion.Build;
      // Major and minor take two digits and build takes six, so "1.2.345" formats as "0102000345"
      // and parses to 102000345; a missing build counts as 0.
      return int.Parse(string.Format("{0:00}{1:00}{2:000000}", parsedVersion.Major, parsedVersion.Minor, build));
    }
  }
}
