/*
 * Runs KNmRNomc against KNmRNomcWCF hosted in-process. Each test gets a fresh host on a loopback
 * port and a bridge pointed at it, and most tests log in as "ana". They then check the values the
 * server computes from each call, such as joined provider strings, echoed arrays and counts. The
 * tests also pin down the bridge's conversions: null results become DBNull, DBNull inputs become
 * one empty string, and faults become COMException. They check recovery too: after RestartServer
 * drops the session, the bridge is expected to log in again with the last credentials, and a
 * timed-out update or statement surfaces as an exception rather than being resent.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using AppServer;
using Xunit;

namespace KNmRNomcBD.Tests
{
    /// <summary>
    /// Drives KNmRNomc as the desktop client does, against the stand-in application server
    /// hosted in-process on a free port of the test's own.
    /// </summary>
    public class KNmRNomcTests : IDisposable
    {
        readonly int port;
        ServiceHost host;
        readonly KNmRNomc bridge = new KNmRNomc();

        public KNmRNomcTests()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // Port 0 lets the operating system choose a free port. The listener is stopped so the
            // host can bind that port, and the number is kept so RestartServer can reopen on the
            // same address.
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            host = KNmRNomcWCF.Open(port);
            bridge.Set_Appserver("127.0.0.1", port.ToString());
        }

        public void Dispose()
        {
            // Abort tears the host down at once, without waiting for open sessions to close.
            host.Abort();
        }

        int Login(string user, out object dataOut, out string error)
        {
            // The password is fixed because the server only checks that the user is not empty, so
            // the user alone decides the outcome.
            return bridge.ProgramLogin(new object[] { user, "secret" }, out dataOut, out error);
        }

        object Login()
        {
            object dataOut;
            string error;
            // Asserting the login here makes a failure point at the login rather than at the call
            // under test.
            Assert.Equal(0, Login("ana", out dataOut, out error));
            return dataOut;
        }

        /// <summary>Drops every session as the server going away does, and serves again on the same address.</summary>
        void RestartServer()
        {
            // KNmRNomcWCF keeps one instance per session, so aborting loses this client's
            // loggedIn, company and providers. The reopened host starts each new session logged
            // out.
            host.Abort();
            host = KNmRNomcWCF.Open(port);
        }

        [Fact]
        public void ProgramLoginReturnsTheUser()
        {
            Assert.Equal(new object[] { "ana" }, (object[])Login());
        }

        [Fact]
        public void AsGetRecordsReturnsTheServersRecordsAndEmptiesParams()
        {
            Login();
            int recsOut;
            object param = "2024", ownerData = null;
            // The server joins the provider, Count 5, Options 0, CommandText and the Params
            // elements with colons. It also sends Params back as a one-element array holding that
            // same string, yet the bridge is expected to hand back an empty string.
            Assert.Equal("empleados:5:0:select:2024", bridge.AS_GetRecords("empleados", 5, out recsOut, 0, "select", ref param, ref ownerData));
            Assert.Equal(5, recsOut);
            Assert.Equal("", param);
        }

        [Fact]
        public void AsApplyUpdatesTurnsANullResultIntoDBNull()
        {
            Login();
            int errorCount;
            object ownerData = null;
            // The server returns null here, and the caller is expected to get DBNull.Value
            // instead.
            Assert.Equal(DBNull.Value, bridge.AS_ApplyUpdates("empleados", new byte[] { 1, 2 }, 0, out errorCount, ref ownerData));
            Assert.Equal(0, errorCount);

            // Under Mono the first call after the server goes away times out; a timed-out
            // update is not sent again, and the rebuilt session takes the next one.
            RestartServer();
            COMException ex = Assert.Throws<COMException>(() => bridge.AS_ApplyUpdates("empleados", new byte[] { 1, 2 }, 0, out errorCount, ref ownerData));
            Assert.StartsWith("System.TimeoutException", ex.Message);
            // This call succeeds without calling Login, and the new session starts logged out, so
            // the bridge must log in again by itself.
            Assert.Equal(DBNull.Value, bridge.AS_ApplyUpdates("empleados", new byte[] { 1, 2 }, 0, out errorCount, ref ownerData));
        }

        [Fact]
        public void AsDataRequestSendsTheData()
        {
            Login();
            // The array travels as one value, and the server's Text joins its elements with
            // commas: nomina:dato,3.
            Assert.Equal("nomina:dato,3", bridge.AS_DataRequest("nomina", new object[] { "dato", 3 }));
        }

        [Fact]
        public void AsGetProviderNamesListsTheProvidersNamed()
        {
            Login();
            object ownerData = null;
            bridge.AS_GetParams("empleados", ref ownerData);
            bridge.AS_DataRequest("nomina", new object[] { "dato" });
            // Providers are recorded per session in first-use order, so GetParams followed by
            // DataRequest gives empleados,nomina. AS_GetProviderNames adds nothing to the list.
            Assert.Equal("empleados,nomina", bridge.AS_GetProviderNames());
        }

        [Fact]
        public void AsGetParamsSendsOwnerData()
        {
            Login();
            object ownerData = "owner";
            Assert.Equal("nomina:owner", bridge.AS_GetParams("nomina", ref ownerData));
        }

        [Fact]
        public void AsRowRequestSendsTheRow()
        {
            Login();
            object ownerData = "owner";
            // The server renders the byte array with BitConverter, so { 9 } becomes 09.
            // RequestType 1 and the owner data follow it.
            Assert.Equal("nomina:09:1:owner", bridge.AS_RowRequest("nomina", new byte[] { 9 }, 1, ref ownerData));
        }

        [Fact]
        public void AsExecuteReturnsParamsAndOwnerData()
        {
            Login();
            object param = 7, ownerData = null;
            bridge.AS_Execute("nomina", "update", ref param, ref ownerData);
            // The server replaces Params with its joined string and sets OwnerData to the length
            // of "update", which is 6.
            Assert.Equal("nomina:update:7", param);
            Assert.Equal(6, ownerData);
        }

        [Fact]
        public void GenericReturnsTheServersOutput()
        {
            Login();
            object dataOut;
            // The server echoes pDataIN as pDataOUT and returns its length, 2.
            Assert.Equal(2, bridge.Generic(new object[] { "a", 1.5 }, out dataOut));
            Assert.Equal(new object[] { "a", 1.5 }, (object[])dataOut);
        }

        [Fact]
        public void BuscarFechaServidorReturnsTheServersClock()
        {
            Login();
            // A second of slack on each side covers the call's duration. The host is in-process,
            // so both sides read the same machine clock.
            DateTime before = DateTime.Now.AddSeconds(-1);
            Assert.InRange(bridge.BuscarFechaServidor(), before, DateTime.Now.AddSeconds(1));
        }

        [Fact]
        public void ActualizarSalidasReachesTheServer()
        {
            Login();
            // This void call's only trace is the server's console line. Console.Out is swapped for
            // a StringWriter and restored in finally, so later output is not captured.
            TextWriter console = Console.Out;
            StringWriter printed = new StringWriter();
            Console.SetOut(printed);
            try
            {
                bridge.ActualizarSalidas("NM001");
            }
            finally
            {
                Console.SetOut(console);
            }
            Assert.Contains("ActualizarSalidas(NM001)", printed.ToString());
        }

        [Fact]
        public void BuscarPathProgramaArregloReturnsAPathForEachProgram()
        {
            Login();
            object dataOut;
            bridge.BuscarPathProgramaArreglo(new object[] { "NM001", "NM002" }, "p=1", "A", "U01", out dataOut);
            // Each program becomes type/user/program?params, one path per element in input order.
            Assert.Equal(new object[] { "A/U01/NM001?p=1", "A/U01/NM002?p=1" }, (object[])dataOut);
        }

        [Fact]
        public void GenerarRMTReturnsTheServersCount()
        {
            Login();
            // The server returns the element count, 3.
            Assert.Equal(3, bridge.GenerarRMT(new object[] { "r1", "r2", "r3" }));
        }

        [Fact]
        public void AsignaEmpresaSetsTheSessionsCompany()
        {
            Login();
            object dataOut;
            string error;
            bridge.AsignaEmpresa(new object[] { "E01" });
            bridge.EjecutarSQL(new object[] { "select 1" }, out dataOut, out error);
            // The company is server state held per session. The second element of EjecutarSQL's
            // output shows what AsignaEmpresa stored in this session.
            Assert.Equal("E01", ((object[])dataOut)[1]);
        }

        [Fact]
        public void EjecutarSQLReturnsTheServersOutput()
        {
            Login();
            object dataOut;
            string error;
            Assert.Equal(0, bridge.EjecutarSQL(new object[] { "select 1" }, out dataOut, out error));
            Assert.Equal("select 1", ((object[])dataOut)[0]);

            // Under Mono the first call after the server goes away times out; a timed-out
            // statement is not run again, and the rebuilt session takes the next one.
            RestartServer();
            COMException ex = Assert.Throws<COMException>(() => bridge.EjecutarSQL(new object[] { "select 1" }, out dataOut, out error));
            Assert.StartsWith("System.TimeoutException", ex.Message);
            // This call returns 0 after the timed-out attempt, which shows the rebuilt session
            // logged in again as ana.
            Assert.Equal(0, bridge.EjecutarSQL(new object[] { "select 1" }, out dataOut, out error));
        }

        [Fact]
        public void DBNullInputBecomesOneEmptyString()
        {
            Login();
            object dataOut;
            // DBNull.Value is expected to arrive as { "" }. Generic therefore returns a length of
            // 1, and AS_DataRequest renders that array as an empty string, leaving nothing after
            // the colon.
            Assert.Equal(1, bridge.Generic(DBNull.Value, out dataOut));
            Assert.Equal(new object[] { "" }, (object[])dataOut);
            Assert.Equal("nomina:", bridge.AS_DataRequest("nomina", DBNull.Value));
        }

        [Fact]
        public void AsGetRecordsSendsNullCommandTextAsEmptyAndDBNullParamsAsOneElement()
        {
            Login();
            int recsOut;
            object param = DBNull.Value, ownerData = null;
            // A null CommandText arrives empty, and DBNull Params arrives as { "" }, which also
            // renders empty. The last two fields are therefore empty: empleados:5:0::.
            Assert.Equal("empleados:5:0::", bridge.AS_GetRecords("empleados", 5, out recsOut, 0, null, ref param, ref ownerData));
            Assert.Equal("", param);
        }

        [Fact]
        public void ProgramLoginReportsARejectionAndALostServer()
        {
            object dataOut;
            string error;
            // An empty user is rejected by the server, which returns 1 with its error text.
            Assert.Equal(1, Login("", out dataOut, out error));
            Assert.Equal("Login rejected: the user is empty", error);

            host.Abort();
            // When no server answers, the login is still expected to return 0, with dataOut set to
            // 0 and a non-empty error text.
            Assert.Equal(0, Login("ana", out dataOut, out error));
            Assert.Equal(0, dataOut);
            Assert.NotEmpty(error);
        }

        [Fact]
        public void AFaultReachesTheCallerAsCOMException()
        {
            object dataOut;
            // No login was made, so the server's FaultException message is expected unchanged as
            // the COMException message.
            COMException ex = Assert.Throws<COMException>(() => bridge.Generic(new object[] { "a" }, out dataOut));
            Assert.Equal("Generic: a login is needed first", ex.Message);
        }

        [Fact]
        public void ADroppedSessionIsRebuiltWithTheLastLogin()
        {
            Login();
            RestartServer();
            int recsOut;
            object param = "2024", ownerData = null, dataOut;
            // Getting the same result as before the restart shows that the bridge replayed the
            // last login on the new session.
            Assert.Equal("empleados:5:0:select:2024", bridge.AS_GetRecords("empleados", 5, out recsOut, 0, "select", ref param, ref ownerData));

            string error;
            // A failed login becomes the last login. After the next restart the bridge replays the
            // empty user, and the server's rejection text comes back as the COMException message.
            Assert.Equal(1, Login("", out dataOut, out error));
            RestartServer();
            COMException ex = Assert.Throws<COMException>(() => bridge.AS_GetRecords("empleados", 5, out recsOut, 0, "select", ref param, ref ownerData));
            Assert.Equal("Login rejected: the user is empty", ex.Message);
        }

        [Fact]
        public void DisposeClosesTheChannel()
        {
            Login();
            bridge.Dispose();
            object dataOut;
            // A call after Dispose is expected to fail with COMException rather than reach the
            // server.
            Assert.Throws<COMException>(() => bridge.Generic(new object[] { "a" }, out dataOut));
        }
    }
}
