// Stand-in for SQLite4Unity3d and Mono.Data.SqliteClient: hands on to the NuGet package sqlite-net-pcl (namespace SQLite), whose own attributes the aliases name, so its mapping sees them.
global using PrimaryKeyAttribute = SQLite.PrimaryKeyAttribute;
global using AutoIncrementAttribute = SQLite.AutoIncrementAttribute;

namespace SQLite4Unity3d
{
	public class SQLiteConnection : SQLite.SQLiteConnection
	{
		public SQLiteConnection(string databasePath, bool storeDateTimeAsTicks = false) : base(databasePath, storeDateTimeAsTicks) { }
	}
}

namespace Mono.Data.SqliteClient { }
