/// <summary>
/// Method-only, inherited attribute with an optional int priority; MeansImplicitUse stops tagged
/// methods from being reported as unused.
/// </summary>
[JetBrains.Annotations.MeansImplicitUse]
[System.AttributeUsage(System.AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
public class PostConstruct : System.Attribute
{
    public PostConstruct()
    {
    }

    public PostConstruct(int p)
    {
        priority = p;
    }

    public int priority { get; set; }
}
