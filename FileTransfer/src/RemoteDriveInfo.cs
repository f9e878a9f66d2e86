using System.IO.Ports;
using System.IO;
using GarviRo.Diagnostics;

namespace FileTransfer
{
	/// <summary>
	/// An object containing information about a remote drive.
	/// </summary>
	public class RemoteDriveInfo
	{
		/// <summary>
		/// Constructs a <see cref="RemoteDriveInfo">RemoteDriveInfo</see> object specifying the information to be stored about
		/// a remote drive.
		/// </summary>
		/// <param name="location">The remote device likely to contain files.</param>
		/// <param name="driveType">The type of the remote drive.</param>
		/// <param name="name">The remote drive's name.</param>
		public RemoteDriveInfo(Device location, RemoteDriveTypeEnum driveType, string name)
			: this(location, driveType, name, 0, 0)
		{
		}

		/// <summary>
		/// Constructs a <see cref="RemoteDriveInfo">RemoteDriveInfo</see> object specifying the information to be stored about
		/// a remote drive.
		/// </summary>
		/// <param name="location">The remote device likely to contain files.</param>
		/// <param name="name">The remote drive's name.</param>
		/// <param name="driveType">The type of the remote drive.</param>
		/// <param name="totalMemorySize">The remote drive's memory capacity (in bytes).</param>
		/// <param name="freeMemorySize">The remote drive's free memory (in bytes).</param>
		public RemoteDriveInfo(Device location, RemoteDriveTypeEnum driveType, string name, long totalMemorySize, long freeMemorySize)
		{
			// Location is the device whose connection serves requests for this drive.
			Location = location;
			DriveType = driveType;
			Name = name;
			// Sizes are in bytes and held as long, so capacities above int.MaxValue
			// (2,147,483,647) fit. The short constructor passes 0 for both, so a zero size cannot
			// be told apart from one that was not supplied.
			TotalMemorySize = totalMemorySize;
			FreeMemorySize = freeMemorySize;
		}

		/// <summary>
		/// The remote device's location possibly containing files.
		/// </summary>
		public Device Location { get; private set; }

		/// <summary>
		/// The type of the remote drive.
		/// </summary>
		public RemoteDriveTypeEnum DriveType { get; private set; }

		/// <summary>
		/// The remote drive's name.
		/// </summary>
		public string Name { get; private set; }

		/// <summary>
		/// The remote drive's total memory capacity (in bytes).
		/// </summary>
		public long TotalMemorySize { get; private set; }

		/// <summary>
		/// The remote drive's free memory capacity (in bytes).
		/// </summary>
		public long FreeMemorySize { get; private set; }

	}
}
