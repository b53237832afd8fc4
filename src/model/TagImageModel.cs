using PhotoSearch.image;

namespace PhotoSearch.model
{
    /// <summary>
    /// One picture of the library: its image table row, and its file read on first use.
    /// </summary>
    public class TagImageModel
    {
        private TagImage tagImage;

        public string Id { get; set; }

        public string Tag { get; set; }

        public string ImagePath { get; set; }

        public bool IsLike { get; set; }

        public TagImage TagImage
        {
            get
            {
                if (tagImage == null)
                {
                    tagImage = TagImageFileIO.Read(ImagePath);
                }
                return tagImage;
            }
        }
    }
}
