/*
 * Turns an ExpandoObject into JSON text by copying its members into a dictionary, which
 * JavaScriptSerializer writes as one JSON object.
 */
using System.Collections.Generic;
using System.Dynamic;
using System.Web.Script.Serialization;

namespace FacebookUploader.Common
{
    /// <summary>
    /// ExpandoObject の JSON 変換
    /// </summary>
    public static class ExpandoJSONConverter
    {
        public static string SerializeToJson(ExpandoObject expando)
        {
            return new JavaScriptSerializer().Serialize(new Dictionary<string, object>(expando));
        }
    }
}
