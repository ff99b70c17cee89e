// Stand-in for StrangeIoC (strange.framework.api): something that makes instances of a type, used
// by pools to fill themselves.
using System;

namespace strange.framework.api
{
    public interface IInstanceProvider
    {
        object GetInstance(Type key);
    }
}
