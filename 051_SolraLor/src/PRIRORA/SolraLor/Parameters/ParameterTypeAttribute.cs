/*
 * Reads the ParameterType declared by this attribute on an object's runtime type, caching the
 * answer per type behind a lock.
 */
using System;
using System.Collections.Generic;
using PRIRORA.UtilsLib;


namespace PRIRORA.SolraLor.Parameters
{
    /// <summary>
    /// Used to indicate that this parameter is the type provided
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class ParameterTypeAttribute : Attribute
    {
        public ParameterTypeAttribute(Type parameterType)
        {
            m_parameterType = parameterType;
        }

        public Type ParameterType
        {
            get { return m_parameterType; }
        }

        public static Type Check(object obj)
        {
            // obj must not be null, and the cache key is its runtime type, not its declared type.
            var type = obj.GetType();
            lock (s_cache)
            {
                Type parameterType;
                // Types without the attribute are cached as null as well, so the attribute lookup
                // runs once per type.
                if (s_cache.TryGetValue(type, out parameterType))
                    return parameterType;
                var attribute = AttributeHelpers.GetAttribute<ParameterTypeAttribute>(type, false);
                parameterType = attribute?.ParameterType;
                s_cache[type] = parameterType;
                return parameterType;
            }
        }
        private readonly Type m_parameterType;

        private static readonly Dictionary<Type, Type> s_cache = new Dictionary<Type, Type>();
    }
}
