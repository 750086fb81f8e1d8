// The storage stand-in: a small HTTP server on 127.0.0.1 for the content server and the reciters'
// audio server. Runs reach it as their http_proxy, so it answers by the path of the URL it is asked for.
using System;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Microsoft.Data.Sqlite;

public class StorageServer
{
    readonly TcpListener listener;
    readonly byte[] quranZip;
    /// <summary>
    /// Every page number from 1 to 604 gets this one blank image, not that page's own scan.
    /// </summary>
    readonly byte[] pagePng = BlankPng(1024, 1656);
    /// <summary>
    /// Every aya request gets these same 77 silent 208-byte frames, whatever the reciter or aya in
    /// the path, so each aya plays for 77 × 1152 / 44100 ≈ 2.01 s rather than its own length.
    /// </summary>
    readonly byte[] ayaMp3 = SilentMp3(77);

    public int Port { get; private set; }
    public int ContentVersion { get; private set; }

    public StorageServer(int port, int contentVersion, string samplePath)
    {
        ContentVersion = contentVersion;
        quranZip = BuildQuranZip(samplePath, contentVersion);
        listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Port = ((IPEndPoint)listener.LocalEndpoint).Port;
        new Thread(Serve) { IsBackground = true }.Start();
    }

    void Serve()
    {
        while (true)
        {
            var client = listener.AcceptTcpClient();
            ThreadPool.QueueUserWorkItem(_ => Answer(client));
        }
    }

    void Answer(TcpClient client)
    {
        using (client)
        using (var stream = client.GetStream())
        {
            var reader = new StreamReader(stream, Encoding.ASCII);
            var requestLine = reader.ReadLine() ?? "";
            while (!string.IsNullOrEmpty(reader.ReadLine())) { }
            var target = requestLine.Split(' ').Length > 1 ? requestLine.Split(' ')[1] : "/";
            var path = target.StartsWith("/") ? target : new Uri(target).AbsolutePath;
            int status = 200;
            byte[] body = Route(path);
            if (body == null) { status = 404; body = Encoding.ASCII.GetBytes("not found"); }
            var head = "HTTP/1.1 " + status + (status == 200 ? " OK" : " Not Found") + "\r\nContent-Length: " + body.Length
                       + "\r\nConnection: close\r\n\r\n";
            stream.Write(Encoding.ASCII.GetBytes(head));
            stream.Write(body);
        }
    }

    byte[] Route(string path)
    {
        if (path == "/strg/quran_db/content_version") return Encoding.ASCII.GetBytes(ContentVersion.ToString());
        if (path == "/strg/quran_db/quran.db.zip") return quranZip;
        var page = Regex.Match(path, @"/page(\d{3})\.png$");
        if (page.Success && int.Parse(page.Groups[1].Value) is int number && number >= 1 && number <= 604) return pagePng;
        if (Regex.IsMatch(path, @"^/.+/[^/]+/\d{6}\.mp3$")) return ayaMp3;
        return null;
    }

