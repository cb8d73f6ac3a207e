/*
 * Data for one spreadsheet sheet: a name, header texts, and content entries that are each a list
 * of strings.
 */
namespace ActivityModel.Base
{
    using System.Collections.Generic; 

    public class ExcelModel
    { 
         public ExcelModel( )
        {           
          Headers = new List<string>();       
          Contents = new List<ContentModel>();       
        }
        public string SheetName { get; set; }
        public List<string> Headers { get; set; } 
        public List<ContentModel> Contents { get; set; }
    }

    public class ContentModel
    {       
        /// <summary>
        /// No constructor creates this list, so it is null until assigned.
        /// </summary>
        public List<string> Texts { get; set; }
    }
}
