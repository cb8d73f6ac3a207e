// Stand-in for Kendo UI for ASP.NET MVC (Telerik, commercial; not served here): only the grid's paging that
// ActivityManagementController uses. [DataSourceRequest] binds Kendo's "page" and "pageSize" request values,
// ToDataSourceResult returns that page of the rows as Data with the count of all rows as Total.
using System.Collections;
using System.Linq;
using System.Web.Mvc;

namespace Kendo.Mvc.UI
{
    public class DataSourceRequest
    {
        public int Page { get; set; }
        public int PageSize { get; set; }
    }

    public class DataSourceResult
    {
        public IEnumerable Data { get; set; }
        public int Total { get; set; }
    }

    public class DataSourceRequestAttribute : CustomModelBinderAttribute, IModelBinder
    {
        public override IModelBinder GetBinder()
        {
            return this;
        }

        public object BindModel(ControllerContext controllerContext, ModelBindingContext bindingContext)
        {
            var request = new DataSourceRequest();
            int value;
            var page = bindingContext.ValueProvider.GetValue("page");
            if (page != null && int.TryParse(page.AttemptedValue, out value))
                request.Page = value;
            var pageSize = bindingContext.ValueProvider.GetValue("pageSize");
            if (pageSize != null && int.TryParse(pageSize.AttemptedValue, out value))
                request.PageSize = value;
            return request;
        }
    }
}

namespace Kendo.Mvc.Extensions
{
    using Kendo.Mvc.UI;

    public static class QueryableExtensions
    {
        public static DataSourceResult ToDataSourceResult(this IEnumerable enumerable, DataSourceRequest request)
        {
            var rows = enumerable.Cast<object>().ToList();
            var page = rows.AsEnumerable();
            if (request != null && request.PageSize > 0)
                page = page.Skip((request.Page > 0 ? request.Page - 1 : 0) * request.PageSize).Take(request.PageSize);
            return new DataSourceResult { Data = page.ToList(), Total = rows.Count };
        }
    }
}
