/*
 * Holds the PostgreSQL connection string that the tests open.
 */
namespace Server.System
{
    public static class Statics
    {
        public const string EXCEL_SQL_URL = "Host=localhost;Database=backend;Username=manager;Password=manager";
    }
}
