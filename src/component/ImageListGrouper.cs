/*
 * Groups image view models by their tag string and builds one search result per group, with a
 * cover image for each. Within a group, the first liked image is preferred as the cover. Up to
 * four images are then tried in turn, wrapping to the start, until one yields a bitmap.
 */
using PhotoSearch.db.biz;
using PhotoSearch.viewmodel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PhotoSearch.component
{
    /// <summary>
    /// 根据tag做Group by
    /// </summary>
    class ImageListGrouper
    {
        /// <summary>
        /// 根据tag内容加载搜索数据，并build成SearchImageVM对象以返回结果
        /// </summary>
        /// <param name="items"></param>
        /// <returns></returns>
        public static List<SearchImageVM> LoadAndGroupSearchListByTag(List<ImageVM> items)
        {
            // Null or empty input gives an empty list, never null.
            if (items == null || items.Count <= 0)
            {
                return new List<SearchImageVM>();
            }
            // Images are grouped on the exact tag string, so tags that differ in spacing or order
            // form separate groups; within a group, images keep their input order.
            Dictionary<String, List<ImageVM>> dict = new Dictionary<string, List<ImageVM>>();
            foreach (ImageVM item in items)
            {
                String tag = item.ShowImage.Tag;
                if (!dict.ContainsKey(tag))
                {
                    dict.Add(tag, new List<ImageVM>());
                }
                dict[tag].Add(item);
            }

            List<SearchImageVM> retList = new List<SearchImageVM>();
            foreach (List<ImageVM> simList in dict.Values)
            {
                SearchImageVM searchImageVM = new SearchImageVM();
                searchImageVM.Images = simList;


                int coverIndex = 0;
                //找到想显示的图片，如果没有一张喜欢的，或者只有1张时默认取第0张
                if (simList.Count > 1)
                {
                    for (int i = 0; i < simList.Count; i++) {
                        if (simList[i].ShowImage.IsLike)
                        {
                            coverIndex = i;
                            break;
                        }
                    }
                }


                //流程数次，尝试加载Image，update:尝试过4次后会出现白色图片
                ImageVM itemVM = null;
                // Example, three images and none liked: indexes 0, 1 and 2 are tried, the index
                // wraps to 0, equals the start, and the loop stops. With six images at most four
                // are tried, so a group whose first four images fail to load gets no bitmap.
                int tryCount = 4;
                int startIndex = coverIndex;
                while (tryCount-- > 0)
                {
                    itemVM = simList[coverIndex];
                    itemVM.LoadBitmapImageIfEmptyForGridView();
                    if (itemVM.BitmapImage != null)
                    {
                        break;
                    }

                    //沿正方向找下一个
                    if ((simList.Count - 1) == coverIndex)
                    {
                        coverIndex = 0;
                    }
                    else
                    {
                        coverIndex = Math.Min(simList.Count - 1, coverIndex + 1);
                    }

                    if (coverIndex == startIndex)
                    {
                        break;
                    }
                }
                // Every group holds at least one image, so itemVM is set on the first pass and
                // each group is added. When a load succeeds, CoverIndex is that image's index;
                // otherwise BitmapImage stays null.
                if (itemVM != null)
                {
                    searchImageVM.CoverIndex = coverIndex;
                    searchImageVM.BitmapImage = itemVM.BitmapImage;
                    searchImageVM.ShowImage = itemVM.ShowImage;
                    retList.Add(searchImageVM);
                }
            }

            return retList;
        }
    }
}
