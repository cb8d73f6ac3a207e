/*
 * Flat copy of the image mapping entity's columns without the Activity navigation or any
 * validation attributes, so limits such as the 25-character Extension apply only to the entity.
 */
namespace ActivityModel.Activity
{
    using System;


    /// <summary>
    /// ActivityImageMapping
    /// </summary>
    public class ActivityImageMappingViewModel
    {
        public Guid ActivityImageMappingID { get; set; }

        public int ActivityID { get; set; }

        public string ImageName { get; set; }

        public Guid ImageFieldName { get; set; }

        public string Extension { get; set; }

        public int ImageUseType { get; set; }

        public DateTime CreatedDateTime { get; set; }

        public bool IsShow { get; set; }

        public bool IsDelete { get; set; }
    }
}
