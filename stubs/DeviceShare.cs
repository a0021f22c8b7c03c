// Stands in for the device's share sheet: the share is printed as "[share] subject: text" and
// completes at once.
using System;

public static class DeviceShare
{
    public static void Share(string subject, string text, Action onComplete)
    {
        Console.WriteLine("[share] " + subject + ": " + text);
        onComplete?.Invoke();
    }
}
