/*
 * Records analytics events; each TrackAppEvent overload takes an action name plus a payload given
 * as one string, a flat map, or a map of string lists.
 */
using System;
using System.Collections.Generic;

namespace Shifter.DependencyInterface
{
    public interface IFirebaseAnalytics
    {
        void TrackAppEvent(string contentAction, string contentData);

        void TrackAppEvent(string contentAction, IDictionary<string, string> logEvent);

        void TrackAppEvent(string contentAction, IDictionary<string, List<String>> logEvent);
    }
}
