using System;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using KNmDpredBD;
using KNmDpredWCF;
using Xunit;

// Each test hosts the stand-in application server in-process on a free loopback port and calls
// KNmDpred as a COM client does.
public class KNmDpredTests : IDisposable
{
    readonly string port;
    ServiceHost host;
    readonly KNmDpred client = new KNmDpred();

    public KNmDpredTests()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        port = ((IPEndPoint)listener.LocalEndpoint).Port.ToString();
        listener.Stop();
        host = AppServer.Open(port);
        client.Set_Appserver("localhost", port);
    }

    public void Dispose()
    {
        host.Abort();
    }

    int Login(string password, out object data, out string error)
    {
        return client.ProgramLogin(new object[] { "ana", password }, out data, out error);
    }

    [Fact]
    public void ConnectsAndLogsIn()
    {
        object data;
        string error;
        Assert.Equal(0, Login("secret", out data, out error));
        Assert.Equal(new object[] { "ana" }, data);
    }

    [Fact]
    public void LoginWithEmptyPasswordIsRejectedWithReason()
    {
        object data;
        string error;
        Assert.Equal(1, Login("", out data, out error));
        Assert.Contains("password", error);
    }
}
