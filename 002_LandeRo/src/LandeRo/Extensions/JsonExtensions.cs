/*
 * Converts a JSON string, a JObject or an existing T into a T, and throws on null or any other
 * input.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LandeRo.Extensions
{
    public static class JsonExtensions
    {
        public static T DeserializeObject<T>(this object obj)
        {
            if (obj == null)
                throw new ArgumentNullException(nameof(obj));
            
            switch (obj)
            {
                case string s:
                    return JsonConvert.DeserializeObject<T>(s);
                
                case JObject o:
                    return JsonConvert.DeserializeObject<T>($"{o}");
                
                // This case is checked after string and JObject, so when T is string, a string
                // input is parsed as JSON rather than returned as is.
                case T t:
                    return t;
                
                default:
                    throw new ArgumentException($"Input obj must be a JSON string or JObject or {typeof(T)} type.");
            }
        }
    }
}
