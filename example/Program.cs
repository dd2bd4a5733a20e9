/*
 * Command-line demo that stores Person records through DbHandlerLib on a SQL Server Compact file,
 * a SQL Server database or the web service, chosen by the first argument. Main sets the static
 * DbEngineHandler.DbAccess first, and every later step, including CreateTableIfMissing and the
 * list query, reads it from there. It then makes sure the Person table exists and dispatches on
 * the command word joined with its argument count. Exit code 0 means a command ran, and 2 means
 * the arguments did not match the usage.
 */
using System;
using System.Data;
using System.Globalization;
using System.Linq;
using DbHandlerLib;
using DbHandlerLib.DataTypes;

namespace Example
{
    /// <summary>
    /// DbTable names the table Person, the one CreateTableIfMissing creates with the columns Name,
    /// Age and BirthDate that these properties match.
    /// </summary>
    [DbTable("Person")]
    public class Person : DbRecGuidId
    {
        [DbField]
        public DbString Name { get; set; }

        [DbField]
        public DbInt Age { get; set; }

        [DbField]
        public DbDateTime BirthDate { get; set; }

        public Person(string id) : base(id)
        {
        }

        public Person(DataRow row) : base(row)
        {
        }

        public Person()
        {
        }

        public override string ToString()
        {
            return Id + "  " + Name + "  " + Age.Value + "  " + BirthDate;
        }
    }

    public static class Program
    {
        private const string Usage = "usage: Example (ce <file> | sql <file> | service) (add <name> <age> <birth date> | show <id> | list | delete <id>)";

        public static int Main(string[] args)
        {
            // The ce and sql modes need a file plus at least one command word, so more than 2
            // arguments; service takes no file and needs only the command word.
            if (args.Length > 2 && args[0] == "ce")
                DbEngineHandler.DbAccess = new CeAccess("Data Source=" + args[1]);
            else if (args.Length > 2 && args[0] == "sql")
                DbEngineHandler.DbAccess = new SqlServerAccess("Data Source=" + args[1]);
            else if (args.Length > 1 && args[0] == "service")
                DbEngineHandler.DbAccess = new ServiceAccess(false);
            else
            {
                Console.Error.WriteLine(Usage);
                return 2;
            }
            // Drops the mode and, except for service, its file, so command[0] is the verb; for
            // example, ce db.sdf show 5 leaves {show, 5}.
            string[] command = args.Skip(args[0] == "service" ? 1 : 2).ToArray();
            CreateTableIfMissing();

            // Keying on verb and count sends wrong argument counts to the default branch; for
            // example, show with no id gives show/1 and prints the usage.
            switch (command[0] + "/" + command.Length)
            {
                case "add/4":
                    var person = new Person();
                    person.Name.SetValue(command[1]);
                    person.Age.SetValue(int.Parse(command[2]));
                    // The date is parsed with the invariant culture, so input like 1990-04-01
                    // reads the same on any machine.
                    person.BirthDate.SetValue(DateTime.Parse(command[3], CultureInfo.InvariantCulture));
                    // On success it prints the new record's id, which is what show and delete take
                    // as their argument.
                    Console.WriteLine(person.Save() ? person.Id.Text : "not saved");
                    break;
                case "show/2":
                    var found = new Person(command[1]);
                    Console.WriteLine(found.RecordFound ? found.ToString() : "no record with id " + command[1]);
                    break;
                case "list/1":
                    foreach (DataRow row in DbEngineHandler.DbAccess.GetDataRows("SELECT * FROM [Person]"))
                        Console.WriteLine(new Person(row));
                    break;
                case "delete/2":
                    Console.WriteLine(new Person().Delete(command[1]) ? "deleted" : "no record deleted");
                    break;
                default:
                    Console.Error.WriteLine(Usage);
                    return 2;
            }
            return 0;
        }

        private static void CreateTableIfMissing()
        {
            // A query with WHERE 1=0 returns no rows but fails when the table is missing; any
            // exception, not only a missing table, leads to the CREATE TABLE attempt.
            try
            {
                DbEngineHandler.DbAccess.GetDataTable("SELECT * FROM [Person] WHERE 1=0");
            }
            catch (Exception)
            {
                DbEngineHandler.DbAccess.ExecuteCommand("CREATE TABLE [Person] (ID nvarchar(36) PRIMARY KEY, Name nvarchar(100), Age int, BirthDate datetime)");
            }
        }
    }
}
