/*
 * Wraps a tagged picture model and decodes it on demand into a frozen WPF BitmapImage, either
 * sized for the search grid or at full size for the viewer. Both load methods go through
 * LoadBitmap, which logs a warning and returns null on any failure. A null result leaves
 * BitmapImage null, so the next call to either load method tries again.
 */
using System;
using System.IO;
using System.Windows.Media.Imaging;
using PhotoSearch.helpler;
using PhotoSearch.model;
using PhotoSearch.util;

namespace PhotoSearch.viewmodel
{
    /// <summary>
    /// One picture shown in a view, with its bitmap once loaded. The bitmap stays null when the
    /// picture can't be read.
    /// </summary>
    public class ImageVM
    {
        public TagImageModel ShowImage { get; set; }

        public BitmapImage BitmapImage { get; set; }

        /// <summary>
        /// The thumbnail, or the picture decoded App.SEARCH_IMAGE_HEIGHT high where there is none.
        /// </summary>
        public void LoadBitmapImageIfEmptyForGridView()
        {
            if (BitmapImage == null)
            {
                string thumbPath = TagImageHelper.GetThumbnailPath(ShowImage.ImagePath);
                if (File.Exists(thumbPath))
                {
                    // A decode height of 0 means the thumbnail file is used at its stored size and
                    // is not scaled again.
                    BitmapImage = LoadBitmap(() => File.ReadAllBytes(thumbPath), 0);
                }
                else
                {
                    // With no thumbnail file, the full picture is decoded straight to grid height,
                    // so memory holds only the smaller bitmap.
                    BitmapImage = LoadBitmap(() => ShowImage.TagImage.ImageData, App.SEARCH_IMAGE_HEIGHT);
                }
            }
        }

        public void LoadBitmapImageIfEmpty()
        {
            if (BitmapImage == null)
            {
                // The viewer uses the picture at full size, but a grid bitmap already loaded is
                // kept as it is.
                BitmapImage = LoadBitmap(() => ShowImage.TagImage.ImageData, 0);
            }
        }

        private BitmapImage LoadBitmap(Func<byte[]> readData, int decodeHeight)
        {
            try
            {
                BitmapImage bitmap = new BitmapImage();
                bitmap.BeginInit();
                // OnLoad reads the whole stream during EndInit, so the bitmap no longer depends on
                // the MemoryStream afterwards.
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                // readData runs inside the try, so a missing file or unreadable data is caught and
                // logged like a decode error.
                bitmap.StreamSource = new MemoryStream(readData());
                if (decodeHeight > 0)
                {
                    // Only the height is set, so WPF scales the width to keep the aspect ratio; a
                    // 40x20 picture becomes twice as wide as it is high.
                    bitmap.DecodePixelHeight = decodeHeight;
                }
                bitmap.EndInit();
                // A frozen bitmap is read-only and can be used from threads other than the one
                // that made it.
                bitmap.Freeze();
                return bitmap;
            }
            catch (Exception e)
            {
                LogUtil.W("加载图片失败: " + ShowImage.ImagePath + " " + e.Message);
                return null;
            }
        }
    }
}
