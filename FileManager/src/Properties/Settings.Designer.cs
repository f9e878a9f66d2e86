namespace FileManager.Properties
{
	/// <summary>
	/// Application settings; their defaults are given here and may be changed in the program's
	/// .config file.
	/// </summary>
	internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
	{
		private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

		public static Settings Default
		{
			get { return defaultInstance; }
		}

		/// <summary>
		/// The port list probes COM1 up to this number.
		/// </summary>
		[global::System.Configuration.ApplicationScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("32")]
		public int MaxComPortNumber
		{
			get { return ((int)(this["MaxComPortNumber"])); }
		}
	}
}
