using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Obravel.Extentions
{
    /// <summary>
    /// A public instance property together with the attribute that marked it.
    /// </summary>
    public class CachedProperty
    {
        public CachedProperty(PropertyInfo propertyInfo, Attribute attribute)
        {
            PropertyInfo = propertyInfo;
            Attribute = attribute;
        }

        public PropertyInfo PropertyInfo { get; private set; }

        public Attribute Attribute { get; private set; }

        public object GetValue(object obj)
        {
            return PropertyInfo.GetValue(obj);
        }
    }

    public static class TypeExt
    {
        private static readonly ConcurrentDictionary<Tuple<Type, Type>, List<CachedProperty>> cache =
            new ConcurrentDictionary<Tuple<Type, Type>, List<CachedProperty>>();

        /// <summary>
        /// The public instance properties of a type, its own and inherited, that carry TAttribute,
        /// worked out once per type and attribute and kept.
        /// </summary>
        public static List<CachedProperty> GetCachedProperties<TAttribute>(Type type) where TAttribute : Attribute
        {
            return cache.GetOrAdd(Tuple.Create(type, typeof(TAttribute)), key => key.Item1
                .GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Select(p => new CachedProperty(p, p.GetCustomAttribute<TAttribute>()))
                .Where(p => p.Attribute != null)
                .ToList());
        }
    }
}
