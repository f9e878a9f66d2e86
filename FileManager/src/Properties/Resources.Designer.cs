namespace FileManager.Properties
{
	/// <summary>
	/// Strongly typed access to the strings of Resources.resx, looked up for the current UI culture.
	/// </summary>
	internal class Resources
	{
		private static global::System.Resources.ResourceManager resourceMan;

		private static global::System.Globalization.CultureInfo resourceCulture;

		internal static global::System.Resources.ResourceManager ResourceManager
		{
			get
			{
				if (object.ReferenceEquals(resourceMan, null))
				{
					resourceMan = new global::System.Resources.ResourceManager("FileManager.Properties.Resources", typeof(Resources).Assembly);
				}
				return resourceMan;
			}
		}

		internal static global::System.Globalization.CultureInfo Culture
		{
			get { return resourceCulture; }
			set { resourceCulture = value; }
		}

		/// <summary>
		/// Drive
		/// </summary>
		internal static string Drive
		{
			get { return ResourceManager.GetString("Drive", resourceCulture); }
		}

		/// <summary>
		/// File folder
		/// </summary>
		internal static string FileFolder
		{
			get { return ResourceManager.GetString("FileFolder", resourceCulture); }
		}

		/// <summary>
		/// {0} File
		/// </summary>
		internal static string ExtensionFile
		{
			get { return ResourceManager.GetString("ExtensionFile", resourceCulture); }
		}

		/// <summary>
		/// Local disk
		/// </summary>
		internal static string FixedDrive
		{
			get { return ResourceManager.GetString("FixedDrive", resourceCulture); }
		}

		/// <summary>
		/// Removable disk
		/// </summary>
		internal static string RemovableDrive
		{
			get { return ResourceManager.GetString("RemovableDrive", resourceCulture); }
		}

		/// <summary>
		/// Network drive
		/// </summary>
		internal static string NetworkDrive
		{
			get { return ResourceManager.GetString("NetworkDrive", resourceCulture); }
		}

		/// <summary>
		/// File
		/// </summary>
		internal static string File
		{
			get { return ResourceManager.GetString("File", resourceCulture); }
		}

		/// <summary>
		/// Application
		/// </summary>
		internal static string ExeFile
		{
			get { return ResourceManager.GetString("ExeFile", resourceCulture); }
		}

		/// <summary>
		/// Log file
		/// </summary>
		internal static string LogFile
		{
			get { return ResourceManager.GetString("LogFile", resourceCulture); }
		}

		/// <summary>
		/// Computer
		/// </summary>
		internal static string ComputerRootPath
		{
			get { return ResourceManager.GetString("ComputerRootPath", resourceCulture); }
		}

		/// <summary>
		/// Receiver
		/// </summary>
		internal static string ReceiverRootPath
		{
			get { return ResourceManager.GetString("ReceiverRootPath", resourceCulture); }
		}

		/// <summary>
		/// Internal memory
		/// </summary>
		internal static string InternalMemoryFolder
		{
			get { return ResourceManager.GetString("InternalMemoryFolder", resourceCulture); }
		}

		/// <summary>
		/// Log files
		/// </summary>
		internal static string LogFilesFolder
		{
			get { return ResourceManager.GetString("LogFilesFolder", resourceCulture); }
		}

		/// <summary>
		/// SD card
		/// </summary>
		internal static string SdCardFolder
		{
			get { return ResourceManager.GetString("SdCardFolder", resourceCulture); }
		}

		/// <summary>
		/// USB memory
		/// </summary>
		internal static string UsbMemoryFolder
		{
			get { return ResourceManager.GetString("UsbMemoryFolder", resourceCulture); }
		}

		/// <summary>
		/// Timed out, retrying ({0} left)
		/// </summary>
		internal static string OperationTimedOutRetrying
		{
			get { return ResourceManager.GetString("OperationTimedOutRetrying", resourceCulture); }
		}

		/// <summary>
		/// Operations are still running. Cancel them and exit?
		/// </summary>
		internal static string CancelRunningOperations
		{
			get { return ResourceManager.GetString("CancelRunningOperations", resourceCulture); }
		}

		/// <summary>
		/// Unable to open port {0}.
		/// </summary>
		internal static string UnableToOpenPort
		{
			get { return ResourceManager.GetString("UnableToOpenPort", resourceCulture); }
		}

		/// <summary>
		/// Connect
		/// </summary>
		internal static string Connect
		{
			get { return ResourceManager.GetString("Connect", resourceCulture); }
		}

		/// <summary>
		/// Refresh
		/// </summary>
		internal static string Refresh
		{
			get { return ResourceManager.GetString("Refresh", resourceCulture); }
		}

		/// <summary>
		/// The receiver did not answer, or its answer was not understood.
		/// </summary>
		internal static string ReceiverBadResponse
		{
			get { return ResourceManager.GetString("ReceiverBadResponse", resourceCulture); }
		}

		/// <summary>
		/// The receiver could not be identified.
		/// </summary>
		internal static string ReceiverUnknown
		{
			get { return ResourceManager.GetString("ReceiverUnknown", resourceCulture); }
		}

		/// <summary>
		/// The receiver cannot be browsed while operations are running.
		/// </summary>
		internal static string BrowsingReceiverNotAllowed
		{
			get { return ResourceManager.GetString("BrowsingReceiverNotAllowed", resourceCulture); }
		}

		/// <summary>
		/// Please open the PC folder to copy the files to.
		/// </summary>
		internal static string PleaseSelectDestinationFolder
		{
			get { return ResourceManager.GetString("PleaseSelectDestinationFolder", resourceCulture); }
		}

		/// <summary>
		/// Please select a file.
		/// </summary>
		internal static string PleaseSelectFile
		{
			get { return ResourceManager.GetString("PleaseSelectFile", resourceCulture); }
		}

		/// <summary>
		/// Copy receiver file
		/// </summary>
		internal static string CopyReceiverFileTitle
		{
			get { return ResourceManager.GetString("CopyReceiverFileTitle", resourceCulture); }
		}

		/// <summary>
		/// Copy receiver files
		/// </summary>
		internal static string CopyReceiverMultipleFilesTitle
		{
			get { return ResourceManager.GetString("CopyReceiverMultipleFilesTitle", resourceCulture); }
		}

		/// <summary>
		/// The file {0} already exists in this folder. Replace it?
		/// </summary>
		internal static string CopyFileConfirm
		{
			get { return ResourceManager.GetString("CopyFileConfirm", resourceCulture); }
		}

		/// <summary>
		/// {0} files already exist in this folder. Replace them?
		/// </summary>
		internal static string CopyMultipleFilesConfirm
		{
			get { return ResourceManager.GetString("CopyMultipleFilesConfirm", resourceCulture); }
		}

		/// <summary>
		/// Delete the file {0}?
		/// </summary>
		internal static string DeleteFileConfirm
		{
			get { return ResourceManager.GetString("DeleteFileConfirm", resourceCulture); }
		}

		/// <summary>
		/// Delete these {0} files?
		/// </summary>
		internal static string DeleteMultipleFilesConfirm
		{
			get { return ResourceManager.GetString("DeleteMultipleFilesConfirm", resourceCulture); }
		}

		/// <summary>
		/// The file {0} could not be deleted.
		/// </summary>
		internal static string DeleteFileError
		{
			get { return ResourceManager.GetString("DeleteFileError", resourceCulture); }
		}

		/// <summary>
		/// {0} files could not be deleted.
		/// </summary>
		internal static string DeleteMultipleFilesError
		{
			get { return ResourceManager.GetString("DeleteMultipleFilesError", resourceCulture); }
		}

		/// <summary>
		/// Delete PC file
		/// </summary>
		internal static string DeleteComputerFileTitle
		{
			get { return ResourceManager.GetString("DeleteComputerFileTitle", resourceCulture); }
		}

		/// <summary>
		/// Delete PC files
		/// </summary>
		internal static string DeleteComputerMultipleFilesTitle
		{
			get { return ResourceManager.GetString("DeleteComputerMultipleFilesTitle", resourceCulture); }
		}

		/// <summary>
		/// Delete receiver file
		/// </summary>
		internal static string DeleteReceiverFileTitle
		{
			get { return ResourceManager.GetString("DeleteReceiverFileTitle", resourceCulture); }
		}

		/// <summary>
		/// Delete receiver files
		/// </summary>
		internal static string DeleteReceiverMultipleFilesTitle
		{
			get { return ResourceManager.GetString("DeleteReceiverMultipleFilesTitle", resourceCulture); }
		}

		/// <summary>
		/// About {0}
		/// </summary>
		internal static string AboutTitle
		{
			get { return ResourceManager.GetString("AboutTitle", resourceCulture); }
		}

		/// <summary>
		/// Version {0}
		/// </summary>
		internal static string Version
		{
			get { return ResourceManager.GetString("Version", resourceCulture); }
		}

		/// <summary>
		/// OK
		/// </summary>
		internal static string OK
		{
			get { return ResourceManager.GetString("OK", resourceCulture); }
		}

		/// <summary>
		/// Cancel
		/// </summary>
		internal static string Cancel
		{
			get { return ResourceManager.GetString("Cancel", resourceCulture); }
		}

		/// <summary>
		/// Create folder
		/// </summary>
		internal static string CreateDirectoryTitle
		{
			get { return ResourceManager.GetString("CreateDirectoryTitle", resourceCulture); }
		}

		/// <summary>
		/// Folder name:
		/// </summary>
		internal static string FolderName
		{
			get { return ResourceManager.GetString("FolderName", resourceCulture); }
		}

		/// <summary>
		/// The folder "{0}" cannot be created: the name is empty, not allowed, or already there.
		/// </summary>
		internal static string CreateDirectoryError
		{
			get { return ResourceManager.GetString("CreateDirectoryError", resourceCulture); }
		}
	}
}
