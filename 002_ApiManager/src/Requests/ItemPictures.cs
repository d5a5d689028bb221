/*
 * Wraps a list of item picture models; the constructor starts it empty, so a new instance never
 * has a null list.
 */
using System.Collections.Generic;

namespace ApiManager.Requests
{
    public class ItemPictures
    {
        public ItemPictures()
        {
            InspectionItemPictures = new List<InspectionItemPicutreRequestModel>();
        }
        public List<InspectionItemPicutreRequestModel> InspectionItemPictures { get; set; }
    }
}
