/*
 * An image view model that can also stand for a group of images, with an index marking which one
 * serves as the cover.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace PhotoSearch.viewmodel
{
    public class SearchImageVM : ImageVM
    {
        private List<ImageVM> images;

        private int coverIndex;

        public List<ImageVM> Images {
            get { return images; }
            set { images = value; }
        }

        public int CoverIndex {
            get { return coverIndex; }
            set { coverIndex = value; }
        }

        /// <summary>
        /// True only with two or more images. A null list or a single image does not count as a
        /// group.
        /// </summary>
        public Boolean IsGroup {
            get
            {
                if (images != null)
                {
                    if (images.Count <= 1)
                    {
                        return false;
                    }
                    return true;
                }
                return false;
            }
        }
    }
}
