// Stands in for the device's local notifications manager: nothing is scheduled here.
public static class NotificationsManager
{
    public static void Initialize() { }
}
