// Stand-in for the JSON extensions in PWMIS.Core.Extensions of the PWMIS (PDF.NET SOD) ORM: an
// entity as a JSON object of its fields (column name to value), and back, with Newtonsoft.Json.
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PWMIS.DataMap.Entity;

namespace PWMIS.Core.Extensions
{
    public static class EntityJsonExtensions
    {
        public static string ToJson(this EntityBase entity, Formatting formatting = Formatting.None, params JsonConverter[] converters)
        {
            var obj = new JObject();
            var names = entity.PropertyNames;
            var values = entity.PropertyValues;
            for (int i = 0; i < names.Length; i++)
                obj[names[i].Trim()] = values[i] == null ? JValue.CreateNull() : JToken.FromObject(values[i]);
            return obj.ToString(formatting, converters);
        }

        public static void FromJson(this EntityBase entity, string json, JsonLoadSettings settings = null)
        {
            var obj = JObject.Parse(json, settings);
            foreach (var property in obj.Properties())
            {
                var name = entity.ColumnOf(property.Name);
                if (entity.PropertyNames.Any(n => n.Trim() == name))
                    entity.SetValue(name, property.Value.Type == JTokenType.Null ? null : ((JValue)property.Value).Value);
            }
        }
    }
}
