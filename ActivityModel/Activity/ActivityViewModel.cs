/*
 * Detached shape of an activity for display. It holds sessions and images as view-model lists
 * rather than EF navigations, so changes to it are not tracked by any context.
 */
namespace ActivityModel.Activity
{
    using System.Collections.Generic;

    public class ActivityViewModel
    {
        /// <summary>
        /// Both lists start empty, so callers can add to them or loop over them without a null
        /// check.
        /// </summary>
        public ActivityViewModel()
        {
            Sessions = new List<SessionViewModel>();
            ActivityImageMappings = new List<ActivityImageMappingViewModel>();
        }

        public int ActivityID { get; set; }

        public string ActivityName { get; set; }

        public string Description { get; set; }

        public bool IsShow { get; set; }

        public bool IsDelete { get; set; }

        public string Organizer { get; set; }

        public string ActivityHrefName { get; set; }

        public int ActivityTypes { get; set; }

        public List<SessionViewModel> Sessions { get; set; }

        public List<ActivityImageMappingViewModel> ActivityImageMappings { get; set; }
    }
}
