/*
 * Reads a property value by name through reflection, searching the object's runtime type and then
 * each base type in turn until a match is found.
 */
using System;
using System.Linq;
using System.Reflection;

namespace VALNEVIK.Huxley.ValidationFramework
{
    public static class Utilities
    {
        public static object GetPropertyValue(this object target, string propertyName)
        {
            var property = FindProperty(target.GetType(), propertyName);
            return property.GetValue(target, null);
        }

        private static PropertyInfo FindProperty(Type type, string propertyName)
        {
            if (type == null) { return null; }

            var propertyInfo = type.GetProperty(propertyName);

            if (propertyInfo == null)
            {
                // When no public property matches, this searches the type's own non-public
                // instance properties whose getter is private and final and whose name ends with
                // the requested name. That is the shape C# gives explicitly implemented interface
                // properties, so asking for Bar can find one named IFoo.Bar.
                propertyInfo = type.GetProperties(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.NonPublic)
                    .FirstOrDefault(p => p.GetGetMethod(true) != null && p.GetGetMethod(true).IsFinal && p.GetGetMethod(true).IsPrivate && p.Name.EndsWith(propertyName));

                if (propertyInfo == null)
                { 
                    // The recursion stops when the base type becomes null, which returns null.
                    propertyInfo = FindProperty(type.BaseType, propertyName);
                }
            }
            
            return propertyInfo;
        }
    }
}
