/*
 * A support request with a topic, a message and include flags, plus a VisitorQuestsUpdated signal
 * carrying two ints.
 */
using strange.extensions.signal.impl;

namespace GalraLio.MyGym.Core.Strange.Signals
{
    public class SupportRequest
    {
        public string Topic { get; set; }
        
        public string Message { get; set; }
        
        public bool IncludeProfileId { get; set; } = true;
        
        public bool IncludeApplicationVersion { get; set; } = true;

        /// <summary>
        /// Each read builds a new instance, so editing one request leaves later reads unchanged.
        /// </summary>
        public static SupportRequest SaveLoadingFailed => new SupportRequest()
        {
            Topic = "Save parsing error",
            Message = "My game stopped at loading stage, please help me as soon as possible"
        };
    }

    [Implements]
    public class VisitorQuestsUpdated : Signal<int, int>
    {
    }
}
