/*
 * Contract for reporting named analytics events, with or without string key-value dimensions.
 */
using System.Collections.Generic;

namespace Foundation
{
    public interface IAnalyticsService
	{
        //Analytics
        void NotifyEvent(string key);
        void NotifyEvent(string key, Dictionary<string, string> dimensions);
    }
}
