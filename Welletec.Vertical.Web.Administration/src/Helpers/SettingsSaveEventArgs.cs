/*
 * Holds one database name, which the constructor stores unchecked and which stays settable
 * afterward.
 */
namespace Welletec.Vertical.Web.Administration.Helpers
{
    public class SettingsSaveEventArgs
    {
        public SettingsSaveEventArgs(string databaseName)
        {
            DatabaseName = databaseName;
        }

        public string DatabaseName { get; set; }
    }
}
