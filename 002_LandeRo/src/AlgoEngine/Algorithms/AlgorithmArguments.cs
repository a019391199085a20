/*
 * Stores algorithm arguments in a dictionary keyed by each argument's name, so adding an argument
 * under an existing name replaces the earlier one. The internal Get helpers read a value and
 * return it directly when it already has the requested type or a narrower integer type. Otherwise
 * they parse the value's text form. If parsing fails, they log through LogGetError and return the
 * caller's default.
 */
using System.Collections.Generic;
using LandeRo.Utils;

namespace LandeRo.Algorithms
{
    public class AlgorithmArguments
    {
        private readonly Dictionary<string, Argument> _arguments;

        public Dictionary<string, Argument> Arguments => _arguments;

        /// <summary>
        /// Yields null both for an unknown name and for an argument whose value is null.
        /// </summary>
        public object this[string name] => GetArgument(name)?.value;

        public AlgorithmArguments()
        {
            _arguments = new Dictionary<string, Argument>();
        }

        public void AddOrUpdate(Argument argument)
        {
            // Keyed by name, so an argument with a null name makes the dictionary throw.
            _arguments[argument.name] = argument;
        }

        public bool TryGetArgument(string name, out Argument argument) => _arguments.TryGetValue(name, out argument);

        public bool ContainsArgument(string name) => _arguments.ContainsKey(name);

        public Argument GetArgument(string name) => _arguments.TryGetValue(name, out var arg) ? arg : null;


        public static AlgorithmArguments Args(params Argument[] arguments)
        {
            var result = new AlgorithmArguments();
            // When a name repeats, the later argument overwrites the earlier one.
            for (var i = 0; i < arguments.Length; i++) result.AddOrUpdate(arguments[i]);
            return result;
        }

        public AlgorithmArguments Clone()
        {
            var clonedArgs = new AlgorithmArguments();
            foreach (var originalArg in _arguments.Values)
            {
                // Each entry gets its own Argument through the copy constructor, but that copy
                // still shares the value and parameters objects with the original.
                var clonedArg = new Argument(originalArg);
                clonedArgs.AddOrUpdate(clonedArg);
            }
            return clonedArgs;
        }

        #region Internal helpers
        private bool TryGetValue(string key, out object value)
        {
            if (_arguments.TryGetValue(key, out var arg))
            {
                value = arg?.value;
                return true;
            }

            value = null;
            return false;
        }

        internal string GetString(string key, string defaultValue = null) =>
            TryGetValue(key, out var v) ? v?.ToString() : defaultValue;

        internal int GetInt(string key, int defaultValue = 0)
        {
            if (!TryGetValue(key, out var v)) return defaultValue;
            if (v is int i) return i;
            if (v is byte b) return b;
            if (v is short s) return s;
            // Other types are parsed from their text. A long 5 becomes 5, while a double 3.5 fails
            // to parse, is logged and yields the default. A null value also fails here.
            if (!int.TryParse(v?.ToString(), out var res))
            {
                LogGetError(key, v, defaultValue);
                return defaultValue;
            }
            return res;
        }

        internal long GetLong(string key, long defaultValue = 0L)
        {
            if (!TryGetValue(key, out var v)) return defaultValue;
            if (v is long l) return l;
            if (v is int i) return i;
            if (v is byte b) return b;
            if (v is short s) return s;
            if (!long.TryParse(v?.ToString(), out var res))
            {
                LogGetError(key, v, defaultValue);
                return defaultValue;
            }
            return res;
        }

        internal float GetFloat(string key, float defaultValue = 0f)
        {
            if (!TryGetValue(key, out var v)) return defaultValue;
            if (v is float f) return f;
            // Parsing without an explicit culture uses the current culture's number format, so
            // "1.5" can fail where the decimal separator is a comma.
            if (!float.TryParse(v?.ToString(), out var res))
            {
                LogGetError(key, v, defaultValue);
                return defaultValue;
            }
            return res;
        }

        internal double GetDouble(string key, double defaultValue = 0d)
        {
            if (!TryGetValue(key, out var v)) return defaultValue;
            if (v is double d) return d;
            if (!double.TryParse(v?.ToString(), out var res))
            {
                LogGetError(key, v, defaultValue);
                return defaultValue;
            }
            return res;
        }

        internal bool GetBool(string key, bool defaultValue = false)
        {
            if (!TryGetValue(key, out var v)) return defaultValue;
            if (v is bool b) return b;

            // Strings such as "true" are accepted or rejected by whatever AppSettings.TryParseBool
            // allows; a rejection is logged and returns the default.
            if (!AppSettings.TryParseBool(v?.ToString(), out var res))
            {
                LogGetError(key, v, defaultValue);
                return defaultValue;
            }
            return res;
        }

        /// <summary>
        /// T supplies the type name in the message, for example Int32 for GetInt.
        /// </summary>
        private static void LogGetError<T>(string key, object value, T defaultValue) =>
            MTLogger.Error($"AlgorithmArguments[{key}]: Invalid {typeof(T).Name} value '{value ?? "<null>"}', default value used: {defaultValue?.ToString() ?? "<null>"}");
        #endregion
    }
}
