/*
 * Declares how a platform hands out its sqlite-net SQLiteConnection.
 */
using SQLite;

namespace NorvoVik
{
    public interface ISQLite
    {
        SQLiteConnection GetConnection();
    }

}
