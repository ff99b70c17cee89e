/*
 * Signal that passes a SupportRequest to its listeners; the request is a plain pair of topic and
 * message strings.
 */
namespace GalraLio.MyGym.Core.Strange.Signals
{
    using strange.extensions.signal.impl;
    using UnityEngine;

    public class ContactSupportRequest : Signal<SupportRequest>
    { }

    public class SupportRequest
    {
        public string Topic { get; set; }
        public string Message { get; set; }
    }
}
