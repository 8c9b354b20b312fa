/*
 * Tests KNmParss end to end against an AppService hosted in this process on a free loopback port,
 * using clients pointed there with Set_Appserver. Calls pass COM-style arguments (object arrays,
 * DBNull, ref objects), and the assertions fix how KNmParss converts them and how faults,
 * timeouts, lost sessions and disposal reach the caller. AppService keeps providers in a static
 * dictionary, so providers written by one test stay visible to later ones, while user and company
 * live only as long as a session.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Threading;
using KNmParssBD;
using Xunit;

namespace KNmParssBD.Tests
{
    /// <summary>
    /// Each test goes through KNmParss as the COM caller does, against the stand-in server hosted
    /// in this process on a free loopback port.
    /// </summary>
    public class KNmParssTests : IDisposable
    {
        readonly int port;
        ServiceHost host;

        public KNmParssTests()
        {
            // Port 0 lets the operating system choose a free port; the listener is stopped only to
            // release it for the service host.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            host = AppServer.AppService.Start(port);
        }

        public void Dispose()
        {
            // xUnit calls Dispose after each test, and Abort drops the host at once without
            // waiting for open sessions.
            host.Abort();
        }

        KNmParss Open()
        {
            KNmParss server = new KNmParss();
            server.Set_Appserver("127.0.0.1", port.ToString());
            return server;
        }

        /// <summary>
        /// Asserting a successful login means every later call runs in a session whose user is set,
        /// which the echoed outputs depend on.
        /// </summary>
        KNmParss Connect(string user)
        {
            KNmParss server = Open();
            object dataOut;
            string error;
            Assert.Equal(0, server.ProgramLogin(new object[] { user }, out dataOut, out error));
            return server;
        }

        [Fact]
        public void ProgramLogin_answers_the_server_data_or_its_error()
        {
            KNmParss server = Open();
            object dataOut;
            string error;
            Assert.Equal(0, server.ProgramLogin(new object[] { "ana" }, out dataOut, out error));
            Assert.Equal("ana", ((object[])dataOut)[0]);
            Assert.Equal(1, server.ProgramLogin(new object[] { "" }, out dataOut, out error));
            Assert.Equal("No user given", error);
        }

        [Fact]
        public void ApplyUpdates_then_GetRecords_reads_back_what_was_written()
        {
            KNmParss server = Connect("ana");
            int errorCount;
            object ownerData = null;
            // AppService returns null here; the test expects the caller to receive DBNull.Value
            // instead.
            Assert.Equal(DBNull.Value, server.AS_ApplyUpdates("Clientes", "Ana", 0, out errorCount, ref ownerData));
            server.AS_ApplyUpdates("Clientes", "Luis", 0, out errorCount, ref ownerData);
            int recsOut;
            object param = DBNull.Value;
            // Count -1 is not above zero, so no limit applies and both stored values come back as
            // "[Ana, Luis]".
            Assert.Equal("[Ana, Luis]", server.AS_GetRecords("Clientes", -1, out recsOut, 0, null, ref param, ref ownerData));
            Assert.Equal(2, recsOut);
            // Params comes back as an empty string both when DBNull was passed and, below, when an
            // array was.
            Assert.Equal("", param);
            param = new object[] { "p" };
            server.AS_GetRecords("Clientes", 1, out recsOut, 0, "q", ref param, ref ownerData);
            Assert.Equal(1, recsOut);
            Assert.Equal("", param);

            // The server is held past the channel's timeout: the delta it then applies is not sent again.
            ((IContextChannel)typeof(KNmParss).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance)
                .GetValue(server)).OperationTimeout = TimeSpan.FromSeconds(1);
            // AppService locks this static store around every read and write, so holding its lock
            // stalls the server's AS_ApplyUpdates.
            object providers = typeof(AppServer.AppService).GetField("providers", BindingFlags.NonPublic | BindingFlags.Static)
                .GetValue(null);
            ManualResetEventSlim held = new ManualResetEventSlim();
            // held is set only once the lock is taken, so the call below surely blocks; the
            // 2-second hold outlasts the 1-second timeout.
            Thread stall = new Thread(() => { lock (providers) { held.Set(); Thread.Sleep(2000); } });
            stall.Start();
            held.Wait();
            Assert.Throws<COMException>(() => server.AS_ApplyUpdates("Clientes", "Eva", 0, out errorCount, ref ownerData));
            stall.Join();
            // A new connection reads the store; exactly one "Eva" shows the timed-out call was
            // applied once and not resent.
            Assert.Equal("[Ana, Luis, Eva]", Connect("ana").AS_GetRecords("Clientes", -1, out recsOut, 0, null, ref param, ref ownerData));
        }

        [Fact]
        public void Other_provider_calls_answer_from_what_was_sent()
        {
            KNmParss server = Connect("ana");
            int errorCount;
            object ownerData = null;
            server.AS_ApplyUpdates("Pedidos", 7, 0, out errorCount, ref ownerData);
            // Contains, not equality, since the static store may also hold other tests' providers.
            Assert.Contains("Pedidos", (string)server.AS_GetProviderNames());
            // The stored values come back formatted, and OwnerData is set to the session user.
            Assert.Equal("[7]", server.AS_GetParams("Pedidos", ref ownerData));
            Assert.Equal("ana", ownerData);
            Assert.Equal("fila", server.AS_RowRequest("Pedidos", "fila", 1, ref ownerData));
            // DBNull reaches AS_DataRequest as an empty array, which AppService formats as "[]".
            Assert.Equal("[]", server.AS_DataRequest("Pedidos", DBNull.Value));
            Assert.Equal("[a, b]", server.AS_DataRequest("Pedidos", new object[] { "a", "b" }));
            object param = 5;
            ownerData = null;
            server.AS_Execute("Pedidos", "run", ref param, ref ownerData);
            Assert.Equal("run 5", param);
            Assert.Equal("ana", ownerData);
        }

        [Fact]
        public void BuscarFechaServidor_is_the_server_time()
        {
            Assert.InRange(Connect("ana").BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void Session_calls_bring_back_what_was_sent_with_user_and_company()
        {
            KNmParss server = Connect("ana");
            // The company is kept in this session's AppService instance, so only this client's
            // calls see "E1".
            server.AsignaEmpresa(new object[] { "E1" });
            object dataOut;
            string error;
            Assert.Equal(1, server.Generic(new object[] { "g" }, out dataOut));
            Assert.Equal(new object[] { "ana", "E1", "g" }, dataOut);
            // Here DBNull arrives as a one-item array holding an empty string, unlike
            // AS_DataRequest above, where it became an empty array.
            server.Generic(DBNull.Value, out dataOut);
            Assert.Equal(new object[] { "ana", "E1", "" }, dataOut);
            Assert.Equal(0, server.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
            Assert.Equal(new object[] { "ana", "E1", "SELECT 1" }, dataOut);
            Assert.Equal(1, server.Localizacion(new object[] { "" }, out dataOut, out error));
            Assert.Equal("No location given", error);
            Assert.Equal(2, server.GenerarRMT(new object[] { "r", 1 }));
            server.BuscarPathProgramaArreglo(new object[] { "P1" }, "x", "T", "U", out dataOut);
            Assert.Equal(new object[] { "ana", "E1", "P1", "x", "T", "U" }, dataOut);
            server.ActualizarSalidas("P1");
        }

        [Fact]
        public void Server_fault_reaches_the_caller_as_COMException_without_retry()
        {
            KNmParss server = Connect("ana");
            int recsOut;
            object param = DBNull.Value;
            object ownerData = null;
            // A retry would let the fault escape unwrapped, so the exact COMException shows none ran.
            COMException ex = Assert.Throws<COMException>(() =>
                server.AS_GetRecords("Nada", 0, out recsOut, 0, "", ref param, ref ownerData));
            // "Nada" was never written, so AppService raises a FaultException whose text ends up
            // in the COMException message.
            Assert.Contains("Unknown provider: Nada", ex.Message);
        }

        [Fact]
        public void Lost_session_reconnects_and_logs_in_again_only_where_the_member_retries()
        {
            KNmParss retrying = Connect("ana");
            KNmParss plain = Connect("luis");
            // Restarting the host on the same port drops both sessions and their users; the
            // provider store survives because it is static.
            host.Abort();
            host = AppServer.AppService.Start(port);
            object dataOut;
            string error;
            // The first output item being "ana" shows the new session was logged in again with the
            // first login's data.
            Assert.Equal(0, retrying.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
            Assert.Equal("ana", ((object[])dataOut)[0]);
            // Generic gets no reconnect, so the lost session surfaces as a COMException with this
            // message.
            COMException ex = Assert.Throws<COMException>(() => plain.Generic(new object[] { "g" }, out dataOut));
            Assert.Contains("El tiempo de inactividad ha sido superado", ex.Message);
        }

        [Fact]
        public void Input_that_is_not_an_array_fails_where_the_member_casts_it()
        {
            KNmParss server = Connect("ana");
            object dataOut;
            string error;
            // A plain string as Data fails with an unwrapped InvalidCastException, while the same
            // input to EjecutarSQL comes back as a COMException.
            Assert.Throws<InvalidCastException>(() => server.AS_DataRequest("Pedidos", "x"));
            Assert.Throws<COMException>(() => server.EjecutarSQL("x", out dataOut, out error));
        }

        [Fact]
        public void Dispose_closes_the_channel()
        {
            KNmParss server = Connect("ana");
            server.Dispose();
            COMException ex = Assert.Throws<COMException>(() => server.BuscarFechaServidor());
            Assert.Contains("ObjectDisposedException", ex.Message);
        }
    }
}
