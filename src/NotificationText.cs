/// <summary>
/// Fixed notice strings for in-game messages.
/// </summary>
public class NotificationText
{
     public const string PARTNER_DISCONNECTED = "Your partner left, returning to menu";
     public const string DISCONNECTED = "Disconnected from server, returning to menu";
     public const string CHECKPOINT_REACHED = "Checkpoint Reached";
}
