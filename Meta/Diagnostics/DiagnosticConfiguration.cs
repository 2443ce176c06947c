/*
 * Loads diagnostics settings once, in the static constructor, and exposes them as read-only static
 * properties for tracing and event logging. The raw `NameValueCollection` comes from `MCache`
 * under "Diagnostics", or else from the `MetaConfig` section of that name, which is then stored in
 * `MCache` with a dependency from `MetaConfig.CreateCacheDependency`. With no collection, every
 * value takes its constant default. Otherwise each key is read by a `ReadSetting` overload, which
 * falls back to the default when the key is missing or its text does not convert.
 */
using System;
using System.Collections.Specialized;
using System.Diagnostics;

namespace  Meta.Diagnostics
{
	/// <summary>
	/// 读取 Config 配置
	/// </summary>
	internal class DiagnosticConfiguration
	{

		private const string TRACING_ENABLED				= "Tracing.Enabled";
		private const string TRACING_TRACEFILE			="Tracing.TraceFile";
		private const string TRACING_TRACELEVEL		= "Tracing.TraceLevel";
		private const string TRACING_SWITCHNAME		= "Tracing.SwitchName";
		private const string TRACING_SWITCHDESCRIPTION = "Tracing.SwitchDescription";

		private const string EVENTLOG_ENABLED				= "EventLog.Enabled";
		private const string EVENTLOG_MACHINENAME	= "EventLog.Machine";
		private const string EVENTLOG_SOURCENAME		= "EventLog.SourceName";
		private const string EVENTLOG_TRACELEVEL		= "EventLog.LogLevel";

		private const bool			TRACING_ENABLED_DEFAULT				= true;
		/// <summary>
		/// In the no-settings branch this path is assigned as is, without passing through
		/// `Locations.Fomat`.
		/// </summary>
		private const string		TRACING_TRACEFILE_DEFAULT			= "~/logs/";
		private const TraceLevel	TRACING_TRACELEVEL_DEFAULT			= TraceLevel.Verbose;
		private const string 	TRACING_SWITCHNAME_DEFAULT 			= "TraceSwitch";
		private const string TRACING_SWITCHDESCRIPTION_DEFAULT = "Application error and tracing information";

		private const bool			EVENTLOG_ENABLED_DEFAULT			= true;
		private const string 		EVENTLOG_MACHINENAME_DEFAULT 		= ".";
		private const string 	EVENTLOG_SOURCENAME_DEFAULT 		= "Meta.Web";
		private const TraceLevel	EVENTLOG_TRACELEVEL_DEFAULT		= TraceLevel.Error;



		/// <summary>
		/// Raw settings shared through `MCache`; the static constructor sets it once and all
		/// properties derive from it.
		/// </summary>
		private static NameValueCollection _settings;
		/// <summary>
		/// Used both as the `MCache` key and as the config section name.
		/// </summary>
		private static string key="Diagnostics";


		private static bool tracingEnabled;
		private static string tracingTraceFile;
		private static TraceLevel tracingTraceLevel;
		private static string tracingSwitchName;
		private static string tracingSwitchDescription;

		private static bool eventLogEnabled;
		private static string eventLogMachineName;
		private static string eventLogSourceName;
		private static TraceLevel eventLogTraceLevel;

		static DiagnosticConfiguration() 
		{
			_settings = MCache.Get(key) as NameValueCollection;
			if (_settings == null) 
			{
				_settings  = MetaConfig.GetSection(key).Collection;
				MCache.Max(key,_settings, MetaConfig.CreateCacheDependency());
			}
			
			// Checked again after the config lookup, because that lookup can also yield no
			// collection.
			if (_settings == null) 
			{
				tracingEnabled = TRACING_ENABLED_DEFAULT;
				tracingTraceFile = TRACING_TRACEFILE_DEFAULT;
				tracingTraceLevel = TRACING_TRACELEVEL_DEFAULT;
				tracingSwitchName = TRACING_SWITCHNAME_DEFAULT;
				tracingSwitchDescription = TRACING_SWITCHDESCRIPTION_DEFAULT;

				eventLogEnabled = EVENTLOG_ENABLED_DEFAULT;
				eventLogMachineName = EVENTLOG_MACHINENAME_DEFAULT;
				eventLogSourceName = EVENTLOG_SOURCENAME_DEFAULT;
				eventLogTraceLevel = EVENTLOG_TRACELEVEL_DEFAULT;
			} 
			else 
			{

				tracingEnabled = ReadSetting(_settings, TRACING_ENABLED, TRACING_ENABLED_DEFAULT);
				// The trace file path is the only setting passed through `Locations.Fomat` after
				// reading.
				tracingTraceFile =Locations.Fomat(ReadSetting(_settings, TRACING_TRACEFILE, TRACING_TRACEFILE_DEFAULT));
				tracingTraceLevel = ReadSetting(_settings, TRACING_TRACELEVEL, TRACING_TRACELEVEL_DEFAULT);
				tracingSwitchName = ReadSetting(_settings, TRACING_SWITCHNAME, TRACING_SWITCHNAME_DEFAULT);
				tracingSwitchDescription = ReadSetting(_settings, TRACING_SWITCHDESCRIPTION, TRACING_SWITCHDESCRIPTION_DEFAULT);

				eventLogEnabled = ReadSetting(_settings, EVENTLOG_ENABLED, EVENTLOG_ENABLED_DEFAULT);
				eventLogMachineName = ReadSetting(_settings, EVENTLOG_MACHINENAME, EVENTLOG_MACHINENAME_DEFAULT);
				eventLogSourceName = ReadSetting(_settings, EVENTLOG_SOURCENAME, EVENTLOG_SOURCENAME_DEFAULT);
				eventLogTraceLevel = ReadSetting(_settings, EVENTLOG_TRACELEVEL, EVENTLOG_TRACELEVEL_DEFAULT);
			}
		}


