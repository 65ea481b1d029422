/*
 * Logs in with the host, port, user and password from the arguments, then stores two records in
 * the Clientes provider, reads them back, runs one statement and prints the server date before
 * disposing the connection.
 */
using System;
using KNmDpredBD;

// Does a COM client's part: Program HOST PORT USER PASSWORD
class Program
{
    static int Main(string[] args)
    {
        var server = new KNmDpred();
        server.Set_Appserver(args[0], args[1]);

        object data;
        string error;
        int login = server.ProgramLogin(new object[] { args[2], args[3] }, out data, out error);
        Console.WriteLine("ProgramLogin: " + login + " " + error);
        // Any nonzero login result ends the run here, after the reason in error has been printed.
        if (login != 0)
            return 1;

        object owner = null, param = DBNull.Value;
        int errors, count;
        server.AS_ApplyUpdates("Clientes", "Ana\nLuis", 0, out errors, ref owner);
        Console.WriteLine("AS_GetRecords: " + server.AS_GetRecords("Clientes", -1, out count, 0, null, ref param, ref owner));

        int sql = server.EjecutarSQL(new object[] { "SELECT 1" }, out data, out error);
        Console.WriteLine("EjecutarSQL: " + sql + " " + string.Join(", ", (object[])data));
        Console.WriteLine("BuscarFechaServidor: " + server.BuscarFechaServidor());

        server.Dispose();
        return 0;
    }
}
