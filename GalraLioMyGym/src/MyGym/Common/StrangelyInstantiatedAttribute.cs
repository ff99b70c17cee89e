using System;

namespace MyGym.Common
{
    /// <summary>
    /// Marks a class that is created by the StrangeIoC injector (bound in a context) rather than
    /// with new, so it looks unused to code analysis. It has no effect at run time.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class StrangelyInstantiatedAttribute : Attribute
    {
    }
}
