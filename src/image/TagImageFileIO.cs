using System.IO;
using System.Linq;
using PhotoSearch.model;

namespace PhotoSearch.image
{
    class TagImageFileIO
    {
        /// <summary>
        /// Null when the file is not a tagged picture.
        /// </summary>
        public static TagImage Read(string path)
        {
            return Read(File.ReadAllBytes(path));
        }

        public static TagImage Read(Stream stream)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                stream.CopyTo(ms);
                return Read(ms.ToArray());
            }
        }

        private static TagImage Read(byte[] data)
        {
            if (data.Length < TagImage.MAGIC.Length + 4 || !data.Take(TagImage.MAGIC.Length).SequenceEqual(TagImage.MAGIC))
            {
                return null;
            }
            try
            {
                using (BinaryReader reader = new BinaryReader(new MemoryStream(data)))
                {
                    reader.ReadBytes(TagImage.MAGIC.Length);
                    TagImage tagImage = new TagImage();
                    tagImage.HeaderSize = reader.ReadInt32();
                    tagImage.Guid = reader.ReadString();
                    tagImage.Tags = reader.ReadString();
                    int count = reader.ReadInt32();
                    for (int i = 0; i < count; i++)
                    {
                        tagImage.SetExtInfoString(reader.ReadString(), reader.ReadString());
                    }
                    if (tagImage.HeaderSize < reader.BaseStream.Position || tagImage.HeaderSize > data.Length)
                    {
                        return null;
                    }
                    tagImage.ImageData = data.Skip(tagImage.HeaderSize).ToArray();
                    return tagImage;
                }
            }
            catch (EndOfStreamException)
            {
                return null;
            }
        }

        /// <summary>
        /// Recomputes the header size first, so the file always records its own.
        /// </summary>
        public static void Write(string path, TagImage tagImage)
        {
            tagImage.UpdateHeaderSize();
            using (BinaryWriter writer = new BinaryWriter(File.Create(path)))
            {
                tagImage.WriteHeader(writer);
                writer.Write(tagImage.ImageData);
            }
        }

        /// <summary>
        /// Writes the model's picture, with the model's current tags, back to its file.
        /// </summary>
        public static void Save(TagImageModel model)
        {
            model.TagImage.Tags = model.Tag;
            Write(model.ImagePath, model.TagImage);
        }

        /// <summary>
        /// Only the original picture's bytes, so the file opens as the jpg or png it was.
        /// </summary>
        public static void Export(string path, TagImage tagImage)
        {
            File.WriteAllBytes(path, tagImage.ImageData);
        }
    }
}
