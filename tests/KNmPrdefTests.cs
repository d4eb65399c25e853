/*
 * Each test gets a new instance of this xUnit class, so each one has its own port, its own
 * in-process AppServerWCF host on that port and a new KNmPrdef pointed at it. The tests drive
 * KNmPrdef and check the values the server builds from their inputs. They also check how failures
 * reach the caller as COMException. Reiniciar replaces the host so that the client's session is
 * lost, which exercises reconnection. Tarde forces a client time-out by reaching into KNmPrdef's
 * private field com, and shows what the server still ran.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Text;
using System.Threading;
using AppServer;
using KNmPrdefBD;
using Xunit;

public class KNmPrdefTests : IDisposable
{
    /// <summary>
    /// The text the tests expect at the end of a COMException's message when a call times out or
    /// meets a restarted server.
    /// </summary>
    const string Inactividad = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
    /// <summary>
    /// Shared by all instances; Interlocked.Increment hands each instance the next number, so the
    /// first test gets port 18091, the next 18092, and so on.
    /// </summary>
    static int siguiente = 18090;
    readonly string port = Interlocked.Increment(ref siguiente).ToString();
    ServiceHost host;
    readonly KNmPrdef k = new KNmPrdef();
    /// <summary>
    /// owner starts as "o" and prms as null; the tests overwrite both through ref calls.
    /// </summary>
    object dataOut, owner = "o", prms;
    string error;
    int n;

    public KNmPrdefTests()
    {
        // The host must be listening before KNmPrdef is pointed at it.
        host = AppServerWCF.Abrir(port);
        k.Set_Appserver("localhost", port);
    }

    public void Dispose()
    {
        host.Abort();
    }

    int Login(string user)
    {
        return k.ProgramLogin(new object[] { user }, out dataOut, out error);
    }

    /// <summary>
    /// A new host on the same port has no session for the client, so the next call from k finds its
    /// earlier login gone.
    /// </summary>
    void Reiniciar()
    {
        host.Abort();
        host = AppServerWCF.Abrir(port);
    }

    // A server that writes its console line slowly, so it answers after the client's time-out.
    class Lento : StringWriter
    {
        /// <summary>
        /// Each server console line takes a second; AS_ApplyUpdates and EjecutarSQL write one
        /// before they return, so their reply arrives after Tarde's 200 ms time-out.
        /// </summary>
        public override void WriteLine(string value)
        {
            Thread.Sleep(1000);
            base.WriteLine(value);
        }
    }

    // Runs a call that times out on the client and returns what the server ran, once it is done.
    string Tarde(Action llamada)
    {
        ((IContextChannel)typeof(KNmPrdef).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(k)).OperationTimeout = TimeSpan.FromMilliseconds(200);
        // Console.SetOut is process-wide and the in-process server writes through it, so the old
        // writer is restored in finally even when the assert fails.
        var consola = Console.Out;
        var lento = new Lento();
        Console.SetOut(lento);
        try
        {
            // The two-second wait lets the slow server finish its one-second line, so lento holds
            // it before ToString; one line in the result shows the call reached the server only
            // once.
            Assert.EndsWith(Inactividad, Assert.Throws<COMException>(llamada).Message);
            Thread.Sleep(2000);
        }
        finally
        {
            Console.SetOut(consola);
        }
        return lento.ToString();
    }

    static string Texto(object packet)
    {
        return Encoding.UTF8.GetString((byte[])packet);
    }

    [Fact]
    public void CallBeforeSetAppserverIsComExceptionNamingNullReference()
    {
        // No Set_Appserver call here, so this instance has no connection when it makes its call.
        var ex = Assert.Throws<COMException>(() => new KNmPrdef().BuscarFechaServidor());
        Assert.Contains("System.NullReferenceException", ex.Message);
    }

    [Fact]
    public void ProgramLoginReturnsServerCodeDataAndText()
    {
        Assert.Equal(1, Login(""));
        Assert.Equal("Usuario vacío: acceso denegado", error);
        Assert.Equal(0, Login("ana"));
        Assert.Equal("ana", ((object[])dataOut)[0]);
        // With the host gone, the test expects ProgramLogin still to return 0 and put 0 in
        // dataOut, with a non-empty error, rather than throw.
        host.Abort();
        Assert.Equal(0, Login("ana"));
        Assert.Equal(0, dataOut);
        Assert.NotEmpty(error);
    }

    [Fact]
    public void ReadRecordsSendsCommandAndParams()
    {
        Login("ana");
        prms = new object[] { "a", 2 };
        // The server joins the provider, the command, the params and the empty company with "|";
        // RecsOut is the params' length, 2, and prms comes back as "".
        Assert.Equal("q|select|a,2|", Texto(k.AS_GetRecords("q", -1, out n, 0, "select", ref prms, ref owner)));
        Assert.Equal(2, n);
        Assert.Equal("", prms);
        prms = DBNull.Value;
        // DBNull.Value reaches the server as a one-item array whose item prints empty, so RecsOut
        // is 1 and a null command gives "q|||".
        Assert.Equal("q|||", Texto(k.AS_GetRecords("q", -1, out n, 0, null, ref prms, ref owner)));
        Assert.Equal(1, n);
        Assert.Equal("fila", Texto(k.AS_RowRequest("q", Encoding.UTF8.GetBytes("fila"), 3, ref owner)));
        Assert.Equal(3, owner);
    }

    [Fact]
    public void ApplyUpdatesReturnsErrorsOrDBNull()
    {
        Login("ana");
        var delta = new byte[] { 1, 0, 0 };
        // Two zero bytes in {1, 0, 0} make ErrorCount 2 and OwnerData the length 3, and the delta
        // itself comes back.
        Assert.Equal(delta, k.AS_ApplyUpdates("q", delta, -1, out n, ref owner));
        Assert.Equal(2, n);
        Assert.Equal(3, owner);
        // With no zero byte the server returns null, which the test expects to arrive as
        // DBNull.Value.
        Assert.Equal(DBNull.Value, k.AS_ApplyUpdates("q", new byte[] { 1 }, -1, out n, ref owner));
        Assert.Equal(0, n);
        Assert.Equal("AS_ApplyUpdates q por ana" + Environment.NewLine, Tarde(() => k.AS_ApplyUpdates("q", delta, -1, out n, ref owner)));
    }

    [Fact]
    public void ProviderNamesAndParamsComeBack()
    {
        Login("ana");
        // "q1:" ends empty because no company has been set; OwnerData becomes the session user.
        Assert.Equal("q1:", k.AS_GetParams("q1", ref owner));
        Assert.Equal("ana", owner);
        k.AS_GetParams("q2", ref owner);
        // Names are kept per session in first-use order, without duplicates.
        Assert.Equal("q1,q2", k.AS_GetProviderNames());
    }

    [Fact]
    public void DataRequestAndGenericTakeDBNullAndCastBeforeTheTry()
    {
        Login("ana");
        Assert.Equal("q:a,2", k.AS_DataRequest("q", new object[] { "a", 2 }));
        // DBNull.Value becomes a one-item array holding "", as Generic's reversed output on the
        // next lines shows.
        Assert.Equal("q:", k.AS_DataRequest("q", DBNull.Value));
        Assert.Equal(2, k.Generic(new object[] { "a", 2 }, out dataOut));
        Assert.Equal(new object[] { 2, "a" }, dataOut);
        Assert.Equal(1, k.Generic(DBNull.Value, out dataOut));
        Assert.Equal(new object[] { "" }, dataOut);
        // A plain string, not an array, gives a bare InvalidCastException here, not a
        // COMException.
        Assert.Throws<InvalidCastException>(() => k.AS_DataRequest("q", "x"));
        Assert.Throws<InvalidCastException>(() => k.Generic("x", out dataOut));
    }

    [Fact]
    public void ExecuteReturnsParamsAndOwnerData()
    {
        Login("ana");
        prms = "p";
        k.AS_Execute("q", "borrar", ref prms, ref owner);
        Assert.Equal("borrar(p)", prms);
        Assert.Equal("ana", owner);
    }

    [Fact]
    public void ProgramCallsReachTheServer()
    {
        var consola = Console.Out;
        var salida = new StringWriter();
        Console.SetOut(salida);
        try
        {
            Login("ana");
            // BuscarFechaServidor must give the server's clock, here the same machine's, within
            // one minute.
            Assert.True((DateTime.Now - k.BuscarFechaServidor()).Duration() < TimeSpan.FromMinutes(1));
            k.ActualizarSalidas("NM001");
            k.AsignaEmpresa(new object[] { "EMP01" });
            Assert.Equal(2, k.GenerarRMT(new object[] { "r1", "r2" }));
            k.BuscarPathProgramaArreglo(new object[] { "P1", "P2" }, "?v", "A", "ana", out dataOut);
            Assert.Equal(new object[] { "A/ana/P1?v", "A/ana/P2?v" }, dataOut);
            // The statement is empty, so error is "Sentencia vacía"; the one value 7 comes back as
            // "EMP01:7" because AsignaEmpresa set EMP01.
            Assert.Equal(1, k.EjecutarSQL(new object[] { "", 7 }, out dataOut, out error));
            Assert.Equal(new object[] { "EMP01:7" }, dataOut);
            Assert.Equal("Sentencia vacía", error);
        }
        finally
        {
            Console.SetOut(consola);
        }
        Assert.Contains("ActualizarSalidas NM001 por ana", salida.ToString());
        Assert.Contains("AsignaEmpresa EMP01 para ana", salida.ToString());
        Assert.Equal("EjecutarSQL insert por ana" + Environment.NewLine, Tarde(() => k.EjecutarSQL(new object[] { "insert", 7 }, out dataOut, out error)));
    }

    [Fact]
    public void WrongTypeInsideTheTryIsComExceptionNamingInvalidCast()
    {
        // Unlike AS_DataRequest and Generic above, these wrong types come back wrapped in a
        // COMException whose message starts with the exception's type name.
        Assert.StartsWith("System.InvalidCastException", Assert.Throws<COMException>(() => k.GenerarRMT("x")).Message);
        Assert.StartsWith("System.InvalidCastException", Assert.Throws<COMException>(() => k.BuscarPathProgramaArreglo("x", "", "", "", out dataOut)).Message);
    }

    [Fact]
    public void ServerFaultIsComExceptionWithItsMessage()
    {
        // Without a login the server sends a fault; the message must not carry WCF type names.
        var ex = Assert.Throws<COMException>(() => k.AS_GetProviderNames());
        Assert.DoesNotContain("System.ServiceModel", ex.Message);
    }

    [Fact]
    public void ReconnectReplaysLoginAndRetries()
    {
        Login("ana");
        Reiniciar();
        prms = "p";
        // After a restart the test expects the client to log in again by itself and retry, so the
        // records come back.
        Assert.Equal("q|c|p|", Texto(k.AS_GetRecords("q", -1, out n, 0, "c", ref prms, ref owner)));
        Reiniciar();
        // EjecutarSQL and Generic instead fail once with the inactivity text, and the next call
        // succeeds.
        Assert.EndsWith(Inactividad, Assert.Throws<COMException>(() => k.EjecutarSQL(new object[] { "s", 7 }, out dataOut, out error)).Message);
        Assert.Equal(1, k.EjecutarSQL(new object[] { "s", 7 }, out dataOut, out error));
        Reiniciar();
        Assert.EndsWith(Inactividad, Assert.Throws<COMException>(() => k.Generic(new object[] { "a" }, out dataOut)).Message);
        Reiniciar();
        // AS_Execute after a restart is expected only to throw a COMException.
        Assert.Throws<COMException>(() => k.AS_Execute("q", "c", ref prms, ref owner));
    }

    [Fact]
    public void ReplayedRefusedLoginThrowsServerText()
    {
        Login("");
        Reiniciar();
        prms = "p";
        // The replayed login is refused for the empty user, and the server's refusal text becomes
        // the whole message.
        var ex = Assert.Throws<COMException>(() => k.AS_GetRecords("q", -1, out n, 0, "c", ref prms, ref owner));
        Assert.Equal("Usuario vacío: acceso denegado", ex.Message);
    }

    [Fact]
    public void DisposeOnFaultedChannelDoesNotThrow()
    {
        Login("ana");
        // Mono's channel does not fault by itself when its connection drops: fault its inner channel.
        var proxy = RemotingServices.GetRealProxy(typeof(KNmPrdef).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(k));
        var channel = proxy.GetType().GetField("channel", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(proxy);
        typeof(CommunicationObject).GetMethod("Fault", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(channel, null);
        // Passes only if Dispose returns without throwing on the faulted channel.
        k.Dispose();
    }
}
