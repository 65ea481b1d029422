/*
 * Each test object hosts its own AppServer on a fresh loopback port and logs in through KNmDpred.
 * It checks call results, the conversion of empty, null and scalar COM arguments, faults arriving
 * as COMException, and behaviour after the host is aborted and reopened. xUnit builds a new
 * instance per test, so port, host, owner and param belong to one test. AppServer's Providers and
 * Salidas are static, though, and outlive restarts, so each test that stores records uses a
 * provider name no other test uses.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KNmDpredBD;
using KNmDpredWCF;
using Xunit;

// Each test hosts the stand-in application server in-process on a free loopback port and calls
// KNmDpred as a COM client does.
public class KNmDpredTests : IDisposable
{
    const string Inactivity = "El tiempo de inactividad ha sido superado";
    readonly string port;
    ServiceHost host;
    object owner, param = DBNull.Value;

    public KNmDpredTests()
    {
        // Binding to port 0 makes the system pick a free port; the listener is stopped again so
        // that AppServer.Open can take that port.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        port = ((IPEndPoint)listener.LocalEndpoint).Port.ToString();
        listener.Stop();
        host = AppServer.Open(port);
    }

    public void Dispose()
    {
        host.Abort();
    }

    KNmDpred Connect(string password, out int login, out object data, out string error)
    {
        var client = new KNmDpred();
        client.Set_Appserver("localhost", port);
        login = client.ProgramLogin(new object[] { "ana", password }, out data, out error);
        return client;
    }

    KNmDpred Connect()
    {
        return Connect("secret", out _, out _, out _);
    }

    // Under Mono the old channel's next call then raises TimeoutException at once.
    void RestartServer()
    {
        // Reopening on the same port drops every session, and with it each session's logged-in
        // user, while the static Providers keep their records.
        host.Abort();
        host = AppServer.Open(port);
    }

    KNmDpred WithRecords(string provider, string delta)
    {
        var client = Connect();
        client.AS_ApplyUpdates(provider, delta, 0, out _, ref owner);
        return client;
    }

    [Fact]
    public void ConnectsAndLogsIn()
    {
        Connect("secret", out int login, out object data, out _);
        Assert.Equal(0, login);
        Assert.Equal(new object[] { "ana" }, data);
    }

    [Fact]
    public void LoginWithEmptyPasswordIsRejectedWithReason()
    {
        Connect("", out int login, out _, out string error);
        Assert.Equal(1, login);
        Assert.Contains("password", error);
    }

    [Fact]
    public void AppliedUpdatesAreReadBack()
    {
        var client = Connect();
        Assert.Equal(DBNull.Value, client.AS_ApplyUpdates("Clientes", "Ana\nLuis\nAnabel", 0, out _, ref owner));
        object records = client.AS_GetRecords("Clientes", 5, out int count, 0, "Ana", ref param, ref owner);
        Assert.Equal("Ana\nAnabel", records);
        Assert.Equal(2, count);
    }

    [Fact]
    public void ProviderNamesAndParams()
    {
        var client = WithRecords("Cargos", "a\nb\nc");
        Assert.Contains("Cargos", ((string)client.AS_GetProviderNames()).Split('\n'));
        Assert.Equal(3, client.AS_GetParams("Cargos", ref owner));
    }

    [Fact]
    public void DataAndRowRequests()
    {
        var client = WithRecords("Turnos", "lunes\nmartes");
        Assert.Equal(2, client.AS_DataRequest("Turnos", new object[] { 1, 2 }));
        // AS_DataRequest answers with the length of Data, 2 here, and the row index is zero-based,
        // so 1 picks martes.
        Assert.Equal("martes", client.AS_RowRequest("Turnos", 1, 0, ref owner));
    }

    [Fact]
    public void ExecuteAddsToProvider()
    {
        var client = Connect();
        object none = null;
        client.AS_Execute("Bitacora", "cierre", ref none, ref owner);
        // An empty filter matches every record and -1 takes all of them, so the executed text
        // comes back as the provider's only record.
        Assert.Equal("cierre", client.AS_GetRecords("Bitacora", -1, out _, 0, "", ref param, ref owner));
    }

    [Fact]
    public void GenericAndGenerarRMT()
    {
        var client = Connect();
        Assert.Equal(2, client.Generic(new object[] { "x", 7 }, out object data));
        Assert.Equal(new object[] { "x", 7 }, data);
        Assert.Equal(3, client.GenerarRMT(new object[] { 1, 2, 3 }));
    }

    [Fact]
    public void ServerDateExitsAndProgramPaths()
    {
        var client = Connect();
        Assert.InRange(client.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        client.ActualizarSalidas("NOM001");
        Assert.Contains("NOM001", AppServer.Salidas);
        client.BuscarPathProgramaArreglo(new object[] { "Nomina" }, "", "", "", out object paths);
        Assert.EndsWith("Nomina.exe", (string)((object[])paths)[0]);
    }

    [Fact]
    public void AssignedCompanyReachesEjecutarSQL()
    {
        var client = Connect();
        client.AsignaEmpresa(new object[] { "ACME" });
        Assert.Equal(0, client.EjecutarSQL(new object[] { "SELECT 1" }, out object data, out _));
        Assert.Equal(new object[] { "ana", "ACME", "SELECT 1" }, data);
    }

    [Fact]
    public void ProcesarThenProgreso()
    {
        var client = Connect();
        Assert.Equal(0, client.Procesar(new object[] { "nomina" }, out object started, out _));
        Assert.Equal(0, client.Progreso(started, out object progress, out _));
        // The output of Procesar is passed back unchanged, so its first element, the process
        // number, is what Progreso looks up; a known number always reports 100.
        Assert.Equal(new object[] { ((object[])started)[0], 100 }, progress);
    }

    [Fact]
    public void DisposeClosesTheChannel()
    {
        var client = Connect();
        client.Dispose();
        Assert.Throws<COMException>(() => client.BuscarFechaServidor());
    }

    [Fact]
    public void ConversionsOfEmptyAndScalarArguments()
    {
        var client = WithRecords("Sedes", "norte");
        // A null filter is expected to return every record, and param, sent as DBNull.Value and
        // later as 5, is expected to come back as an empty string.
        Assert.Equal("norte", client.AS_GetRecords("Sedes", -1, out _, 0, null, ref param, ref owner));
        Assert.Equal("", param);
        param = 5;
        client.AS_GetRecords("Sedes", -1, out _, 0, "", ref param, ref owner);
        Assert.Equal("", param);
        // DBNull.Value in place of an array is expected to arrive as a one-element array holding
        // an empty string, so the length-based answers give 1.
        Assert.Equal(1, client.AS_DataRequest("Sedes", DBNull.Value));
        Assert.Equal(1, client.Generic(DBNull.Value, out object data));
        Assert.Equal(new object[] { "" }, data);
    }

    [Fact]
    public void FaultsReachTheCallerWithTheirMessage()
    {
        var client = Connect();
        Assert.Contains("Ninguno", Assert.Throws<COMException>(() => client.AS_GetParams("Ninguno", ref owner)).Message);
        Assert.Equal(1, client.EjecutarSQL(new object[] { "" }, out _, out string error));
        Assert.Contains("empty", error);

        var anonymous = new KNmDpred();
        anonymous.Set_Appserver("localhost", port);
        Assert.Contains("not logged in", Assert.Throws<COMException>(() => anonymous.BuscarFechaServidor()).Message);
    }

    [Fact]
    public void RetriedCallsReconnectAndLogInAgain()
    {
        var client = WithRecords("Areas", "ventas");
        // The restart removed the session that held the login, so a result of 0 with ana as the
        // user means the test expects the client to have logged in again by itself.
        RestartServer();
        Assert.Equal(0, client.EjecutarSQL(new object[] { "SELECT 2" }, out object data, out _));
        Assert.Equal("ana", ((object[])data)[0]);
        RestartServer();
        Assert.Equal("ventas", client.AS_GetRecords("Areas", -1, out _, 0, "", ref param, ref owner));
    }

    [Fact]
    public void CallsThatDoNotRetryReportTheDroppedConnection()
    {
        var client = WithRecords("Zonas", "sur");
        RestartServer();
        // Procesar is expected to report the dropped connection through its outputs, 0 in data and
        // a non-empty error, while its own result stays 0.
        Assert.Equal(0, client.Procesar(new object[] { "nomina" }, out object data, out string error));
        Assert.Equal(0, data);
        Assert.NotEmpty(error);

        client = Connect();
        RestartServer();
        Assert.Contains(Inactivity, Assert.Throws<COMException>(() => client.Generic(DBNull.Value, out _)).Message);

        client = Connect();
        RestartServer();
        Assert.Contains(Inactivity, Assert.Throws<COMException>(() => client.AS_DataRequest("Zonas", DBNull.Value)).Message);

        client = Connect();
        RestartServer();
        object none = null;
        Assert.Contains(Inactivity, Assert.Throws<COMException>(() => client.AS_Execute("Zonas", "x", ref none, ref owner)).Message);
    }
}
