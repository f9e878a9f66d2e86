// Stand-in for the GNSS receiver, which cannot be had here. It reads the $PASH commands that the
// FileTransfer request classes send on its standard input and answers on its standard output as
// those classes parse the replies, serving a folder whose subfolders 0, 1, 2 and 3 are the
// receiver's drives. socat joins it to a pty that stands for the serial port (see the README).
//
// Usage: mono ReceiverStandIn.exe <folder> [--product SP80]
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace ReceiverStandIn
{
	class Program
	{
		const string DataBlockPrefix = "$PASHS,FIL,WRT,DAT,";

		static string root;
		static string product = "SP80";
		static Stream output;
		static FileStream uploadStream;

		static int Main(string[] args)
		{
			if (args.Length < 1)
			{
				Console.Error.WriteLine("Usage: ReceiverStandIn.exe <folder> [--product SP80]");
				return 2;
			}
			root = Path.GetFullPath(args[0]);
			for (int i = 1; i + 1 < args.Length; i++)
				if (args[i] == "--product")
					product = args[i + 1];

			Stream input = Console.OpenStandardInput();
			output = Console.OpenStandardOutput();
			List<byte> buffer = new List<byte>();
			byte[] chunk = new byte[65536];
			int count;
			while ((count = input.Read(chunk, 0, chunk.Length)) > 0)
			{
				buffer.AddRange(chunk.Take(count));
				while (TakeCommand(buffer)) { }
			}
			if (uploadStream != null)
				uploadStream.Close();
			return 0;
		}

		/// <summary>
		/// Handles the first whole command in the buffer, a text line or a binary write block, and
		/// removes it. Returns false while the first command is not complete.
		/// </summary>
		static bool TakeCommand(List<byte> buffer)
		{
			string head = Encoding.ASCII.GetString(buffer.Take(DataBlockPrefix.Length).ToArray());
			if (head == DataBlockPrefix)
			{
				if (buffer.Count < DataBlockPrefix.Length + 2)
					return false;
				int length = buffer[DataBlockPrefix.Length] * 256 + buffer[DataBlockPrefix.Length + 1];
				// Prefix, length (2), flag (1), offset (4), data, checksum (1), CR LF.
				int total = DataBlockPrefix.Length + 7 + length + 3;
				if (buffer.Count < total)
					return false;
				byte[] block = buffer.Take(total).ToArray();
				buffer.RemoveRange(0, total);
				WriteBlock(block, length);
				return true;
			}
			// A shorter start of the block prefix may still become a block.
			if (DataBlockPrefix.StartsWith(head, StringComparison.Ordinal) && head.Length > 0)
				return false;

			int end = buffer.IndexOf((byte)'\n');
			if (end == -1)
				return false;
			string line = Encoding.ASCII.GetString(buffer.Take(end).ToArray()).Trim();
			buffer.RemoveRange(0, end + 1);
			if (line.Length > 0)
				Execute(line);
			return true;
		}

		static void Execute(string line)
		{
			string[] fields = line.Split(',');
			string command = string.Join(",", fields.Take(Math.Min(fields.Length, 3)));
			try
			{
				switch (fields.Length >= 2 ? fields[0] + "," + fields[1] : line)
				{
					case "$PASHQ,RID":
						Reply("PASHR,RID,{0},1.00", product);
						return;
					case "$PASHQ,PRT":
						Reply("PASHR,PRT,A");
						return;
					case "$PASHS,OUT":
						if (fields.Length == 4 && fields[2] == "A" && fields[3] == "OFF")
							Reply("PASHR,ACK");
						else
							Reply("PASHR,NAK");
						return;
				}
				switch (command)
				{
					case "$PASHQ,FIL,STS":
						Status(fields[3]);
						return;
					case "$PASHQ,FIL,LST":
						List(fields[3]);
						return;
					case "$PASHS,FIL,GET":
						Get(fields[3], fields[4], long.Parse(fields[5]), int.Parse(fields[6]));
						return;
					case "$PASHS,FIL,DEL":
						Delete(fields[3], fields[5]);
						return;
					case "$PASHS,FIL,WRT":
						if (fields[3] == "OPN")
						{
							Open(fields[4], fields[5], fields[6] == "0");
							return;
						}
						break;
				}
			}
			catch (Exception e)
			{
				Console.Error.WriteLine("Receiver stand-in: {0}: {1}", line, e.Message);
			}
			Reply("PASHR,NAK");
		}

		/// <summary>
		/// Total and free bytes of the file system that holds the drive folder; 0 and 0 when the
		/// drive folder is missing, which the device reads as no media.
		/// </summary>
		static void Status(string drive)
		{
			string folder = MapPath(drive);
			long total = 0, free = 0;
			if (Directory.Exists(folder))
			{
				DriveInfo disk = DriveInfo.GetDrives()
					.Where(d => folder.StartsWith(d.RootDirectory.FullName, StringComparison.Ordinal))
					.OrderByDescending(d => d.RootDirectory.FullName.Length).First();
				total = disk.TotalSize;
				free = disk.AvailableFreeSpace;
			}
			Reply("PASHR,FIL,STS,{0},{1},{2}", drive, total, free);
		}

		/// <summary>
		/// One line per file: count, index, name, size, date ddMMyyyy and time HHmmss. The last
		/// segment of the path may hold * and ? wildcards.
		/// </summary>
		static void List(string path)
		{
			string folder = MapPath(path);
			string pattern = "*";
			if (path.IndexOfAny(new char[] { '*', '?' }) != -1)
			{
				pattern = Path.GetFileName(folder);
				folder = Path.GetDirectoryName(folder);
			}
			FileInfo[] files = Directory.Exists(folder)
				? new DirectoryInfo(folder).GetFiles(pattern).OrderBy(f => f.Name, StringComparer.Ordinal).ToArray()
				: new FileInfo[0];
			if (files.Length == 0)
				Reply("PASHR,FIL,LST,0,0");
			for (int index = 0; index < files.Length; index++)
			{
				DateTime time = files[index].LastWriteTime;
				Reply("PASHR,FIL,LST,{0},{1},{2},{3},{4},{5}", files.Length, index, files[index].Name, files[index].Length,
					time.ToString("ddMMyyyy", CultureInfo.InvariantCulture), time.ToString("HHmmss", CultureInfo.InvariantCulture));
			}
		}

		/// <summary>
		/// ACK, then "$PASHR,FIL,GET," with a flag that is 0 on the last block (1 byte), length
		/// (2 bytes), the offset (4 bytes), the data, and the byte sum of all that after the prefix.
		/// </summary>
		static void Get(string name, string path, long start, int size)
		{
			string file = Path.Combine(MapPath(path), name);
			if (!File.Exists(file))
			{
				Reply("PASHR,NAK");
				return;
			}
			byte[] data;
			long fileLength;
			using (FileStream stream = File.OpenRead(file))
			{
				fileLength = stream.Length;
				stream.Seek(Math.Min(start, fileLength), SeekOrigin.Begin);
				data = new byte[Math.Min(size, Math.Max(0, fileLength - start))];
				int read = 0;
				while (read < data.Length)
					read += stream.Read(data, read, data.Length - read);
			}
			List<byte> block = new List<byte>();
			block.Add(start + data.Length >= fileLength ? (byte)0 : (byte)1);
			block.Add((byte)(data.Length >> 8));
			block.Add((byte)data.Length);
			for (int shift = 24; shift >= 0; shift -= 8)
				block.Add((byte)(start >> shift));
			block.AddRange(data);
			byte checksum = 0;
			foreach (byte b in block)
				checksum += b;
			block.Add(checksum);
			block.Add((byte)'\r');
			block.Add((byte)'\n');

			Reply("PASHR,ACK");
			byte[] prefix = Encoding.ASCII.GetBytes("$PASHR,FIL,GET,");
			Send(prefix.Concat(block).ToArray());
		}

		static void Delete(string path, string name)
		{
			string file = Path.Combine(MapPath(path), name);
			if (!File.Exists(file))
			{
				Reply("PASHR,NAK");
				return;
			}
			File.Delete(file);
			Reply("PASHR,ACK");
		}

		/// <summary>
		/// Opens a file for upload; a new file replaces one that is there, otherwise the file must
		/// not exist yet. Error 3 is returned when it cannot be opened.
		/// </summary>
		static void Open(string path, string name, bool createNew)
		{
			if (uploadStream != null)
				uploadStream.Close();
			uploadStream = null;
			string file = Path.Combine(MapPath(path), name);
			if (!Directory.Exists(Path.GetDirectoryName(file)) || (!createNew && File.Exists(file)))
			{
				Reply("PASHR,FIL,WRT,3");
				return;
			}
			uploadStream = new FileStream(file, FileMode.Create, FileAccess.Write);
			Reply("PASHR,FIL,WRT,0");
		}

		/// <summary>
		/// Writes an upload block at its offset; a block whose flag is 0 ends the file there. A bad
		/// checksum answers 11, after which the sender retries the block.
		/// </summary>
		static void WriteBlock(byte[] block, int length)
		{
			int start = DataBlockPrefix.Length;
			byte checksum = 0;
			for (int index = start; index < start + 7 + length; index++)
				checksum += block[index];
			if (checksum != block[start + 7 + length])
			{
				Reply("PASHR,FIL,WRT,11");
				return;
			}
			if (uploadStream == null)
			{
				Reply("PASHR,FIL,WRT,3");
				return;
			}
			bool last = block[start + 2] == 0;
			long offset = ((long)block[start + 3] << 24) | ((long)block[start + 4] << 16) | ((long)block[start + 5] << 8) | block[start + 6];
			uploadStream.Seek(offset, SeekOrigin.Begin);
			uploadStream.Write(block, start + 7, length);
			if (last)
			{
				uploadStream.SetLength(offset + length);
				uploadStream.Close();
				uploadStream = null;
			}
			Reply("PASHR,FIL,WRT,0");
		}

		/// <summary>
		/// A receiver path such as "0" or "1\LOGS" inside the served folder.
		/// </summary>
		static string MapPath(string path)
		{
			return Path.Combine(root, path.Replace('\\', '/'));
		}

		/// <summary>
		/// Sends "$" + body + "*" + the two hex digits of the XOR of the body's characters + CR LF.
		/// </summary>
		static void Reply(string format, params object[] args)
		{
			string body = string.Format(CultureInfo.InvariantCulture, format, args);
			byte checksum = 0;
			foreach (char c in body)
				checksum ^= (byte)c;
			Send(Encoding.ASCII.GetBytes(string.Format("${0}*{1:X2}\r\n", body, checksum)));
		}

		static void Send(byte[] bytes)
		{
			output.Write(bytes, 0, bytes.Length);
			output.Flush();
		}
	}
}
