namespace strange.extensions.signal.impl
{
    /// <summary>
    /// Marker for implicit binding of signals: a signal class tagged
    /// [Implements(typeof(StrangeSignalBinder))] in a scanned namespace is bound by the implicit
    /// binder as itself, one instance per context, so it can be injected and dispatched without an
    /// explicit binding. No signal derives from it.
    /// </summary>
    public static class StrangeSignalBinder
    {
    }
}
