/*
 * Packs and unpacks files in two formats. One is a GZip stream of simple name-and-content records,
 * written by CompressFile and read back by DecompressFile. The other is a standard zip archive,
 * which ExtractZipFile unpacks from memory. Both ways of extracting resolve each entry name
 * through GetPathInsideDirectory, which refuses any name that resolves outside the target folder.
 */
using System;
using System.IO;
using System.Text;
using Unity.IO.Compression;
using ICSharpCode.SharpZipLib.Zip;

public class ZipUtil {
	public delegate void ProgressDelegate(string sMessage);

	public static void CompressFile(string sDir, string sRelativePath, GZipStream zipStream)
	{
		//Compress file name
		char[] chars = sRelativePath.ToCharArray();
		// Each record is laid out as the name length as an int, each char as two bytes, the
		// content length as an int, and then the content; BitConverter uses the machine's byte
		// order, so the writer and the reader must share it.
		zipStream.Write(BitConverter.GetBytes(chars.Length), 0, sizeof(int));
		foreach (char c in chars)
			zipStream.Write(BitConverter.GetBytes(c), 0, sizeof(char));
		
		//Compress file content
		byte[] bytes = File.ReadAllBytes(Path.Combine(sDir, sRelativePath));
		zipStream.Write(BitConverter.GetBytes(bytes.Length), 0, sizeof(int));
		zipStream.Write(bytes, 0, bytes.Length);
	}
	
	public static bool DecompressFile(string sDir, GZipStream zipStream, ProgressDelegate progress) {
		//Decompress file name
		byte[] bytes = new byte[sizeof(int)];
		// Fewer than four bytes here means the stream ended between records, and that ends the
		// loop in DecompressToDirectory.
		int Readed = zipStream.ReadAtLeast(bytes, sizeof(int), false);
		if (Readed < sizeof(int))
			return false;
		
		int iNameLen = BitConverter.ToInt32(bytes, 0);
		bytes = new byte[sizeof(char)];
		StringBuilder sb = new StringBuilder();
		for (int i = 0; i < iNameLen; i++)
		{
			// Inside a record every byte must be present, and ReadExactly throws on a truncated
			// stream.
			zipStream.ReadExactly(bytes, 0, sizeof(char));
			char c = BitConverter.ToChar(bytes, 0);
			sb.Append(c);
		}
		string sFileName = sb.ToString();
		if (progress != null)
			progress(sFileName);
		
		//Decompress file content
		bytes = new byte[sizeof(int)];
		zipStream.ReadExactly(bytes, 0, sizeof(int));
		int iFileLen = BitConverter.ToInt32(bytes, 0);
		
		bytes = new byte[iFileLen];
		zipStream.ReadExactly(bytes, 0, bytes.Length);
		
		string sFilePath = GetPathInsideDirectory(sDir, sFileName);
		string sFinalDir = Path.GetDirectoryName(sFilePath);
		if (!Directory.Exists(sFinalDir))
			Directory.CreateDirectory(sFinalDir);

		using (FileStream outFile = new FileStream(sFilePath, FileMode.Create, FileAccess.Write, FileShare.None))
			outFile.Write(bytes, 0, iFileLen);
		
		return true;
	}

	public static void CompressDirectory(string sInDir, string sOutFile, ProgressDelegate progress) {
		string[] sFiles = Directory.GetFiles(sInDir, "*.*", SearchOption.AllDirectories);
		// Gives the length to cut from each full path, separator included; for example, /data/in
		// has 8 characters, so 9 are cut to leave the relative name.
		int iDirLen = sInDir[sInDir.Length - 1] == Path.DirectorySeparatorChar ? sInDir.Length : sInDir.Length + 1;

		using (FileStream outFile = new FileStream(sOutFile, FileMode.Create, FileAccess.Write, FileShare.None))
			using (GZipStream str = new GZipStream(outFile, CompressionMode.Compress))
				foreach (string sFilePath in sFiles)
				{
					string sRelativePath = sFilePath.Substring(iDirLen);
					if (progress != null)
						progress(sRelativePath);
					CompressFile(sInDir, sRelativePath, str);
				}
	}
	
	private static string GetPathInsideDirectory(string baseDir, string relativePath)
	{
		// An empty base stands for the current folder.
		string fullBase = Path.GetFullPath(string.IsNullOrEmpty(baseDir) ? "." : baseDir);
		// The trailing separator stops a sibling folder such as /data/out2 from passing the prefix
		// check for /data/out.
		if (!fullBase.EndsWith(Path.DirectorySeparatorChar.ToString()))
			fullBase += Path.DirectorySeparatorChar;
		string fullPath = Path.GetFullPath(Path.Combine(fullBase, relativePath));
		// A name such as ../x resolves outside the base and is refused with an IOException.
		if (!fullPath.StartsWith(fullBase, StringComparison.Ordinal))
			throw new IOException("Entry is outside the target directory: " + relativePath);
		return fullPath;
	}

	public static void DecompressToDirectory(string sCompressedFile, string sDir, ProgressDelegate progress)
	{
		using (FileStream inFile = new FileStream(sCompressedFile, FileMode.Open, FileAccess.Read, FileShare.None))
			using (GZipStream zipStream = new GZipStream(inFile, CompressionMode.Decompress, true))
				while (DecompressFile(sDir, zipStream, progress));
	}

	public static void ExtractZipFile(byte[] zipFileData,string targetDirectory, int bufferSize = 262144)
	{
		if(!Directory.Exists(targetDirectory))
		{
			Directory.CreateDirectory(targetDirectory);
		}

		using (var ms = new MemoryStream(zipFileData))
		{
			// ZipFile reads the whole in-memory archive from its start.
			ms.Seek(0, SeekOrigin.Begin);
			using var zf = new ZipFile(ms);

			foreach (ZipEntry zipEntry in zf)
			{
				var entryFileName = GetPathInsideDirectory(targetDirectory,zipEntry.Name);
				string entryDir = Path.GetDirectoryName(entryFileName);
				if (!Directory.Exists(entryDir))
					Directory.CreateDirectory(entryDir);
				// A folder entry only makes its folder.
				if (zipEntry.IsDirectory)
					continue;

				// An existing file is replaced rather than appended to.
				if(File.Exists(entryFileName))
					File.Delete(entryFileName);

				using (var fs = File.Create(entryFileName))
				{
					// An entry with no content leaves an empty file.
					if (zipEntry.Size > 0)
					{
						using var zipStream = zf.GetInputStream(zipEntry);
						// Content is copied in chunks of bufferSize bytes, which is 256 KiB by
						// default.
						var buffer = new byte[bufferSize];
						int read;
						while ((read = zipStream.Read(buffer, 0, bufferSize)) > 0)
						{
							fs.Write(buffer, 0, read);
							fs.Flush();
						}
					}
				}
			}
		}
	}
}
