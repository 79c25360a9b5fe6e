/*
 * Holds one process-wide SQL dialect, MSSql2005Dialect by default, which can be loaded from the
 * QueryFrameworkDialect app setting; each assignment raises ConfigurationChanged, and
 * DialectAllowsOffset derives offset support from the current value.
 */
namespace Syvalio.QueryFramework
{
	using System;
	using System.Configuration;

	public sealed class QueryFrameworkConfiguration
	{
		private QueryFrameworkConfiguration() {}
		private static Dialects dialect = Dialects.MSSql2005Dialect;

		public static event EventHandler ConfigurationChanged;

		public static Dialects Dialect
		{
			get { return dialect; }
			set 
			{
				dialect = value;
				// Fires on every assignment, even when the value is unchanged, with a null sender.
				if (ConfigurationChanged != null)
					ConfigurationChanged(null, EventArgs.Empty);
			}
		}

		public static void InitializeFromWebConfig()
		{
			// An absent or empty setting keeps the current dialect; an unrecognized name makes
			// Enum.Parse throw.
			if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings["QueryFrameworkDialect"]))
				Dialect = (Dialects) Enum.Parse(typeof(Dialects), ConfigurationManager.AppSettings["QueryFrameworkDialect"]);
		}

		public static bool DialectAllowsOffset
		{
			get { 
				switch(Dialect) {
					case Dialects.MSSql2005Dialect:
					case Dialects.MySql:
						return true;
					case Dialects.MSSql2000Dialect:
					case Dialects.OleDb:
						return false;
					default:
						return false;
				}
			}
		}
	}
}