    /// <summary>A zip holding quran.db, built from the sample lines "V sura aya text" and "M sura aya word | meaning".</summary>
    static byte[] BuildQuranZip(string samplePath, int contentVersion)
    {
        var dbPath = Path.Combine(Path.GetTempPath(), "storage-quran-" + Guid.NewGuid().ToString("N") + ".db");
        var connectionString = new SqliteConnectionStringBuilder { DataSource = dbPath, Pooling = false }.ToString();
        using (var connection = new SqliteConnection(connectionString))
        {
            connection.Open();
            Run(connection, "CREATE TABLE verses (c0sura INTEGER, c1ayah INTEGER, c2text TEXT)");
            Run(connection, "CREATE TABLE quran_meanings (sura_number INTEGER, aya_number INTEGER, word TEXT, meaning TEXT)");
            Run(connection, "CREATE TABLE tafseer_muyassar (c0sura INTEGER, c1ayah INTEGER, c2text TEXT)");
            Run(connection, "CREATE TABLE tafseer_saadi (c0sura INTEGER, c1ayah INTEGER, c2text TEXT)");
            Run(connection, "CREATE TABLE content_version (version INTEGER)");
            Run(connection, "INSERT INTO content_version (version) VALUES ($a)", contentVersion);
            foreach (var line in File.ReadAllLines(samplePath))
            {
                var fields = line.Split(' ', 4);
                if (fields.Length < 4 || (fields[0] != "V" && fields[0] != "M")) continue;
                int sura = int.Parse(fields[1]), aya = int.Parse(fields[2]);
                if (fields[0] == "V")
                {
                    Run(connection, "INSERT INTO verses VALUES ($a, $b, $c)", sura, aya, fields[3]);
                    Run(connection, "INSERT INTO tafseer_muyassar VALUES ($a, $b, $c)", sura, aya, "[نص تجريبي] التفسير الميسر للآية " + aya + " من السورة " + sura);
                    Run(connection, "INSERT INTO tafseer_saadi VALUES ($a, $b, $c)", sura, aya, "[نص تجريبي] تفسير السعدي للآية " + aya + " من السورة " + sura);
                }
                else
                {
                    var wordAndMeaning = fields[3].Split('|');
                    Run(connection, "INSERT INTO quran_meanings VALUES ($a, $b, $c, $d)", sura, aya, wordAndMeaning[0].Trim(), wordAndMeaning[1].Trim());
                }
            }
        }
        var zip = new MemoryStream();
        using (var archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
            archive.CreateEntryFromFile(dbPath, "quran.db");
        File.Delete(dbPath);
        return zip.ToArray();
    }

    static void Run(SqliteConnection connection, string sql, params object[] values)
    {
        using (var command = connection.CreateCommand())
        {
            command.CommandText = sql;
            for (int i = 0; i < values.Length; i++) command.Parameters.AddWithValue("$" + (char)('a' + i), values[i]);
            command.ExecuteNonQuery();
        }
    }

    /// <summary>A white greyscale PNG of the given size.</summary>
    static byte[] BlankPng(int width, int height)
    {
        var png = new MemoryStream();
        png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });
        var header = new MemoryStream();
        header.Write(BigEndian(width)); header.Write(BigEndian(height));
        header.Write(new byte[] { 8, 0, 0, 0, 0 });
        Chunk(png, "IHDR", header.ToArray());
        var pixels = new MemoryStream();
        using (var zlib = new ZLibStream(pixels, CompressionLevel.Optimal, true))
        {
            var row = new byte[width + 1];
            for (int i = 1; i < row.Length; i++) row[i] = 255;
            for (int y = 0; y < height; y++) zlib.Write(row);
        }
        Chunk(png, "IDAT", pixels.ToArray());
        Chunk(png, "IEND", new byte[0]);
        return png.ToArray();
    }

    static byte[] BigEndian(int value)
    {
        return new[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value };
    }

    static void Chunk(Stream png, string type, byte[] data)
    {
        var typed = new byte[4 + data.Length];
        Encoding.ASCII.GetBytes(type).CopyTo(typed, 0);
        data.CopyTo(typed, 4);
        png.Write(BigEndian(data.Length));
        png.Write(typed);
        png.Write(BigEndian((int)Crc32(typed)));
    }

    static uint Crc32(byte[] data)
    {
        uint crc = 0xFFFFFFFF;
        foreach (var b in data)
        {
            crc ^= b;
            for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
        }
        return ~crc;
    }

    /// <summary>Silent MPEG-1 Layer III frames, 64 kbit/s mono at 44.1 kHz: 208 bytes and 1152 samples each.</summary>
    static byte[] SilentMp3(int frames)
    {
        var mp3 = new byte[frames * 208];
        for (int f = 0; f < frames; f++)
        {
            mp3[f * 208] = 0xFF; mp3[f * 208 + 1] = 0xFB; mp3[f * 208 + 2] = 0x50; mp3[f * 208 + 3] = 0xC0;
        }
        return mp3;
    }
}
