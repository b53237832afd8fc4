/*
 * Each test instance starts the program and gets its own temporary folder. Png makes a blank PNG
 * of a given size, NewTagImage wraps one in a TagImage with a fresh Guid, and WriteApg writes that
 * as an .apg file in the folder. The tests then drive the import, pack, open, thumbnail and save
 * helpers on these files and read the results back from the files and the image table.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.IO.Compression;
using System.Linq;
using PhotoSearch.db.sqlite;
using PhotoSearch.helpler;
using PhotoSearch.image;
using PhotoSearch.launcher;
using PhotoSearch.model;
using Xunit;

namespace PhotoSearch.Tests
{
    /// <summary>
    /// Tagged picture files, imports, packs and thumbnails, through the helpers MainWindow calls.
    /// </summary>
    public class TagImageTests
    {
        /// <summary>
        /// The Guid gives each test its own folder, so files written by different tests never
        /// collide.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "zalnetra-" + Guid.NewGuid().ToString("N"));

        public TagImageTests()
        {
            Launcher.onStartApp();
            Directory.CreateDirectory(dir);
        }

        private static byte[] Png(int width, int height)
        {
            using (Bitmap bitmap = new Bitmap(width, height))
            using (MemoryStream ms = new MemoryStream())
            {
                bitmap.Save(ms, ImageFormat.Png);
                return ms.ToArray();
            }
        }

        private static TagImage NewTagImage(string tags)
        {
            // A 40x20 picture has a 2:1 aspect ratio, which the thumbnail test checks against.
            return new TagImage { Guid = Guid.NewGuid().ToString("N"), Tags = tags, ImageData = Png(40, 20) };
        }

        private string WriteApg(string name, TagImage tagImage)
        {
            string path = Path.Combine(dir, name);
            TagImageFileIO.Write(path, tagImage);
            return path;
        }

        [Fact]
        public void ApgKeepsItsFieldsAndExportsTheOriginalPicture()
        {
            TagImage written = NewTagImage("猫 白");
            written.SetExtInfoString("desc", "一只猫");
            written.SetExtInfoString("url", "http://example.com/cat");
            string path = WriteApg("cat.png.apg", written);

            TagImage read = TagImageFileIO.Read(path);
            Assert.Equal(written.Guid, read.Guid);
            Assert.Equal("猫 白", read.Tags);
            Assert.Equal("一只猫", read.GetExtInfoString("desc"));
            Assert.Equal("http://example.com/cat", read.GetExtInfoString("url"));
            // A key that was never set reads back as an empty string, not null.
            Assert.Equal("", read.GetExtInfoString("missing"));
            Assert.Equal(written.ImageData, read.ImageData);

            // "cat.png" already ends in an image extension, so the exported name stays "cat.png".
            string exported = Path.Combine(dir, TagImageHelper.ToOriginImageName("cat.png"));
            TagImageFileIO.Export(exported, read);
            // Reading the bytes first and decoding them from memory leaves no open handle on the
            // exported file.
            using (Image image = Image.FromStream(new MemoryStream(File.ReadAllBytes(exported))))
            {
                Assert.Equal(new Size(40, 20), image.Size);
            }
        }

        [Fact]
        public void ImportedPngIsFoundOnlyByAllItsTagsLikedFirst()
        {
            string token = Guid.NewGuid().ToString("N");
            string png = Path.Combine(dir, "cat.png");
            File.WriteAllBytes(png, Png(40, 20));
            // The same file is given twice, so there are two imports. The tag text mixes a
            // fullwidth comma and a space as separators. The token tag makes the search find only
            // this test's rows.
            List<TagImageModel> models = TagImageHelper.ImportImageFiles(new[] { png, png }, "猫，白 " + token);
            // models[0] is liked, and the next assertions expect it to come first.
            TagImageHelper.UpdateLike(models[0], 1);

            var table = DbManager.GetInstance().getImageTable();
            var found = table.QueryByTag("猫 白 " + token);
            Assert.Equal(2, found.Rows.Count);
            Assert.Equal(models[0].Id, found.Rows[0]["id"].ToString());
            // A picture must have every searched tag to match, so the unmatched tag 黑 gives no
            // rows.
            Assert.Equal(0, table.QueryByTag("猫 黑 " + token).Rows.Count);
            // A query made only of separators gives null rather than an empty table.
            Assert.Null(table.QueryByTag(" ，"));
            // Importing the same file twice stores two separate copies.
            Assert.NotEqual(models[0].ImagePath, models[1].ImagePath);
            // The stored picture data is the original file's bytes, unchanged.
            Assert.Equal(File.ReadAllBytes(png), models[1].TagImage.ImageData);
        }

        [Fact]
        public void SameApgImportedTwiceAddsOneRowAndOtherFilesAreSkipped()
        {
            TagImage tagImage = NewTagImage("dup");
            string apg = WriteApg("dup.apg", tagImage);
            string png = Path.Combine(dir, "plain.apg");
            File.WriteAllBytes(png, Png(4, 4));

            // The list holds a real .apg, a plain PNG named .apg, and the same .apg again. Only
            // one model comes back, so the plain PNG and the repeated Guid are both skipped.
            Assert.Single(TagImageHelper.ImportTagImageBatch(new List<string> { apg, png, apg }, true));
            // A later batch with a Guid already in the library returns no models.
            Assert.Empty(TagImageHelper.ImportTagImageBatch(new List<string> { apg }, true));
            Assert.Equal(1, DbManager.GetInstance().getImageTable().QueryByGuid(tagImage.Guid).Rows.Count);
        }

        [Fact]
        public void PackImportsEveryApgInTheZip()
        {
            TagImage first = NewTagImage("pack"), second = NewTagImage("pack");
            string zip = Path.Combine(dir, "pack.zip");
            using (ZipArchive archive = ZipFile.Open(zip, ZipArchiveMode.Create))
            {
                archive.CreateEntryFromFile(WriteApg("a.apg", first), "a.apg");
                archive.CreateEntryFromFile(WriteApg("b.apg", second), "sub/b.apg");
                // The nested sub/b.apg and the non-apg readme.txt check that nested entries are
                // imported and other entries are ignored.
                archive.CreateEntry("readme.txt");
            }

            List<TagImageModel> models = PackHelper.ImportPackBatch(new List<string> { zip });

            Assert.Equal(2, models.Count);
            Assert.Equal(2, DbManager.GetInstance().getImageTable().QueryByGuid(new[] { first.Guid, second.Guid }).Rows.Count);
        }

        [Fact]
        public void OpeningAnApgGivesTheLibrarysRow()
        {
            string apg = WriteApg("open.apg", NewTagImage("open"));
            string png = Path.Combine(dir, "plain.png");
            File.WriteAllBytes(png, Png(4, 4));

            TagImageModel imported = TagImageHelper.GetOrImportWithDupCheck(apg);
            // Opening the same file again returns the existing row instead of importing a second
            // copy.
            TagImageModel again = TagImageHelper.GetOrImportWithDupCheck(apg);

            Assert.False(string.IsNullOrEmpty(imported.Id));
            Assert.Equal(imported.Id, again.Id);
            Assert.Equal(imported.ImagePath, again.ImagePath);
            // A plain PNG is not a tagged picture, so opening it gives null.
            Assert.Null(TagImageHelper.GetOrImportWithDupCheck(png));
        }

        [Fact]
        public void ThumbnailIsSearchHeightHighWithAspectKept()
        {
            TagImageModel model = TagImageHelper.ImportTagImageBatch(new List<string> { WriteApg("thumb.apg", NewTagImage("thumb")) }, true)[0];
            // The thumbnail path is worked out from the stored picture path before the file is
            // made.
            string thumbPath = TagImageHelper.GetThumbnailPath(model.ImagePath);

            TagImageHelper.GenerateThumbnailFileIfNotExist(model.ImagePath);

            using (Image thumb = Image.FromStream(new MemoryStream(File.ReadAllBytes(thumbPath))))
            {
                Assert.Equal(App.SEARCH_IMAGE_HEIGHT, thumb.Height);
                // The source is 40x20, so the width is twice the height: the aspect ratio is kept.
                Assert.Equal(App.SEARCH_IMAGE_HEIGHT * 2, thumb.Width);
                // The thumbnail is written as JPEG even though the source is a PNG.
                Assert.Equal(ImageFormat.Jpeg, thumb.RawFormat);
            }
        }

        [Fact]
        public void SavedDescriptionAndTagsAreReadBackFromTheFile()
        {
            TagImageModel model = TagImageHelper.ImportTagImageBatch(new List<string> { WriteApg("save.apg", NewTagImage("old")) }, true)[0];
            byte[] picture = model.TagImage.ImageData;
            model.TagImage.SetExtInfoString("desc", "a much longer description than before");
            // The longer description changes the header's size, and UpdateHeaderSize is called for
            // that before Save.
            model.TagImage.UpdateHeaderSize();
            model.Tag = "new tags";

            TagImageFileIO.Save(model);

            TagImage read = TagImageFileIO.Read(model.ImagePath);
            Assert.Equal("a much longer description than before", read.GetExtInfoString("desc"));
            Assert.Equal("new tags", read.Tags);
            // The picture bytes still read back unchanged after the header has grown.
            Assert.Equal(picture, read.ImageData);
        }

        [Fact]
        public void TagTextAndFileNameRules()
        {
            Assert.Equal(new[] { "猫", "白", "a", "b" }, TagImageHelper.TagStringSplit(" 猫,白，a\u3000 b "));
            // Empty tag text gives null, not an empty array.
            Assert.Null(TagImageHelper.TagStringSplit(""));
            Assert.Equal("cat.png", TagImageHelper.ToOriginImageName("cat.png"));
            // A name with no image extension gets ".jpg" appended to it.
            Assert.Equal("catpng.jpg", TagImageHelper.ToOriginImageName("catpng"));
            // The extension comes back in lower case and keeps its leading dot.
            Assert.Equal(".apg", PhotoSearch.util.PathUtil.GetFileExtension(@"C:\PIC.APG"));
        }
    }
}
