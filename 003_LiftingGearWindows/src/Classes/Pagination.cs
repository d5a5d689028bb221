/*
 * Splits an in-memory inspection list or UTM list into one page held in PagedData. Paginate and
 * UTMPaginate work out and clamp the page. The navigation helpers take only PageSize and Index
 * from the current page and call them again with the new index. This means a page can be rebuilt
 * whenever the underlying list changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LiftingGear_Windows.DataModel;

namespace LiftingGear_Windows.Classes
{
    /// <summary>
    /// One page of an in-memory list. Index is the 1-based page number; FirstIndex and LastIndex
    /// are the 1-based numbers of the page's first and last rows (0 and 0 for an empty list).
    /// </summary>
    public class PagedData
    {
        /// <summary>
        /// Filled only by Paginate; UTMPaginate leaves it null.
        /// </summary>
        public List<ItemInspectionDataModel> Data { get; set; }
        /// <summary>
        /// Filled only by UTMPaginate; Paginate leaves it null.
        /// </summary>
        public List<UTMInspDataModel> UTMData { get; set; }
        public int Index { get; set; }
        public int PageSize { get; set; }
        public int TotalPages { get; set; }
        public int FirstIndex { get; set; }
        public int LastIndex { get; set; }
    }

    public static class Pagination
    {
        /// <summary>
        /// The page index is kept within 1..TotalPages; an empty list has one empty page.
        /// </summary>
        public static PagedData Paginate(List<ItemInspectionDataModel> list, int pageSize, int pageIndex = 1)
        {
            list = list ?? new List<ItemInspectionDataModel>();
            // Ceiling division: 25 rows at size 10 give (25 + 9) / 10 = 3 pages. An empty list
            // gives 0, raised to 1.
            int totalPages = Math.Max(1, (list.Count + pageSize - 1) / pageSize);
            // Clamps into 1..totalPages, so 0 becomes 1 and int.MaxValue becomes the last page.
            pageIndex = Math.Min(Math.Max(pageIndex, 1), totalPages);
            // Page 3 at size 10 skips 20 rows and takes the last 5, giving FirstIndex 21 and
            // LastIndex 25.
            int skip = (pageIndex - 1) * pageSize;
            var data = list.Skip(skip).Take(pageSize).ToList();
            return new PagedData
            {
                Data = data,
                Index = pageIndex,
                PageSize = pageSize,
                TotalPages = totalPages,
                FirstIndex = data.Count == 0 ? 0 : skip + 1,
                LastIndex = skip + data.Count
            };
        }

        public static PagedData GetFirstPage(PagedData page, List<ItemInspectionDataModel> list) => Paginate(list, page.PageSize, 1);
        /// <summary>
        /// From page 1 this asks for page 0, which the clamp turns back into page 1.
        /// </summary>
        public static PagedData GetPreviousPage(PagedData page, List<ItemInspectionDataModel> list) => Paginate(list, page.PageSize, page.Index - 1);
        /// <summary>
        /// From the last page this asks for one beyond, which the clamp keeps on the last page.
        /// </summary>
        public static PagedData GetNextPage(PagedData page, List<ItemInspectionDataModel> list) => Paginate(list, page.PageSize, page.Index + 1);
        /// <summary>
        /// int.MaxValue is clamped down to TotalPages, so no page count is needed here.
        /// </summary>
        public static PagedData GetLastPage(PagedData page, List<ItemInspectionDataModel> list) => Paginate(list, page.PageSize, int.MaxValue);

        /// <summary>
        /// The UTM list's pages, as Paginate, in UTMData.
        /// </summary>
        public static PagedData UTMPaginate(List<UTMInspDataModel> list, int pageSize, int pageIndex = 1)
        {
            list = list ?? new List<UTMInspDataModel>();
            int totalPages = Math.Max(1, (list.Count + pageSize - 1) / pageSize);
            // Same clamping as Paginate: the result is always within 1..totalPages.
            pageIndex = Math.Min(Math.Max(pageIndex, 1), totalPages);
            int skip = (pageIndex - 1) * pageSize;
            var data = list.Skip(skip).Take(pageSize).ToList();
            return new PagedData { UTMData = data, Index = pageIndex, PageSize = pageSize, TotalPages = totalPages, FirstIndex = data.Count == 0 ? 0 : skip + 1, LastIndex = skip + data.Count };
        }

        public static PagedData GetUTMFirstPage(PagedData page, List<UTMInspDataModel> list) => UTMPaginate(list, page.PageSize, 1);
        public static PagedData GetUTMPreviousPage(PagedData page, List<UTMInspDataModel> list) => UTMPaginate(list, page.PageSize, page.Index - 1);
        public static PagedData GetUTMNextPage(PagedData page, List<UTMInspDataModel> list) => UTMPaginate(list, page.PageSize, page.Index + 1);
        public static PagedData GetUTMLastPage(PagedData page, List<UTMInspDataModel> list) => UTMPaginate(list, page.PageSize, int.MaxValue);
    }
}
