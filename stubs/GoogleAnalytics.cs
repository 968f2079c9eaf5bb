// Stand-in for the Google Analytics plug-in: an event is printed, not sent.
using System;

public class GoogleAnalytics
{
    public static GoogleAnalytics instance = new GoogleAnalytics();

    public void LogEvent(string category, string action)
    {
        Console.WriteLine("Analytics: " + category + " / " + action);
    }
}
