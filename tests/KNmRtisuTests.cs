using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Text;
using KNmRtisuBD;
using Xunit;

public class KNmRtisuTests : IDisposable
{
    /// <summary>
    /// FreePort runs as a field initializer, so the port is chosen before the constructor opens the
    /// host on it.
    /// </summary>
    private readonly int port = FreePort();
    /// <summary>
    /// Not readonly: tests that drop the connection replace it with a host reopened on the same
    /// port, and Dispose aborts whichever host is current.
    /// </summary>
    private ServiceHost host;
    private readonly KNmRtisu server = new KNmRtisu();
    private object dataOut;
    private string error;

    public KNmRtisuTests()
    {
        host = AppServer.KNmRtisuWCF.Open(port);
        server.Set_Appserver("localhost", port.ToString());
    }

    public void Dispose()
    {
        // Abort tears the host down at once, even if a test has already closed it or sessions are
        // still open.
        host.Abort();
    }

    private static int FreePort()
    {
        // Port 0 lets the system pick an unused port; the listener is stopped right away so the
        // host can bind that port.
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int free = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return free;
    }

    private void LogIn(string user, string password)
    {
        // Asserting the success code 0 here makes a refused login fail the test at once, not at a
        // later call.
        Assert.Equal(0, server.ProgramLogin(new object[] { user, password }, out dataOut, out error));
    }

    [Fact]
    public void LoginReturnsTheServersCodeDataAndText()
    {
        LogIn("ana", "clave");
        Assert.Equal(new object[] { "ana" }, dataOut);
        Assert.Equal("", error);

        // An empty password makes the host return 1 with its own text, and the client passes both
        // through.
        Assert.Equal(1, server.ProgramLogin(new object[] { "ana", "" }, out dataOut, out error));
        Assert.Equal("User and password are required.", error);
    }

    [Fact]
    public void ACallBeforeLoggingInGivesTheServersText()
    {
        // The host throws a FaultException when no one has logged in, and the client raises it as
        // a COMException with the fault's text unchanged.
        COMException ex = Assert.Throws<COMException>(() => server.BuscarFechaServidor());
        Assert.Equal("Log in first: call ProgramLogin before BuscarFechaServidor.", ex.Message);
    }

    [Fact]
    public void ProviderDataIsWrittenAndReadBack()
    {
        LogIn("ana", "clave");
        int errorCount;
        object owner = "o";
        // The host returns null here, which reaches the caller as DBNull.Value.
        Assert.Equal(DBNull.Value, server.AS_ApplyUpdates("clientes", Encoding.UTF8.GetBytes("1;ana"), -1, out errorCount, ref owner));
        Assert.Equal(0, errorCount);

        int recsOut;
        object parameters = new object[] { "p" };
        object packet = server.AS_GetRecords("clientes", -1, out recsOut, 0, null, ref parameters, ref owner);
        Assert.Equal("1;ana", Encoding.UTF8.GetString((byte[])packet));
        Assert.Equal(1, recsOut);
        // The ref parameters come back as an empty string, not as the one-element array that was
        // passed in.
        Assert.Equal("", parameters);

        Assert.Equal("row", server.AS_RowRequest("clientes", "row", 0, ref owner));
    }

    [Fact]
    public void ProviderMetadataComesFromTheServer()
    {
        LogIn("ana", "clave");
        int errorCount;
        object owner = "owner";
        server.AS_ApplyUpdates("metadata", "packet", -1, out errorCount, ref owner);
        // Contains, not Equal: the host's packet store is static, so providers written by other
        // tests in the same process may also be listed.
        Assert.Contains("metadata", ((string)server.AS_GetProviderNames()).Split(','));
        Assert.Equal("owner", server.AS_GetParams("metadata", ref owner));
    }

