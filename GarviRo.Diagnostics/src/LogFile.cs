/*
 * Appends timestamped lines to log files, keeping one instance per exact path string in a static
 * registry. The static constructor builds a default path under the user's application data folder
 * from Settings and today's date. FromPath returns or creates the instance, makes it Current, and
 * rolls the file over when it is too large. Each WriteLine opens the file for appending and closes
 * it again, so no handle stays open between calls, and I/O errors are silently ignored.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using System.Runtime.CompilerServices;

namespace GarviRo.Diagnostics {
	public class LogFile {

		#region Statics

		public static LogFile Default { get; private set; }

		public static LogFile Current { get; private set; }

		public string FilePath { get; private set; }

		private LogFile(string filePath) {
			this.FilePath = filePath;
			// Only FromPath calls this, and only after the key was checked, so an existing entry
			// is never replaced.
			LogFiles[filePath] = this;
		}
		static LogFile() {
			LogFiles = new Dictionary<string, LogFile>();
			string appData = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Settings.CompanyName);
			// Setting ApplicationName changes Default only if it is done before LogFile is first
			// used.
			string appFolder = Path.Combine(appData, Settings.ApplicationName);
			// The date is taken once, so Default keeps the same file name even if the process runs
			// past midnight.
			string appFile = Path.Combine(appFolder, DateTime.Today.ToString("yyyyMMdd") + ".log");
			Default = FromPath(appFile);
		}

		private static Dictionary<string, LogFile> LogFiles { get; set; }
		public static LogFile FromPath(string filePath) {
			if(LogFiles.ContainsKey(filePath)) {
				Current = LogFiles[filePath];
			} else {
				Current = new LogFile(filePath);
			}
			// The size check runs on every FromPath call, not only when the instance is first
			// created.
			Current.CreateLogFileOnDisk();
			return Current;
		}

		public static class Settings {
			static Settings() {
				CompanyName = "GarviRo";
				ApplicationName = "Default";
			}

			public static string CompanyName { get; private set; }
			public static string ApplicationName { get; set; }
		}

		#endregion

		// Synchronized, as calls from several threads share the Log writer.
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void WriteLine(string message) {
			try {
				this.Log = new StreamWriter(FilePath, true);

				//Date.Now formatted as HH:mm:ss
				string time = string.Format("{0}: ", DateTime.Now.ToString("T", DateTimeFormatInfo.InvariantInfo));

				Log.Write(time);
				// Each continuation line gets the timestamp too, but only "\r\n" is matched, so
				// lines split by a bare "\n" are not prefixed.
				Log.WriteLine(message.Replace("\r\n", "\r\n" + time));
			} catch {
			} finally {
				// Log is still null here if opening the StreamWriter threw.
				if(Log != null) {
					Log.Close();
					Log = null;
				}
			}
		}

		public void WriteLine(string format, params object[] args) {
			this.WriteLine(string.Format(format, args));
		}

		public void WriteLine() {
			this.WriteLine(string.Empty);
		}

		protected StreamWriter Log { get; set; }

		private void CreateLogFileOnDisk() {
			//THIS IS USED FOR LOG ROLLOVER
			bool needsNewFile = true;
			bool needsBackup = false;
			try {
				
				var file = new FileInfo(FilePath);
				// The limit is 204800 bytes, so a 204801-byte file starts a new one.
				needsNewFile = !file.Exists || file.Length > 200 * 1024; //200k
				needsBackup = needsNewFile && file.Exists; //If the file exists but is too big, back it up before starting a new one.

			} catch {
			}

			if(needsBackup) {
				BackupLogFileOnDisk();
        	}

			if(needsNewFile) {
				try {
					//Make sure the directory exists first.
					string directory = Path.GetDirectoryName(FilePath);
					if(!Directory.Exists(directory)) {
						Directory.CreateDirectory(directory);
					}

					// File.Create truncates the file, and closing it releases the handle so
					// WriteLine can open it.
					var creator = File.Create(FilePath);
					creator.Close();

				} catch {
				}
			}
		}

		private void BackupLogFileOnDisk() {
			try {
				if(File.Exists(FilePath)) {
					string backupPath = FilePath + ".bak";
					// File.Move fails if the target exists, so only the latest backup is kept.
					if(File.Exists(backupPath)) {
						File.Delete(backupPath);
					}
					File.Move(FilePath, backupPath);
				}
			} catch {
			}
		}
	}
}
