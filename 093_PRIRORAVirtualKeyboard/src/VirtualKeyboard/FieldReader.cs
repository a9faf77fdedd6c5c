/*
 * Reads an instance field by name through reflection, including non-public fields declared on base
 * classes. If no type in the chain declares the field, it throws, naming the runtime type.
 */
using System;
using System.Reflection;

namespace VirtualKeyboard
{
    internal static class FieldReader
    {
        public static object GetPrivateFieldValue(this object obj, string fieldName)
        {
            Type type = obj.GetType();

            FieldInfo privateField = null;

            while (type != null)
            {
                // GetField does not return private fields declared on base types, so the loop
                // climbs BaseType until a match is found or the chain ends.
                privateField = type.GetField(fieldName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (privateField != null) { break; }

                type = type.BaseType;
            }

            if (privateField == null)
            {
                throw new FieldAccessException("Field " + fieldName + " was not found on type " + obj.GetType());
            }

            return privateField.GetValue(obj);
        }
    }
}
