namespace PhotoSearch.viewmodel
{
    /// <summary>
    /// The picture shown in the viewer and its place in the viewer's list.
    /// </summary>
    class ImageDetailVM
    {
        public ImageVM Item { get; set; }

        public int Index { get; set; }
    }
}
