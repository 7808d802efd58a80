using System;

namespace VALNEVIK.Huxley.ValidationFramework
{
    /// <summary>
    /// If a method has this attribute then it will only be executed ON SERVER.
    /// It will be skipped locally. 
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, Inherited = true, AllowMultiple = false)]
    public sealed class ServerDependentValidationAttribute : Attribute
    {
    }
}
