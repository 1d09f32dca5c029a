public class NotificationEventTypes {
    
     private const string PREFIX = "NOTIFICATION_";
     /// <summary>
     /// Senders and listeners must use these same constants with EventManager.
     /// </summary>
     public const string DISPLAY_TEXT = "NOTIFICATION_DISPLAY_TEXT";
     public const string REMOVE_TEXT = "NOTIFICATION_REMOVE_TEXT";
}
