/*
 * Main first runs a zlib round trip. The writer chain is Compress, then Base64Stream, then a file,
 * and the read chain mirrors it. The zlib work sits between loader.Initialize and
 * loader.Terminate. The database part then opens the file, inserts one FileRecord inside a
 * transaction and lists the table.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using Cedar;
using Cedar.Compression.Zlib;
using Cedar.Data;
using Cedar.Data.MsAccess;
using Cedar.Data.Types;

/// <summary>A row of the Files table</summary>
class FileRecord : DatabaseRecord
{
    public TpString Name;
    public TpInt32  Size;

    /// <summary>
    /// The Name column is UNIQUE, so running the program again with the same path gives
    /// DuplicateValue, which Main reports as already recorded.
    /// </summary>
    public SqlFaults Insert(Database db)
    {
        CheckTpStringLength(ref Name, 255);
        using (IDbCommand cmd = db.CreateTextCommand())
        {
            // The two placeholders are filled in the order of the AddParam calls, so that order
            // must match the column list.
            cmd.CommandText = "INSERT INTO Files (Name, Size) VALUES (?, ?)";
            AddParam(cmd, Name);
            AddParam(cmd, Size);
            var enqParams = new ExecuteNonQueryParams(SqlFaults.DuplicateValue, 1);
            return db.ExecuteNonQuery(cmd, ref enqParams);
        }
    }
}

/// <summary>
/// Usage: Example FILE DATABASE. Compresses FILE through Base64 into FILE.b64 and reads it back,
/// then records FILE in the Files table of DATABASE, which is made when there is none.
/// </summary>
static class Program
{
    static void Main(string[] args)
    {
        // No argument count is checked; fewer than two arguments throws IndexOutOfRangeException.
        string file = args[0], database = args[1];

        var loader = new AssemblyLoader();
        loader.Initialize();
        Console.WriteLine("zlib " + CompressionStream.ZLibVersion);

        byte[] data = File.ReadAllBytes(file);
        var writer = new Compress(new Base64Stream(File.Create(file + ".b64"), Base64Options.Encode), CompressionOptions.Compress);
        writer.Write(data);
        writer.Close();
        Console.WriteLine("{0}.b64: CRC {1:X8}, {2} bytes in, {3} bytes out, {4:F1}% saved",
                          file, writer.CRC, writer.BytesIn, writer.BytesOut, writer.CompressionRatio);

        var reader = new Decompress(new Base64Stream(File.OpenRead(file + ".b64"), Base64Options.Decode));
        // Asking for one byte more than was written means any extra decoded data makes the lengths
        // differ and SequenceEqual fails.
        bool same = reader.ReadBytes(data.Length + 1).SequenceEqual(data);
        reader.Close();
        Console.WriteLine("read back: " + (same ? "the same bytes" : "DIFFERENT bytes"));
        loader.Terminate();

        // newDatabase is remembered before the empty file is written, so the Files table is
        // created only on this first run.
        bool newDatabase = !File.Exists(database);
        if (newDatabase)
            File.WriteAllBytes(database, new byte[0]);

        using (var db = new MsAccessDatabase())
        {
            db.OpenMsAccess(database, MsAccessOpenMode.ReadWrite);
            if (newDatabase)
                using (IDbCommand cmd = db.CreateTextCommand())
                {
                    var enqParams = new ExecuteNonQueryParams(SqlFaults.NoFault);
                    cmd.CommandText = "CREATE TABLE Files (Id INTEGER PRIMARY KEY, Name TEXT NOT NULL UNIQUE, Size INTEGER)";
                    db.ExecuteNonQuery(cmd, ref enqParams);
                }

            db.StartTransaction();
            var record = new FileRecord { Name = new TpString(Path.GetFullPath(file)), Size = new TpInt32(data.Length) };
            // GetIdentity is read before CommitTransaction, inside the same transaction as the
            // insert.
            if (record.Insert(db) == SqlFaults.DuplicateValue)
                Console.WriteLine(record.Name.Native + " is already in the database");
            else
                Console.WriteLine("inserted as row " + db.GetIdentity());
            db.CommitTransaction();

            using (IDbCommand cmd = db.CreateTextCommand())
            {
                cmd.CommandText = "SELECT Id, Name, Size FROM Files ORDER BY Id";
                // row[0], row[1] and row[2] follow the column order of the SELECT.
                db.ProcessRows(cmd, row => Console.WriteLine("  {0}: {1} ({2} bytes)", row[0], row[1], row[2]));
            }
            db.CloseDatabase();
        }
    }
}
