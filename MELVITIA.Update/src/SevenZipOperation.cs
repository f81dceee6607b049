/*
 * Unpacks each file entry of a 7z archive into a folder through SharpCompress, keeping the folder
 * paths stored in the archive and replacing files that are already there.
 */
using SharpCompress.Archives;
using SharpCompress.Archives.SevenZip;
using SharpCompress.Common;

namespace MELVITIA.Update
{
    /// <summary>
    /// 7z压缩包操作
    /// </summary>
    public class SevenZipOperation
    {
        /// <summary>
        /// 把压缩包解压到目录，覆盖已有文件
        /// </summary>
        public void Extract(string archiveFile, string folder)
        {
            ExtractionOptions options = new ExtractionOptions();
            options.ExtractFullPath = true;
            options.Overwrite = true;
            using (SevenZipArchive archive = SevenZipArchive.Open(archiveFile))
            {
                foreach (SevenZipArchiveEntry entry in archive.Entries)
                {
                    // Directory entries are skipped, because ExtractFullPath already creates a
                    // file's folders when that file is written.
                    if (!entry.IsDirectory)
                        entry.WriteToDirectory(folder, options);
                }
            }
        }
    }
}
