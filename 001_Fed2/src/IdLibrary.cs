namespace Fed2
{
	using System;
	using System.IO;
	using System.Text;
	using NLog;

	[Serializable()]
	public class IdLibrary
	{
		public static String CLASS_NAME = typeof(IdLibrary).ToString();

		private static Logger logger = LogManager.GetCurrentClassLogger();

		public const String DEFT_DBNAME = "OfficeDemo";
		public const String DEFT_USERID = "OfficeDemoUser";
		public const String DEFT_USERPASSWORD = "<password>";

		public enum TriResult
		{
			SUCCESS = 0,
			NOTFOUND = 1,
			FAIL = 2,
		}

		public enum LogDocDepth
		{
			MAX,

			FULL,

			MODERATE,

			MINIMUM
		}

		// ReSharper disable InconsistentNaming
		/// <summary>
		/// checks aResult, returning false if it's successful, true for everything else
		///  
		/// </summary>
		/// <param name="aResult">Tri-Result</param>
		/// <returns>False if it was Success, True for everything else</returns>
		public static Boolean AnyIdError(TriResult aResult)
		{
			// NOTFOUND counts as an error just like FAIL.
			if (aResult != TriResult.SUCCESS)
				return true;
			else
				return false;
		}

		public static Boolean WithinLoggerLevel(Logger aLogger, LogLevel aLevel)
		{
			if (aLevel == LogLevel.Trace && aLogger.IsTraceEnabled) return true;
			if (aLevel == LogLevel.Debug && aLogger.IsDebugEnabled) return true;
			if (aLevel == LogLevel.Info && aLogger.IsInfoEnabled) return true;
			if (aLevel == LogLevel.Warn && aLogger.IsWarnEnabled) return true;
			// Error always counts as within level, whatever the logger's settings. Trace through
			// Warn pass only when enabled, and any other level returns false.
			return aLevel == LogLevel.Error;
		}

		// ReSharper restore InconsistentNaming

		/// <summary>
		/// Defines a StringWriter class for coercing XmlSerializer output to
		/// use UTF-8 encoding
		/// </summary>
		public class Utf8StringWriter : StringWriter
		{
			/// <summary>
			/// XmlSerializer takes the declared encoding from the writer, so reporting UTF-8 here
			/// makes the XML declaration say utf-8 rather than utf-16.
			/// </summary>
			public override Encoding Encoding
			{
				get { return Encoding.UTF8; }
			}
		}
	}
}