		/// <summary>
		/// Returns the raw text, or the default when the key is absent; the catch also returns the
		/// default if the collection itself is null.
		/// </summary>
		public static string ReadSetting(NameValueCollection settings, string key, string defaultValue) 
		{
			try {
				Object v = settings[key];
				return v == null ? defaultValue : (string)v;
			}
			catch  {
				return defaultValue;
			}
		}

			
		public static bool ReadSetting(NameValueCollection settings, string key, bool defaultValue) 
		{
			try {
				Object v = settings[key];
				// `Convert.ToBoolean` accepts "true" or "False" in any case; text such as "1" or
				// "yes" throws and yields the default.
				return v == null ? defaultValue : Convert.ToBoolean((string)v);
			}
			catch  {
				return defaultValue;
			}
		}

		public static int ReadSetting(NameValueCollection settings, string key, int defaultValue) 
		{
			try {
				Object v = settings[key];
				// For example "15" gives 15, while "abc" or a number beyond the `Int32` range
				// throws and yields the default.
				return v == null ? defaultValue : Convert.ToInt32((string)v);
			}
			catch  {
				return defaultValue;
			}
		}

		public static TraceLevel ReadSetting(NameValueCollection settings, string key, TraceLevel defaultValue) 
		{
			try {
				Object v = settings[key];
				// The level is read as a number, so "4" gives `TraceLevel.Verbose` and "1" gives
				// `Error`, while the name "Verbose" fails to convert and yields the default.
				return v == null ? defaultValue : (TraceLevel) Convert.ToInt32((string) v);
			}
			catch {
				return defaultValue;
			}
		}


		public static bool TracingEnabled {
			get { 
				return tracingEnabled; 
			}
		}

		/// <summary>
		/// The path is cut at the first dot of its file name, after position 0, and reformatted. The stored field is
		/// overwritten, so later reads return the cut value. For example, "logs/trace.log" becomes
		/// "logs/trace".
		/// </summary>
		public static string TracingTraceFile {
			get {
				// For the default "~/logs/", `sep` is 6 and no dot follows, so `dot` is -1 and the
				// path is returned unchanged; with no separator the search starts at 0.
				int sep = tracingTraceFile.LastIndexOfAny(new char[]{'/','\\'});
				int dot = tracingTraceFile.IndexOf('.', sep+1);
				if(dot>0)
				{
					tracingTraceFile = tracingTraceFile.Substring(0,dot);
					tracingTraceFile= Locations.Fomat(tracingTraceFile);
				}
				return tracingTraceFile;
			}
		}

		public static TraceLevel TracingTraceLevel {
			get { 
				return tracingTraceLevel; 
			}
		}

		public static string TracingSwitchName {
			get {
				return tracingSwitchName;
			}
		}

		public static string TracingSwitchDescription {
			get {
				return tracingSwitchDescription;
			}
		}

		public static bool EventLogEnabled {
			get { 
				return eventLogEnabled; 
			}
		}

		public static string EventLogMachineName {
			get {
				return eventLogMachineName;
			}
		}

		public static string EventLogSourceName {
			get {
				return eventLogSourceName;
			}
		}

		public static TraceLevel EventLogTraceLevel {
			get { 
				return eventLogTraceLevel; 
			}
		}

	}//end class
}
