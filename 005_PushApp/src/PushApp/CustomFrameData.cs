/*
 * Pairs a video frame with the consumer role names its source provider serves, so receivers can
 * route the frame by role.
 */
using System.Collections.Generic;
using Alsaren.miviVel.Push.Configuration;

namespace PushApp {
    public class CustomFrameData {
        public IList<string> Providers { get; }

        public VideoFrameData FrameData { get; }

        public CustomFrameData (IList<string> providers, VideoFrameData frame) {
            Providers = providers;
            FrameData = frame;
        }
    }
}
