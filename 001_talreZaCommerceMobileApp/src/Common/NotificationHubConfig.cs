/*
 * Immutable holder for a notification hub name, connection string and project id, set once through
 * the constructor.
 */
namespace talreZa.Commerce.Mobile.App.Common
{
    public class NotificationHubConfig
    {
        public NotificationHubConfig(string hubName, string connectionString, string projectId)
        {
            HubName = hubName;
            ConnectionString = connectionString;
            ProjectId = projectId;
        }

        public string HubName { get; }
        public string ConnectionString { get; }
        public string ProjectId { get; }
    }
}
