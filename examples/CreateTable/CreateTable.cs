using System;
using System.Windows.Forms;
using QuaviNor.Data;

// Example of the create-table dialog: opens or creates the SQLite database file named on the
// command line, shows FormCreateTable on it and prints the tables once the dialog closes.
static class CreateTable
{
    [STAThread]
    static int Main(string[] args)
    {
        if (args.Length < 1)
        {
            Console.Error.WriteLine("usage: CreateTable.exe DATABASE");
            return 2;
        }
        Database db = new Database(args[0]);
        Application.EnableVisualStyles();
        Application.Run(new FormCreateTable(db));
        foreach (string table in db.ListTable())
            Console.WriteLine(table);
        return 0;
    }
}
