// Stand-in for MvvmCross 5 (MvvmCross.Core.Platform.ToSimplePropertyDictionary): only what this project calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace MvvmCross.Core.Platform
{
    public static class MvxSimplePropertyDictionaryExtensionMethods
    {
        // Each public property with a value becomes a name / invariant text pair.
        public static IDictionary<string, string> ToSimplePropertyDictionary(this object input)
        {
            var result = new Dictionary<string, string>();
            foreach (var property in input.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                var value = property.GetValue(input);
                if (value != null)
                    result[property.Name] = Convert.ToString(value, CultureInfo.InvariantCulture);
            }
            return result;
        }
    }
}
