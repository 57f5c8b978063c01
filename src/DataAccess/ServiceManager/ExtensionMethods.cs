/*
 * Turns an object's non-null public properties into a query string. Each value is URL-encoded as
 * name=value, and the pairs are joined with "&", for example "TaskId=7&Status=2".
 */
using System.Linq;
using System.Web;

namespace BELLERA.BRIRITRO.TaskFlow.DataAccess.ServiceManager
{
    public static class ExtensionMethods
    {
        public static string GetQueryString(this object obj)
        {
            var props = from p in obj.GetType().GetProperties()
                        where p.GetValue(obj, null) != null
                        select p.Name + "=" + HttpUtility.UrlEncode(p.GetValue(obj, null).ToString());

            return string.Join("&", props.ToArray());
        }
    }
}
