/*
 * Runs xUnit tests against MsAccessDatabase and DatabaseRecord on a throwaway database file. The
 * constructor creates a new temp file, opens it exclusively, builds the Owners and Items tables
 * and seeds one owner, and Dispose closes the connection and deletes the file. The helpers Run,
 * Execute and Names wrap command creation and disposal so each test can state only its SQL and
 * expectations. ItemRecord maps Items columns to typed fields, checks their bounds and then
 * inserts them, and several tests reuse the command it returns.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.IO;
using Cedar.Data;
using Cedar.Data.MsAccess;
using Cedar.Data.Types;
using Xunit;
using DataException = Cedar.Data.DataException;

/// <summary>
/// xUnit builds a new instance for each test, so constructor and Dispose bracket every test with
/// its own database file.
/// </summary>
public class DataTests : IDisposable
{
    // Each test has a fresh file: a zero-length file is an empty database.
    readonly string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".mdb");
    /// <summary>
    /// Opened by the constructor, so a test that needs a different mode must close it first.
    /// </summary>
    readonly MsAccessDatabase db = new MsAccessDatabase();

    public DataTests()
    {
        // The file must exist before opening, because opening a missing path throws and does not
        // create it.
        File.WriteAllBytes(path, new byte[0]);
        db.OpenMsAccess(path, MsAccessOpenMode.Exclusive);
        // The UNIQUE name and the Items reference to Owners are the constraints the fault tests
        // provoke on purpose.
        Run("CREATE TABLE Owners (Id INTEGER PRIMARY KEY, Name TEXT NOT NULL UNIQUE)");
        Run("CREATE TABLE Items (Id INTEGER PRIMARY KEY, OwnerId INTEGER REFERENCES Owners(Id), " +
            "Title TEXT, Small SMALLINT, Flag BOOLEAN, Day DATETIME)");
        // Owner 7 'ann' is the baseline every Names() check starts from, and the next generated id
        // is expected to be 8.
        Run("INSERT INTO Owners (Id, Name) VALUES (7, 'ann')");
    }

    public void Dispose()
    {
        // The connection is released before the file is deleted, since the file is still held
        // open.
        db.Dispose();
        File.Delete(path);
    }

    /// <summary>
    /// Every value is cast to string and bound as a TpString, so passing a non-string throws
    /// InvalidCastException. Returns the affected row count.
    /// </summary>
    int Run(string sql, params object[] values)
    {
        using (IDbCommand cmd = db.CreateTextCommand())
        {
            cmd.CommandText = sql;
            foreach (object value in values)
                DatabaseRecord.AddParam(cmd, new TpString((string) value));
            return cmd.ExecuteNonQuery();
        }
    }

    /// <summary>
    /// ExecuteNonQueryParams carries the faults the caller accepts and the expected row count. It
    /// is passed by ref, so RowsProcessed and ExceptionCaught reach the caller through enq.
    /// </summary>
    SqlFaults Execute(string sql, SqlFaults faults, int expectedRows, out ExecuteNonQueryParams enq)
    {
        using (IDbCommand cmd = db.CreateTextCommand())
        {
            cmd.CommandText = sql;
            enq = new ExecuteNonQueryParams(faults, expectedRows);
            return db.ExecuteNonQuery(cmd, ref enq);
        }
    }

    /// <summary>
    /// Collects owner names in sorted order through the per-row callback of ProcessRows, so tests
    /// can compare whole lists.
    /// </summary>
    List<string> Names()
    {
        var names = new List<string>();
        using (IDbCommand cmd = db.CreateTextCommand())
        {
            cmd.CommandText = "SELECT Name FROM Owners ORDER BY Name";
            db.ProcessRows(cmd, reader => names.Add(reader.GetString(0)));
        }
        return names;
    }

    class ItemRecord : DatabaseRecord
    {
        public TpString Title;
        public TpInt32 OwnerId;
        public TpInt16 Small;
        public TpBoolean Flag;
        public TpDateTime Day;

        /// <summary>
        /// Bounds are inclusive: Title up to 5 characters, OwnerId 0 to 10, Small -3 to 3, and Day
        /// with no time part. Flag is not checked, and null fields pass.
        /// </summary>
        public void Check()
        {
            CheckTpStringLength(ref Title, 5);
            CheckTpInt32Range(ref OwnerId, 0, 10);
            CheckTpInt16Range(ref Small, -3, 3);
            CheckTpDateNoTime(ref Day);
        }

        /// <summary>
        /// Check runs first, so an out-of-bounds field throws before any command is built.
        /// Parameters are added in the order of the ? placeholders because binding is positional.
        /// The caller owns and disposes the returned command.
        /// </summary>
        public IDbCommand Insert(Database db)
        {
            Check();
            IDbCommand cmd = db.CreateTextCommand();
            cmd.CommandText = "INSERT INTO Items (Title, OwnerId, Small, Flag, Day) VALUES (?, ?, ?, ?, ?)";
            AddParam(cmd, Title);
            AddParam(cmd, OwnerId);
            AddParam(cmd, Small);
            AddParam(cmd, Flag);
            AddParam(cmd, Day);
            db.ExecuteNonQuery1Row(cmd);
            return cmd;
        }
    }

    [Fact]
    public void Open_in_each_mode_and_close()
    {
        // The constructor's open connection is closed first, because a second open throws.
        db.CloseDatabase();
        foreach (MsAccessOpenMode mode in Enum.GetValues(typeof(MsAccessOpenMode)))
        {
            int closed = 0;
            // Each lambda captures that iteration's own counter, so the assertion sees exactly one
            // close even though handlers accumulate.
            db.DatabaseClosed += (sender, e) => closed++;
            db.OpenMsAccess(path, mode);
            Assert.Equal(path, db.Name);
            Assert.Equal(new[] { "ann" }, Names());
            db.CloseDatabase();
            Assert.Equal("", db.Name);
            Assert.Equal(1, closed);
        }
    }

    [Fact]
    public void Open_refuses_a_second_open_a_missing_file_and_writes_in_Read_mode()
    {
        // The message is prefixed with the name of the method that refused.
        var twice = Assert.Throws<InvalidOperationException>(() => db.OpenMsAccess(path, MsAccessOpenMode.ReadWrite));
        Assert.StartsWith("OpenMsAccess:", twice.Message);
        db.CloseDatabase();

        // A failed open leaves Name empty and does not create the missing file.
        Assert.ThrowsAny<Exception>(() => db.OpenMsAccess(path + ".missing", MsAccessOpenMode.ReadWrite));
        Assert.Equal("", db.Name);
        Assert.False(File.Exists(path + ".missing"));

        db.OpenMsAccess(path, MsAccessOpenMode.Read);
        // In Read mode the write is thrown even though two faults are accepted, so this failure
        // maps to neither. The test expects SQLState "8".
        var refused = Assert.Throws<OleDbException>(() => Execute("DELETE FROM Owners", SqlFaults.DuplicateValue | SqlFaults.CantDeleteForeignKey, 0, out _));
        Assert.Equal("8", refused.Errors[0].SQLState);
        Assert.Equal(new[] { "ann" }, Names());

        db.Dispose();
        Assert.False(db.IsOpen);
        // After Dispose, IsOpen is false and further calls throw ObjectDisposedException.
        Assert.Throws<ObjectDisposedException>(() => db.CloseDatabase());
    }

    /// <summary>
    /// With depth 1 the message names the caller's caller: Operation, not CheckConnection.
    /// </summary>
    static void CheckConnection() => Cedar.Dbg.ConditionNull(null, "no connection", 1);
    static void Operation() => CheckConnection();

    [Fact]
    public void A_state_check_names_the_method_that_the_fault_belongs_to()
    {
        Assert.Equal("Operation: no connection", Assert.Throws<InvalidOperationException>(Operation).Message);
    }

    [Fact]
    public void Transactions_commit_or_roll_back()
    {
        db.StartTransaction();
        Run("INSERT INTO Owners (Name) VALUES (?)", "bob");
        // Transactions do not nest, so a second start throws.
        Assert.Throws<InvalidOperationException>(() => db.StartTransaction());
        db.CommitTransaction();

        db.StartTransaction();
        Run("INSERT INTO Owners (Name) VALUES (?)", "cid");
        // Release discards 'cid' and ends the transaction, so the commit that follows has nothing
        // to commit and throws.
        db.ReleaseTransaction();
        Assert.Throws<InvalidOperationException>(() => db.CommitTransaction());

        db.StartTransaction();
        Run("INSERT INTO Owners (Name) VALUES (?)", "dan");
        // Closing with a transaction still open drops 'dan', leaving only 'ann' and 'bob'.
        db.CloseDatabase();
        db.OpenMsAccess(path, MsAccessOpenMode.ReadWrite);
        Assert.Equal(new[] { "ann", "bob" }, Names());
    }

    [Fact]
    public void ExecuteNonQuery_returns_the_faults_asked_for_and_throws_the_others()
    {
        // This item refers to owner 7, which later blocks deleting owners.
        Assert.Equal(SqlFaults.NoFault, Execute("INSERT INTO Items (OwnerId) VALUES (7)", SqlFaults.NoFault, 1, out var enq));
        Assert.Equal(1, enq.RowsProcessed);

        string duplicate = "INSERT INTO Owners (Name) VALUES ('ann')";
        // An accepted fault is returned instead of thrown: no rows are counted, and the caught
        // OleDbException stays in ExceptionCaught.
        Assert.Equal(SqlFaults.DuplicateValue, Execute(duplicate, SqlFaults.DuplicateValue, 1, out enq));
        Assert.Equal(0, enq.RowsProcessed);
        Assert.Equal("3022", ((OleDbException) enq.ExceptionCaught).Errors[0].SQLState);
        // The same duplicate is thrown when only a different fault is accepted.
        Assert.Throws<OleDbException>(() => Execute(duplicate, SqlFaults.CantDeleteForeignKey, 1, out _));

        Assert.Equal(SqlFaults.CantDeleteForeignKey, Execute("DELETE FROM Owners", SqlFaults.CantDeleteForeignKey, 0, out _));
        // An insert with an unknown owner breaks the same reference but gives a different code,
        // which is not reported as CantDeleteForeignKey, so it is thrown.
        var orphan = Assert.Throws<OleDbException>(() => Execute("INSERT INTO Items (OwnerId) VALUES (99)", SqlFaults.CantDeleteForeignKey, 0, out _));
        Assert.Equal("3201", orphan.Errors[0].SQLState);

        // One Items row exists, so expecting 2 throws. With 0 expected, the one updated row is
        // accepted.
        var rows = Assert.Throws<DataException>(() => Execute("UPDATE Items SET Title = 'x'", SqlFaults.NoFault, 2, out _));
        Assert.Contains("InvalidNumOfRowsProcessed", rows.Message);
        Assert.Equal(SqlFaults.NoFault, Execute("UPDATE Items SET Title = 'y'", SqlFaults.NoFault, 0, out enq));
        Assert.Equal(1, enq.RowsProcessed);
    }

    [Fact]
    public void ExecuteNonQuery1Row_and_NRows_check_the_row_count()
    {
        using (IDbCommand cmd = db.CreateTextCommand())
        {
            cmd.CommandText = "INSERT INTO Owners (Name) VALUES ('bob'), ('cid')";
            db.ExecuteNonQueryNRows(cmd, 2);
            cmd.CommandText = "UPDATE Owners SET Name = Name || '!'";
            // The update changes three rows, so the single-row check throws, yet the final names
            // show the update still took effect.
            Assert.Throws<DataException>(() => db.ExecuteNonQuery1Row(cmd));
            cmd.CommandText = "DELETE FROM Owners WHERE Name = 'cid!'";
            db.ExecuteNonQuery1Row(cmd);
        }
        Assert.Equal(new[] { "ann!", "bob!" }, Names());
    }

    [Fact]
    public void GetIdentity_gives_the_new_rows_id()
    {
        // The ? inside quotes is literal text, so only the bare ? binds "bob", giving "bob?" with
        // id 8.
        Run("INSERT INTO Owners (Name) VALUES (? || '?')", "bob");
        Assert.Equal(8, Convert.ToInt32(db.GetIdentity()));
        Assert.Equal(new[] { "ann", "bob?" }, Names());
    }

    [Fact]
    public void Typed_parameters_store_values_and_nulls_and_read_back()
    {
        var day = new DateTime(2026, 12, 13);
        var item = new ItemRecord { Title = new TpString("it's"), OwnerId = new TpInt32(7), Small = new TpInt16(-3), Flag = new TpBoolean(true), Day = new TpDateTime(day) };
        using (IDbCommand cmd = item.Insert(db))
        {
            // Index 1 is OwnerId. Setting an empty TpInt32 reruns the same insert with a null
            // owner, giving a second row titled "it's".
            DatabaseRecord.SetParam((IDataParameter) cmd.Parameters[1], new TpInt32());
            db.ExecuteNonQuery1Row(cmd);
        }
        // Every field is null, so this row is the one the IS NULL query finds.
        new ItemRecord().Insert(db);

        using (IDbCommand cmd = db.CreateTextCommand())
        {
            cmd.CommandText = "SELECT Title, OwnerId, Small, Flag, Day FROM Items WHERE Title = ? ORDER BY Id";
            DatabaseRecord.AddParam(cmd, new TpString("it's"));
            // The reader comes back already on the first row. Both integer columns read as Int64,
            // and Read then moves to the null-owner row.
            using (IDataReader reader = DatabaseRecord.ReadSingleRecord(cmd))
            {
                Assert.Equal(new object[] { "it's", 7L, -3L, true, day },
                             new object[] { reader.GetString(0), reader.GetInt64(1), reader.GetInt64(2), reader.GetBoolean(3), reader.GetDateTime(4) });
                Assert.True(reader.Read());
                Assert.True(reader.IsDBNull(1));
            }
            cmd.CommandText = "SELECT Title, OwnerId, Small, Flag, Day FROM Items WHERE Title IS NULL";
            // The new SQL has no placeholder, so the old parameter is removed.
            cmd.Parameters.Clear();
            using (IDataReader reader = DatabaseRecord.ReadSingleRecord(cmd))
                for (int i = 0; i < 5; i++)
                    Assert.True(reader.IsDBNull(i));

            cmd.CommandText = "SELECT Title FROM Items WHERE Title = 'none'";
            // A query with no matching row throws DataException instead of returning an empty
            // reader.
            var none = Assert.Throws<DataException>(() => DatabaseRecord.ReadSingleRecord(cmd));
            Assert.Contains("NoSingleRecordToLoad", none.Message);
        }
    }

    [Fact]
    public void Record_checks_throw_past_their_bounds()
    {
        // Exact boundary values pass, as does today's date at midnight.
        new ItemRecord { Title = new TpString("fives"), OwnerId = new TpInt32(10), Small = new TpInt16(3), Day = new TpDateTime(DateTime.Today) }.Check();
        new ItemRecord { OwnerId = new TpInt32(0), Small = new TpInt16(-3) }.Check();

        // Each case is one step past a single bound. The 10.5 hours give the date a time part.
        foreach (var (item, code) in new (ItemRecord, string)[]
        {
            (new ItemRecord { Title = new TpString("sixsix") }, "InitTpStringTooLong"),
            (new ItemRecord { OwnerId = new TpInt32(11) }, "InitTpInt32Range"),
            (new ItemRecord { OwnerId = new TpInt32(-1) }, "InitTpInt32Range"),
            (new ItemRecord { Small = new TpInt16(4) }, "InitTpInt16Range"),
            (new ItemRecord { Day = new TpDateTime(DateTime.Today.AddHours(10.5)) }, "InitTpDateNoTime"),
        })
            Assert.Contains(code, Assert.Throws<DataException>(() => item.Check()).Message);
    }
}
