/*
 * Reads and writes activities and their image mappings through an Entity Framework
 * `ActivityContext`. Each method opens its own context, does one query or change, and disposes the
 * context before returning. Deletion is soft: rows are flagged `IsDelete` rather than removed.
 * Every write method reports its outcome in a `ResultModel`. Only `DbEntityValidationException` is
 * caught and turned into a failure message; any other exception reaches the caller.
 */
using ActivityModel.Activity;
using ActivityModel.Base;
using System;
using System.Collections.Generic;
using System.Data.Entity.Validation;
using System.Linq;

namespace ActivityService
{
    public class ActivityService
    {
        /// <summary>
        /// Returns non-deleted activities, each with its visible, non-deleted images, built in a
        /// single projected query. An `ActivityID` of 0 or an empty `ActivityHrefName` means that
        /// criterion is not applied, so an empty filter returns every non-deleted activity.
        /// </summary>
        public List<ActivityViewModel> GetActivities(ActivityFilter filter)
        {
            // This empty list is only the starting value; the projection's `ToList` replaces it.
            List<ActivityViewModel> resultList = new List<ActivityViewModel>();
            using (ActivityContext context = new ActivityContext())
            {
                var joinActivityQuery = context.Activity.Where(x => x.IsDelete == false);
                if (filter.ActivityID != 0)
                {
                    joinActivityQuery = joinActivityQuery.Where(x => x.ActivityID == filter.ActivityID);
                }
                if (!String.IsNullOrEmpty(filter.ActivityHrefName))
                {
                    joinActivityQuery = joinActivityQuery.Where(x => x.ActivityHrefName == filter.ActivityHrefName);
                }
                // Pairs each activity with its image-mapping query so the images are selected per
                // activity inside the same database query, not fetched afterwards.
                resultList = joinActivityQuery.Select(item =>
                     new
                     {
                         item,
                         activityImageMappingQuery = context
                             .ActivityImageMapping.
                             Where(x => x.ActivityID == item.ActivityID && x.IsDelete == false && x.IsShow)
                     }
                 )
                 .Select(
                 ActivityViewModel => new ActivityViewModel
                 {
                     ActivityID = ActivityViewModel.item.ActivityID,
                     ActivityName = ActivityViewModel.item.ActivityName,
                     ActivityHrefName = ActivityViewModel.item.ActivityHrefName,
                     Description = ActivityViewModel.item.Description,
                     Organizer = ActivityViewModel.item.Organizer,
                     ActivityTypes = ActivityViewModel.item.ActivityTypes,
                     IsShow = ActivityViewModel.item.IsShow,
                     IsDelete = ActivityViewModel.item.IsDelete,
                     ActivityImageMappings = ActivityViewModel.activityImageMappingQuery
                         .Where(activityImage => activityImage.IsDelete == false && activityImage.IsShow)
                         .Select(
                         activityImage => new ActivityImageMappingViewModel
                         {
                             ActivityImageMappingID = activityImage.ActivityImageMappingID,
                             ActivityID = activityImage.ActivityID,
                             ImageName = activityImage.ImageName,
                             ImageFieldName = activityImage.ImageFieldName,
                             Extension = activityImage.Extension,
                             ImageUseType = activityImage.ImageUseType,
                             IsShow = activityImage.IsShow,
                             IsDelete = activityImage.IsDelete,
                             CreatedDateTime = activityImage.CreatedDateTime,
                         }).ToList()
                 }).ToList();
            }
            // The list is fully materialized before the context is disposed, so callers can use it
            // after the context is gone.
            return resultList;
        }

