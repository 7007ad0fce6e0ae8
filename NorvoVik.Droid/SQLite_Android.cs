/*
 * Android ISQLite for the DependencyService. It opens a SQLite-net connection to NorvoVik.db3 in
 * the app's personal folder.
 */
using System;
using SQLite;
using System.IO;
using NorvoVik;
[assembly: Xamarin.Forms.Dependency(typeof(SQLite_Android))]

public class SQLite_Android : ISQLite
{
    public SQLite_Android()
    {
    }
    /// <summary>
    /// Each call opens a new connection that the caller then owns. SQLite-net creates the file if
    /// it is absent.
    /// </summary>
    public SQLiteConnection GetConnection()
    {
        var sqliteFilename = "NorvoVik.db3";
        string documentsPath = Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
        var path = Path.Combine(documentsPath, sqliteFilename);

        // Create the connection
        var conn = new SQLite.SQLiteConnection(path);
        // Return the database connection
        return conn;
    }

}
