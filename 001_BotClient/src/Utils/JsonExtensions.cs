using LandeRo.Extensions;

namespace TorviNex.Utils
{
    public static class JsonExtensions
    {
        /// <summary>
        /// The value of a JSON text or object (as an algorithm argument holds it); default for null.
        /// </summary>
        public static T GetValueFromJson<T>(this object value)
        {
            return value == null ? default : value.DeserializeObject<T>();
        }
    }
}
