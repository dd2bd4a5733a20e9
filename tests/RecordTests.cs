/*
 * xUnit tests that run DbHandlerLib record classes against both local engines, CeAccess and
 * SqlServerAccess, each on a fresh database file. Open builds the access object. RoundTrip sets
 * the static DbEngineHandler.DbAccess and then drives one cycle of create, save, find, update,
 * list and delete through it, and ServiceAccessTests reuses it. Because that setting is shared,
 * the assembly attribute turns off parallel test runs. The other tests cover the one-row rule of
 * SaveNewRow and UpdateExistingRow, connection ownership in ExecuteCommand, a record class without
 * DbTable, and the parameter type check in CeAccess.
 */
using System;
using System.Data;
using System.Data.Common;
using System.IO;
using DbHandlerLib;
using DbHandlerLib.DataTypes;
using Xunit;

// DbEngineHandler.DbAccess is one static setting for all tests
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Each DbField type gets one property, matching a column of the CREATE TABLE in RoundTrip, so
    /// one round trip checks each type's write and read.
    /// </summary>
    [DbTable("Sample")]
    public class Sample : DbRecGuidId
    {
        [DbField] public DbString Name { get; set; }
        [DbField] public DbInt Count { get; set; }
        [DbField] public DbDouble Price { get; set; }
        [DbField] public DbBool Active { get; set; }
        [DbField] public DbByte Level { get; set; }
        [DbField] public DbShort Rank { get; set; }
        [DbField] public DbDateTime Since { get; set; }

        public Sample(string id) : base(id)
        {
        }

        public Sample(DataRow row) : base(row)
        {
        }

        public Sample()
        {
        }

        /// <summary>
        /// The order matches the expected arrays in RoundTrip: Id first, then the fields as
        /// declared.
        /// </summary>
        public object[] Values()
        {
            return new[] { Id.GetValue(), Name.GetValue(), Count.GetValue(), Price.GetValue(), Active.GetValue(), Level.GetValue(), Rank.GetValue(), Since.GetValue() };
        }
    }

    /// <summary>
    /// Has no DbTable attribute; ARecordClassWithoutTableAttributeThrows expects its constructor to
    /// throw.
    /// </summary>
    public class NoTable : DbRecGuidId
    {
    }

    public class RecordTests
    {
        internal static IDbAccess Open(string engine, string database = null)
        {
            // Without a database name, each call gets a new file in the temp folder, such as
            // <temp>/<guid>.db, so tests never share tables.
            string connectionString = "Data Source=" + (database ?? Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db"));
            // Any engine other than ce, such as sql, gives SqlServerAccess.
            return (engine == "ce") ? new CeAccess(connectionString) : (IDbAccess)new SqlServerAccess(connectionString);
        }

        internal static void RoundTrip(IDbAccess access)
        {
            DbEngineHandler.DbAccess = access;
            // Plain CREATE TABLE with no existence check, so RoundTrip needs a database that has
            // no Sample table yet.
            access.ExecuteCommand("CREATE TABLE [Sample] (ID nvarchar(36) PRIMARY KEY, Name nvarchar(50), Count int, Price float, Active bit, Level tinyint, Rank smallint, Since datetime)");
            var since = new DateTime(2020, 5, 17, 8, 30, 0);
            var rec = new Sample();
            // A new record already has an id before Save, and that id parses as a GUID.
            string id = rec.Id.Text;
            Assert.True(Guid.TryParse(id, out _));
            rec.Name.SetValue("Anna");
            rec.Count.SetValue(3);
            rec.Price.SetValue(2.5);
            rec.Active.SetValue(true);
            rec.Level.SetValue((byte)7);
            rec.Rank.SetValue((short)-2);
            rec.Since.SetValue(since);
            Assert.True(rec.Save());

            var found = new Sample(id);
            Assert.True(found.RecordFound);
            // Assert.Equal compares the objects with Equals, so each value must come back as the
            // same type it was set with; for example, Level must be byte 7, not int 7.
            Assert.Equal(new object[] { id, "Anna", 3, 2.5, true, (byte)7, (short)-2, since }, found.Values());

            found.Name.SetValue("Berta");
            // Setting null must store a database NULL, which reads back as null in the expected
            // array below.
            found.Count.SetValue(null);
            Assert.True(found.Save());
            // Assert.Single also shows that Save on a found record changed the existing row and
            // did not add a second one.
            DataRow row = Assert.Single(access.GetDataRows("SELECT * FROM [Sample]"));
            Assert.Equal(new object[] { id, "Berta", null, 2.5, true, (byte)7, (short)-2, since }, new Sample(row).Values());

            Assert.True(found.Delete(id));
            Assert.False(new Sample(id).RecordFound);
        }

        [Theory]
        [InlineData("ce")]
        [InlineData("sql")]
        public void RecordsAreSavedFoundUpdatedAndDeleted(string engine)
        {
            RoundTrip(Open(engine));
        }

        [Theory]
        [InlineData("ce")]
        [InlineData("sql")]
        public void SaveNewRowAndUpdateExistingRowRefuseATableWithoutExactlyOneRow(string engine)
        {
            IDbAccess access = Open(engine);
            var table = new DataTable("Sample");
            table.Columns.Add("ID");
            table.Rows.Add("a");
            table.Rows.Add("b");
            // With two rows in the table, both methods return false; the Sample table does not
            // even exist in this database.
            Assert.False(access.SaveNewRow(table));
            Assert.False(access.UpdateExistingRow(table));
        }

        [Theory]
        [InlineData("ce")]
        [InlineData("sql")]
        public void ExecuteCommandRunsOnTheCallersConnectionAndClosesOnlyWhatItOpened(string engine)
        {
            // an in-memory database lives only as long as its one connection
            IDbAccess access = Open(engine, ":memory:");
            // The caller opens the connection itself, and the State check below shows that
            // ExecuteCommand leaves it open.
            IDbConnection connection = access.GetConnection();
            connection.Open();
            access.ExecuteCommand(connection, "CREATE TABLE Scratch (ID int)");
            Assert.Equal(1, access.ExecuteCommand(connection, "INSERT INTO Scratch (ID) VALUES (1)"));
            Assert.Equal(ConnectionState.Open, connection.State);
            connection.Close();
            // After the caller closes the connection, the call throws a DbException and the
            // connection is left Closed.
            Assert.ThrowsAny<DbException>(() => access.ExecuteCommand(connection, "INSERT INTO Scratch (ID) VALUES (2)"));
            Assert.Equal(ConnectionState.Closed, connection.State);
        }

        [Fact]
        public void ARecordClassWithoutTableAttributeThrows()
        {
            // Assert.Throws needs exactly SystemException, not a subclass such as
            // ArgumentException.
            Assert.Throws<SystemException>(() => new NoTable());
        }

        [Fact]
        public void CeAccessRefusesAParameterTypeItDoesNotKnow()
        {
            var access = (CeAccess)Open("ce");
            // A decimal value (1.5m) is not a type CeAccess accepts, so AddCommandParameter throws
            // ArgumentException.
            Assert.Throws<ArgumentException>(() => access.AddCommandParameter(access.GetCommand("SELECT 1"), "@p", 1.5m));
        }
    }
}
