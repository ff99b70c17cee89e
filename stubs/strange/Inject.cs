// Stand-in for StrangeIoC: the global [Inject] attribute. Marks a property or field (public or not,
// also in base classes) that the injector fills from its bindings; the optional name picks a named
// binding (a string or any other object, e.g. an enum value).
using System;

[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
public class InjectAttribute : Attribute
{
    public InjectAttribute()
    {
    }

    public InjectAttribute(object n)
    {
        name = n;
    }

    public object name { get; set; }
}
