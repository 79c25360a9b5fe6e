/*
 * Lists the SQL dialects the query framework can be configured to target.
 */
namespace Syvalio.QueryFramework
{
	public enum Dialects
	{
		MSSql2000Dialect, MSSql2005Dialect, MySql, OleDb
	}
}