        /// <summary>
        /// Adds a new activity unless another row already uses its `ActivityHrefName`.
        /// </summary>
        public ResultModel CreateActivity(Activity activityModel)
        {
            ResultModel resultModel = new ResultModel();
            
            try
            {
                using (ActivityContext context = new ActivityContext())
                {
                    // The duplicate check does not filter on `IsDelete`, so a soft-deleted
                    // activity still holds its href name and blocks reuse.
                    Activity haveSameHrefActivity = context.Activity.Where(x => x.ActivityHrefName == activityModel.ActivityHrefName).FirstOrDefault();
                    if (haveSameHrefActivity != null)
                    {
                        // On a duplicate nothing is saved, and this message is returned to the
                        // caller.
                        resultModel.IsSuccessful = false;
                        resultModel.ResultMessage = "活動網址名稱重複";
                    }
                    else
                    {
                        context.Activity.Add(activityModel);
                        // On success, `resultModel` is returned as constructed; no success flag is
                        // set here.
                        context.SaveChanges();
                    }
                }
            }
            catch (DbEntityValidationException ex)
            {
                // Flattens the validation errors of all failed entities into one list of messages.
                var errorMessages = ex.EntityValidationErrors
                 .SelectMany(x => x.ValidationErrors)
                 .Select(x => x.ErrorMessage);

                var fullErrorMessage = string.Join("; ", errorMessages);

                // For example, two failures "A" and "B" produce the exception message followed by
                // "errors are: A; B".
                resultModel.ResultMessage = ex.Message + "errors are: " + fullErrorMessage;
                resultModel.IsSuccessful = false;
            }
            return resultModel;
        }

        /// <summary>
        /// Overwrites the editable fields of an existing activity, identified by `ActivityID`.
        /// </summary>
        public ResultModel EditActivity(ActivityViewModel activityViewModel)
        {
            ResultModel resultModel = new ResultModel();
            try
            {
                using (ActivityContext context = new ActivityContext())
                {
                    var activityDB = context.Activity;
                    // The lookup ignores `IsDelete`, so a soft-deleted activity can still be
                    // edited.
                    Activity existActivity = activityDB.Where(x => x.ActivityID == activityViewModel.ActivityID).FirstOrDefault();
                    if (existActivity == null)
                    {
                        resultModel.IsSuccessful = false;
                        resultModel.ResultMessage = "資料庫找不到要編輯的項目";
                        return resultModel;
                    }
                    // Excludes the activity's own ID so that saving it with an unchanged href name
                    // does not count as a duplicate.
                    Activity haveSameHrefActivity = activityDB.Where(x => x.ActivityHrefName == activityViewModel.ActivityHrefName && x.ActivityID != activityViewModel.ActivityID).FirstOrDefault();
                    if (haveSameHrefActivity != null)
                    {
                        resultModel.IsSuccessful = false;
                        resultModel.ResultMessage = "活動網址重複";
                        return resultModel;
                    }
                    // Only these six fields are copied; `IsDelete` and the image mappings keep
                    // their stored values.
                    existActivity.ActivityTypes = activityViewModel.ActivityTypes;
                    existActivity.ActivityName = activityViewModel.ActivityName;
                    existActivity.ActivityHrefName = activityViewModel.ActivityHrefName;
                    existActivity.Description = activityViewModel.Description;
                    existActivity.Organizer = activityViewModel.Organizer;
                    existActivity.IsShow = activityViewModel.IsShow;
                    context.SaveChanges();
                    /* 使用EF實測後，因為這些會變更的欄位都有被EF追蹤到，故不須再透過context.Activity.Attach()再次告訴EF要做edit */

                }
            }
            catch (DbEntityValidationException ex)
            {
                var errorMessages = ex.EntityValidationErrors
                 .SelectMany(x => x.ValidationErrors)
                 .Select(x => x.ErrorMessage);
                var fullErrorMessage = string.Join("; ", errorMessages);
                resultModel.ResultMessage = ex.Message + "errors are: " + fullErrorMessage;
                resultModel.IsSuccessful = false;
            }
            return resultModel;
        }