    [Fact]
    public void ProviderRequestsAndCommandsReachTheServer()
    {
        LogIn("ana", "clave");
        // A DBNull input reaches the host as a one-element array, so the length 1 comes back; an
        // array input goes through as it is.
        Assert.Equal(1, server.AS_DataRequest("clientes", DBNull.Value));
        Assert.Equal(2, server.AS_DataRequest("clientes", new object[] { "a", "b" }));

        object parameters = "", owner = "";
        server.AS_Execute("clientes", "delete", ref parameters, ref owner);
        Assert.Equal("delete", parameters);
    }

    [Fact]
    public void GenericSendsADBNullInputAsOneEmptyString()
    {
        LogIn("ana", "clave");
        // DBNull.Value is sent as an array holding one empty string, which the host echoes back.
        Assert.Equal(1, server.Generic(DBNull.Value, out dataOut));
        Assert.Equal(new object[] { "" }, dataOut);
    }

    [Fact]
    public void ServerCallsOfTheClient()
    {
        LogIn("ana", "clave");
        // The date comes from the host's clock on this same machine, so a window of one minute on
        // each side is enough.
        Assert.InRange(server.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        server.ActualizarSalidas("P01");
        server.BuscarPathProgramaArreglo(new object[] { "P01", "P02" }, "", "A", "ana", out dataOut);
        Assert.Equal(new object[] { "P01", "P02" }, dataOut);
        Assert.Equal(3, server.GenerarRMT(new object[] { 1, 2, 3 }));
        server.AsignaEmpresa(new object[] { "01" });
    }

    [Fact]
    public void EjecutarSQLReturnsTheServersResult()
    {
        LogIn("ana", "clave");
        Assert.Equal(1, server.EjecutarSQL(new object[] { "select 1" }, out dataOut, out error));
        Assert.Equal(new object[] { "select 1" }, dataOut);
        Assert.Equal("", error);
    }

    [Fact]
    public void AnInputThatIsNoArrayGivesItsTypeAndText()
    {
        LogIn("ana", "clave");
        COMException ex = Assert.Throws<COMException>(() => server.GenerarRMT("x"));
        // The message starts with the exception's type name, followed by two spaces.
        Assert.StartsWith("System.InvalidCastException  ", ex.Message);
    }

    [Fact]
    public void ADroppedConnectionIsRebuiltWithTheLastLogin()
    {
        LogIn("ana", "clave");
        // The new host has a new session with no logged-in user, so the call below succeeds only
        // if the client reconnects and logs in again as ana with clave.
        host.Close();
        host = AppServer.KNmRtisuWCF.Open(port);
        Assert.Equal(1, server.EjecutarSQL(new object[] { "select 1" }, out dataOut, out error));
        Assert.Equal(new object[] { "select 1" }, dataOut);
    }

    [Fact]
    public void DisposeClosesTheChannel()
    {
        LogIn("ana", "clave");
        server.Dispose();
        Assert.Throws<COMException>(() => server.BuscarFechaServidor());
    }

    [Fact]
    public void ALostServerGivesTheInactivityText()
    {
        LogIn("ana", "clave");
        host.Close();
        COMException ex = Assert.Throws<COMException>(() => server.BuscarFechaServidor());
        // With no host listening, the message ends with two spaces and the client's fixed
        // inactivity text.
        Assert.EndsWith("  El tiempo de inactividad ha sido superado, por favor ingrese nuevamente", ex.Message);
    }

    [Fact]
    public void ARefusedLoginIsNotReplayed()
    {
        Assert.Equal(1, server.ProgramLogin(new object[] { "ana", "" }, out dataOut, out error));
        host.Close();
        host = AppServer.KNmRtisuWCF.Open(port);
        // The call fails with the text of the refused login, not with the host's "Log in first"
        // fault.
        COMException ex = Assert.Throws<COMException>(() => server.EjecutarSQL(new object[] { "select 1" }, out dataOut, out error));
        Assert.Equal("User and password are required.", ex.Message);
    }
}
