/*
 * Replaces a file on disk while keeping the previous copy as a backup until the new one is in
 * place. SafeWriteFile writes the bytes to a sibling .tmp file and passes it to SafeCommitFile.
 * SafeCommitFile moves the current destination to the backup name, moves the source into its
 * place, and on failure moves the backup back before rethrowing.
 */
using System;
using System.IO;

namespace FileSystem
{
    public static class FileHelpers
    {
        /// <summary>
        /// A null backup name defaults to the destination plus .bak, e.g. save.dat gives
        /// save.dat.bak.
        /// </summary>
        public static void SafeCommitFile(string sourceFileName, string destinationFileName, string backupFileName = null)
        {
            if (string.IsNullOrEmpty(sourceFileName))
            {
                throw new ArgumentException("sourceFileName is null");
            }

            if (string.IsNullOrEmpty(destinationFileName))
            {
                throw new ArgumentException("destinationFileName is null");
            }

            if (backupFileName == null)
            {
                backupFileName = destinationFileName + ".bak";
            }

            // File.Move does not overwrite an existing file, so any old backup is removed before
            // the destination is moved onto that name.
            File.Delete(backupFileName);
            if (File.Exists(destinationFileName))
            {
                File.Move(destinationFileName, backupFileName);
            }

            try
            {
                File.Move(sourceFileName, destinationFileName);
            }
            catch (Exception)
            {
                // Puts the previous destination back before rethrowing, so a failed move leaves
                // the old file in place.
                if (File.Exists(backupFileName))
                {
                    File.Move(backupFileName, destinationFileName);
                }
                throw;
            }
            
        }

        /// <summary>
        /// Writes the bytes to a temporary file beside the path, then puts it in place with
        /// SafeCommitFile, so a failed write never leaves a half-written file behind. The folder is
        /// created if needed.
        /// </summary>
        public static void SafeWriteFile(byte[] data, string path)
        {
            if (data == null)
            {
                throw new ArgumentNullException(nameof(data));
            }

            var directory = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(directory))
            {
                Directory.CreateDirectory(directory);
            }

            var tempFileName = path + ".tmp";
            File.WriteAllBytes(tempFileName, data);
            SafeCommitFile(tempFileName, path);
        }
    }
}