        /// <summary>
        /// Soft-deletes one activity by setting `IsDelete`; its image mappings are left untouched.
        /// </summary>
        public ResultModel DeleteActivity(ActivityFilter filter)
        {
            ResultModel resultModel = new ResultModel();
            try
            {
                using (ActivityContext context = new ActivityContext())
                {
                    // An activity that is already deleted counts as not found, so a second delete
                    // call returns the failure message.
                    Activity existActivity = context.Activity.Where(x => x.ActivityID == filter.ActivityID && !x.IsDelete).FirstOrDefault();
                    if (existActivity == null)
                    {
                        resultModel.IsSuccessful = false;
                        resultModel.ResultMessage = "找不到要刪除的活動";
                        return resultModel;
                    }
                    existActivity.IsDelete = true;
                    context.SaveChanges();
                }
            }
            catch (DbEntityValidationException ex)
            {
                var errorMessages = ex.EntityValidationErrors
                 .SelectMany(x => x.ValidationErrors)
                 .Select(x => x.ErrorMessage);

                var fullErrorMessage = string.Join("; ", errorMessages);

                resultModel.ResultMessage = ex.Message + "errors are: " + fullErrorMessage;
                resultModel.IsSuccessful = false;
            }
            return resultModel;
        }

        /// <summary>
        /// Hides image mappings by marking them deleted and not shown.
        /// </summary>
        public ResultModel DeleteActivityImages(ActivityFilter activityFilter)
        {
            ResultModel resultModel = new ResultModel();
            try
            {
                using (ActivityContext context = new ActivityContext())
                {

                    // Only rows with `IsShow` true are matched, so a non-deleted row that is
                    // already hidden is left as it is.
                    IQueryable<ActivityImageMapping> queryActivityImage = context.ActivityImageMapping.Where(x => x.IsShow);
                    // A zero value skips that filter. With `ActivityID` 5 and `ImageUseType` 0,
                    // every shown image of activity 5 is affected. With both values 0, every shown
                    // image of every activity is affected.
                    if (activityFilter.ActivityID != 0)
                    {
                        queryActivityImage = queryActivityImage.Where(x => x.ActivityID == activityFilter.ActivityID);
                    }
                    if (activityFilter.ImageUseType != 0)
                    {
                        queryActivityImage = queryActivityImage.Where(x => x.ImageUseType == activityFilter.ImageUseType);
                    }
                    // This runs a separate query only to check whether any row matches; the
                    // `foreach` below executes the query again to load the rows.
                    if (queryActivityImage.FirstOrDefault() != null)
                    {
                        // The loaded entities are tracked by the context, so setting their flags
                        // is enough for `SaveChanges` to write them.
                        foreach (ActivityImageMapping existActivityImage in queryActivityImage)
                        {
                            existActivityImage.IsDelete = true;
                            existActivityImage.IsShow = false;
                        }
                        // All matched rows are saved in one call.
                        context.SaveChanges();
                    }

                }
            }
            catch (DbEntityValidationException ex)
            {
                var errorMessages = ex.EntityValidationErrors
                 .SelectMany(x => x.ValidationErrors)
                 .Select(x => x.ErrorMessage);

                var fullErrorMessage = string.Join("; ", errorMessages);

                resultModel.ResultMessage = ex.Message + "errors are: " + fullErrorMessage;
                resultModel.IsSuccessful = false;
            }
            return resultModel;
        }

        /// <summary>
        /// Inserts all given image mappings with a single `SaveChanges`. If any one of them fails
        /// validation, the exception is caught and none of them is saved.
        /// </summary>
        public ResultModel CreateActivityImages(List<ActivityImageMapping> activityImages)
        {
            ResultModel resultModel = new ResultModel();
            try
            {
                using (ActivityContext context = new ActivityContext())
                {
                    // With an empty list, nothing is added and the save has no changes to write.
                    context.ActivityImageMapping.AddRange(activityImages);
                    context.SaveChanges();
                }
            }
            catch (DbEntityValidationException ex)
            {
                var errorMessages = ex.EntityValidationErrors
                 .SelectMany(x => x.ValidationErrors)
                 .Select(x => x.ErrorMessage);

                var fullErrorMessage = string.Join("; ", errorMessages);

                resultModel.ResultMessage = ex.Message + "errors are: " + fullErrorMessage;
                resultModel.IsSuccessful = false;
            }
            return resultModel;
        }
    }
}
