/*
 * Pairs a database name with an ITechModel instance; the constructor stores both as given, without
 * checks, and both stay settable afterward.
 */
using Welletec.Vertical.Core;

namespace Welletec.Vertical.Web.Administration.Helpers
{
    public class TechModelSaveEventArgs
    {
        public TechModelSaveEventArgs(string databaseName, ITechModel model)
        {
            DatabaseName = databaseName;
            Model = model;
        }

        public string DatabaseName { get; set; }

        public ITechModel Model { get; set; }
    }
}
