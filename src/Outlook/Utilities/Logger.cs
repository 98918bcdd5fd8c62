namespace Syvato.Client.Outlook.Utilities
{
    /// <summary>
    /// Logging of the Outlook client; errors go through CommonMethods.LogError.
    /// </summary>
    public class Logger
    {
    }
}
