using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using PhotoSearch.image;
using PhotoSearch.model;
using PhotoSearch.util;

namespace PhotoSearch.helpler
{
    /// <summary>
    /// A pack is a zip of tagged pictures.
    /// </summary>
    class PackHelper
    {
        public static List<TagImageModel> ImportPackBatch(IEnumerable<string> zipFiles)
        {
            return TagImageHelper.ImportTagImages(ReadPacks(zipFiles), true);
        }

        /// <summary>
        /// Every .apg inside each zip, one at a time, keyed by the zip's path and the entry's name.
        /// </summary>
        private static IEnumerable<KeyValuePair<string, TagImage>> ReadPacks(IEnumerable<string> zipFiles)
        {
            foreach (string zipFile in zipFiles)
            {
                using (ZipArchive zip = new ZipArchive(File.OpenRead(zipFile)))
                {
                    foreach (ZipArchiveEntry entry in zip.Entries)
                    {
                        if (PathUtil.GetFileExtension(entry.Name) == TagImage.EXT_WITH_DOT)
                        {
                            using (Stream stream = entry.Open())
                            {
                                yield return new KeyValuePair<string, TagImage>(zipFile + "/" + entry.FullName, TagImageFileIO.Read(stream));
                            }
                        }
                    }
                }
            }
        }
    }
}
