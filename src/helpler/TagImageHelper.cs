using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using PhotoSearch.db.biz;
using PhotoSearch.db.sqlite;
using PhotoSearch.image;
using PhotoSearch.model;
using PhotoSearch.util;

namespace PhotoSearch.helpler
{
    class TagImageHelper
    {
        /// <summary>
        /// Splits on whitespace and on ASCII and full-width commas, dropping empty terms. Null for an
        /// empty text.
        /// </summary>
        public static string[] TagStringSplit(string tags)
        {
            if (StringUtil.IsEmpty(tags))
            {
                return null;
            }
            return Regex.Split(tags, @"[\s,，]+").Where(t => t.Length > 0).ToArray();
        }

        public static List<TagImageModel> ImportTagImageBatch(IEnumerable<string> files, bool dupCheck)
        {
            return ImportTagImages(files.Select(f => new KeyValuePair<string, TagImage>(f, TagImageFileIO.Read(f))), dupCheck);
        }

        /// <summary>
        /// Turns ordinary jpg/png files into tagged pictures with the given tags, and imports them.
        /// </summary>
        public static List<TagImageModel> ImportImageFiles(IEnumerable<string> files, string tags)
        {
            return ImportTagImages(files.Select(f => new KeyValuePair<string, TagImage>(f, new TagImage()
            {
                Guid = System.Guid.NewGuid().ToString("N"),
                Tags = tags,
                ImageData = File.ReadAllBytes(f)
            })), false);
        }

        /// <summary>
        /// The library's picture with this file's guid, else the file imported. Null when it is not a
        /// tagged picture.
        /// </summary>
        public static TagImageModel GetOrImportWithDupCheck(string file)
        {
            TagImage tagImage = TagImageFileIO.Read(file);
            if (tagImage == null)
            {
                LogUtil.W("不是猿图图片: " + file);
                return null;
            }
            DataTable dt = DbManager.GetInstance().getImageTable().QueryByGuid(tagImage.Guid);
            if (dt != null && dt.Rows.Count > 0)
            {
                TagImageModel model = new TagImageModel();
                model.Id = dt.Rows[0]["id"].ToString();
                model.Tag = (string)dt.Rows[0]["tags"];
                model.ImagePath = (string)dt.Rows[0]["path"];
                return model;
            }
            return ImportTagImages(new[] { new KeyValuePair<string, TagImage>(file, tagImage) }, false).FirstOrDefault();
        }

        /// <summary>
        /// Each key is where the picture came from; a null value is not a tagged picture and is
        /// skipped. With dupCheck, a guid that the library or this batch already holds is skipped.
        /// Each picture is written into the picture folder and all rows are inserted at once.
        /// </summary>
        internal static List<TagImageModel> ImportTagImages(IEnumerable<KeyValuePair<string, TagImage>> images, bool dupCheck)
        {
            TagImageTable table = DbManager.GetInstance().getImageTable();
            HashSet<string> guids = new HashSet<string>();
            List<TagImageModel> models = new List<TagImageModel>();
            List<Dictionary<string, object>> dicts = new List<Dictionary<string, object>>();
            foreach (KeyValuePair<string, TagImage> pair in images)
            {
                TagImage tagImage = pair.Value;
                if (tagImage == null)
                {
                    LogUtil.W("不是猿图图片: " + pair.Key);
                    continue;
                }
                if (dupCheck)
                {
                    DataTable dt = table.QueryByGuid(tagImage.Guid);
                    if (!guids.Add(tagImage.Guid) || (dt != null && dt.Rows.Count > 0))
                    {
                        LogUtil.I("图片已存在: " + pair.Key);
                        continue;
                    }
                }
                string name = Path.GetFileName(pair.Key);
                if (PathUtil.GetFileExtension(name) != TagImage.EXT_WITH_DOT)
                {
                    name += TagImage.EXT_WITH_DOT;
                }
                string path = GetFreePath(PathUtil.GetAppDir() + App.IMG_SUB_PATH, name);
                TagImageFileIO.Write(path, tagImage);

                Dictionary<string, object> dict = new Dictionary<string, object>();
                dict.Add("path", path);
                dict.Add("tags", tagImage.Tags);
                dict.Add("guid", tagImage.Guid);
                dict.Add("origin_path", pair.Key);
                dicts.Add(table.FixInsertDict(dict));

                TagImageModel model = new TagImageModel();
                model.ImagePath = path;
                model.Tag = tagImage.Tags;
                models.Add(model);
            }
            List<long> ids = table.InsertBatch(dicts, true);
            for (int i = 0; i < models.Count; i++)
            {
                models[i].Id = ids[i].ToString();
            }
            return models;
        }

        /// <summary>
        /// dir joined with name, or with "1_name", "2_name"... where that file exists.
        /// </summary>
        private static string GetFreePath(string dir, string name)
        {
            string path = Path.Combine(dir, name);
            for (int i = 1; File.Exists(path); i++)
            {
                path = Path.Combine(dir, i + "_" + name);
            }
            return path;
        }

        public static string GetThumbnailPath(string imagePath)
        {
            return Path.Combine(PathUtil.GetAppDir() + App.THUMB_SUB_PATH, Path.GetFileNameWithoutExtension(imagePath) + App.THUMB_FILE_EXT);
        }

        /// <summary>
        /// A JPEG App.SEARCH_IMAGE_HEIGHT pixels high, aspect kept. A picture that can't be decoded
        /// is logged and gets none.
        /// </summary>
        public static void GenerateThumbnailFile(TagImage tagImage, string imagePath)
        {
            try
            {
                using (Image image = Image.FromStream(new MemoryStream(tagImage.ImageData)))
                {
                    int width = Math.Max(1, image.Width * App.SEARCH_IMAGE_HEIGHT / image.Height);
                    using (Bitmap thumb = new Bitmap(image, width, App.SEARCH_IMAGE_HEIGHT))
                    {
                        using (FileStream fs = File.Create(GetThumbnailPath(imagePath)))
                        {
                            thumb.Save(fs, ImageFormat.Jpeg);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LogUtil.W("生成缩略图失败: " + imagePath + " " + e.Message);
            }
        }

        public static void GenerateThumbnailFileIfNotExist(string imagePath)
        {
            if (!File.Exists(GetThumbnailPath(imagePath)))
            {
                TagImage tagImage = File.Exists(imagePath) ? TagImageFileIO.Read(imagePath) : null;
                if (tagImage != null)
                {
                    GenerateThumbnailFile(tagImage, imagePath);
                }
            }
        }

        public static void UpdateLike(TagImageModel model, int like)
        {
            DbManager.GetInstance().getImageTable().UpdateLikeById(model.Id, like);
            model.IsLike = like > 0;
        }

        /// <summary>
        /// name is the stored file's name without .apg, which keeps the original picture's
        /// extension; a name without one gets the first of App.ORIGIN_IMAGE_EXTS.
        /// </summary>
        public static string ToOriginImageName(string name)
        {
            if (App.ORIGIN_IMAGE_EXTS.Contains(PathUtil.GetFileExtension(name)))
            {
                return name;
            }
            return name + App.ORIGIN_IMAGE_EXTS[0];
        }
    }
}
