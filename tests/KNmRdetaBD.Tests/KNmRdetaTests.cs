using System;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using AppServer;
using Xunit;

namespace KNmRdetaBD.Tests
{
    /// <summary>Opens the stand-in of the application server on a free loopback port.</summary>
    public class Server : IDisposable
    {
        public const string Name = "KNmRdeta";
        public readonly int Port;
        ServiceHost host;

        public Server()
        {
            // Port 0 lets the system pick a free port; the listener is stopped at once so the
            // service host can bind that same port.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            host = AppService.Open(Port, Name);
        }

        /// <summary>Closes the host and opens it again on the same port: open channels are lost.</summary>
        public void Restart()
        {
            // The new host knows no sessions, so every bridge's channel is lost, while records
            // stored through AS_ApplyUpdates remain in the static dictionary.
            host.Close();
            host = AppService.Open(Port, Name);
        }

        public KNmRdeta Connect()
        {
            KNmRdeta rdeta = new KNmRdeta();
            rdeta.Set_Appserver("localhost:" + Port, Name);
            return rdeta;
        }

        /// <summary>
        /// The 0 result is asserted here, so a failed sign-in fails the test that asked for the
        /// bridge rather than some later call.
        /// </summary>
        public KNmRdeta SignIn()
        {
            KNmRdeta rdeta = Connect();
            object output;
            string error;
            Assert.Equal(0, rdeta.ProgramLogin(new object[] { "ana", "secreto" }, out output, out error));
            return rdeta;
        }

        public void Dispose()
        {
            host.Close();
        }
    }

    public class KNmRdetaTests : IClassFixture<Server>
    {
        readonly Server server;

        public KNmRdetaTests(Server server)
        {
            this.server = server;
        }

        [Fact]
        public void SignIn()
        {
            using (KNmRdeta rdeta = server.Connect())
            {
                object output;
                string error;
                Assert.Equal(0, rdeta.ProgramLogin(new object[] { "ana", "secreto" }, out output, out error));
                // The output comes back as an object holding an object array whose first item is
                // the user name.
                Assert.Equal("ana", ((object[])output)[0]);
                Assert.Equal("", error);
                Assert.Equal(1, rdeta.ProgramLogin(new object[] { "ana", "" }, out output, out error));
                Assert.Contains("contraseña", error);
            }
        }

        [Fact]
        public void Generic()
        {
            using (KNmRdeta rdeta = server.SignIn())
            {
                object output;
                Assert.Equal(2, rdeta.Generic(new object[] { "hola", 42 }, out output));
                Assert.Equal(new object[] { "hola", 42 }, output);
                // DBNull.Value is expected to reach the server as a one-item array holding an
                // empty string, as the echoed output and the count of 1 show.
                Assert.Equal(1, rdeta.Generic(DBNull.Value, out output));
                Assert.Equal(new object[] { "" }, output);
            }
        }

        [Fact]
        public void BuscarFechaServidor()
        {
            using (KNmRdeta rdeta = server.SignIn())
            {
                Assert.InRange(rdeta.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            }
        }

        [Fact]
        public void ActualizarSalidasAsignaEmpresaAndGenerarRMT()
        {
            using (KNmRdeta rdeta = server.SignIn())
            {
                rdeta.ActualizarSalidas("PRG01");
                rdeta.AsignaEmpresa(new object[] { "EMP01" });
                Assert.Equal(3, rdeta.GenerarRMT(new object[] { "RMT01", 1, 2 }));
                Assert.Contains("ActualizarSalidas(PRG01)", AppService.Calls);
                Assert.Contains("AsignaEmpresa([EMP01])", AppService.Calls);
                Assert.Contains("GenerarRMT([RMT01, 1, 2])", AppService.Calls);
            }
        }

        [Fact]
        public void BuscarPathProgramaArreglo()
        {
            using (KNmRdeta rdeta = server.SignIn())
            {
                object output;
                rdeta.BuscarPathProgramaArreglo(new object[] { "NOMINA" }, "params", "A", "U01", out output);
                Assert.Equal(new object[] { "NOMINA", "params", "A", "U01" }, output);
            }
        }

        [Fact]
        public void EjecutarSQL()
        {
            using (KNmRdeta rdeta = server.SignIn())
            {
                object output;
                string error;
                Assert.Equal(0, rdeta.EjecutarSQL(new object[] { "SELECT 1", 7 }, out output, out error));
                Assert.Equal(new object[] { "SELECT 1", 7 }, output);
                Assert.Equal("", error);
                Assert.Equal(1, rdeta.EjecutarSQL(new object[] { "" }, out output, out error));
                Assert.Contains("sentencia", error);
            }
        }

        [Fact]
        public void ProcesarThenProgreso()
        {
            using (KNmRdeta rdeta = server.SignIn())
            {
                object output;
                string error;
                Assert.Equal(0, rdeta.Procesar(new object[] { "P1" }, out output, out error));
                Assert.Equal(new object[] { "P1" }, output);
                Assert.Equal(0, rdeta.Progreso(new object[] { "P1", 50 }, out output, out error));
                Assert.Equal(new object[] { "P1", 50 }, output);
                Assert.Equal("", error);
            }
        }

        [Fact]
        public void ProviderWritesAndReads()
        {
            using (KNmRdeta rdeta = server.SignIn())
            {
                object owner = null;
                int errors;
                Assert.Equal(DBNull.Value, rdeta.AS_ApplyUpdates("clientes", "c1", 0, out errors, ref owner));
                rdeta.AS_ApplyUpdates("clientes", "c2", 0, out errors, ref owner);
                Assert.Equal(0, errors);
                // Provider names cross as one string joined by '\n'; other tests add providers
                // too, so only presence is checked.
                Assert.Contains("clientes", ((string)rdeta.AS_GetProviderNames()).Split('\n'));
                object parameters = DBNull.Value;
                int records;
                // A Count of -1 takes every record, here both deltas in order, joined by '\n'.
                Assert.Equal("c1\nc2", rdeta.AS_GetRecords("clientes", -1, out records, 0, null, ref parameters, ref owner));
                Assert.Equal(2, records);
                // Params is expected back as an empty string whether DBNull went in, as here, or
                // an array, as in the next call.
                Assert.Equal("", parameters);
                parameters = new object[] { "p" };
                rdeta.AS_GetRecords("clientes", 1, out records, 0, "", ref parameters, ref owner);
                Assert.Equal("", parameters);
                Assert.Equal(2, rdeta.AS_GetParams("clientes", ref owner));
                Assert.Equal("c2", rdeta.AS_RowRequest("clientes", "c2", 0, ref owner));
                Assert.Equal("x\ny", rdeta.AS_DataRequest("clientes", new object[] { "x", "y" }));
                Assert.Equal("", rdeta.AS_DataRequest("clientes", DBNull.Value));
                rdeta.AS_Execute("clientes", "BORRAR", ref parameters, ref owner);
                // Params is now the empty string from the last call, so the logged line ends in ",
                // )".
                Assert.Contains("AS_Execute(clientes, BORRAR, )", AppService.Calls);
            }
        }

        [Fact]
        public void ServiceFaultsAndMissingChannelComeBackAsCOMException()
        {
            using (KNmRdeta rdeta = server.SignIn())
            {
                object owner = null;
                Assert.Contains("noexiste", Assert.Throws<COMException>(() => rdeta.AS_GetParams("noexiste", ref owner)).Message);
            }
            using (KNmRdeta rdeta = server.Connect())
            {
                object output;
                // A bridge that connected but never signed in is refused with a message naming
                // ProgramLogin.
                Assert.Contains("ProgramLogin", Assert.Throws<COMException>(() => rdeta.Generic(new object[] { "a" }, out output)).Message);
            }
            object unused;
            // Without Set_Appserver there is no channel, and the call still fails as a
            // COMException.
            Assert.Throws<COMException>(() => new KNmRdeta().Generic(new object[] { "a" }, out unused));
        }

        [Fact]
        public void DisposedBridgeFails()
        {
            KNmRdeta rdeta = server.SignIn();
            rdeta.Dispose();
            Assert.Throws<COMException>(() => rdeta.BuscarFechaServidor());
        }

        [Fact]
        public void DroppedChannelIsRebuiltAndSignInReplayed()
        {
            using (KNmRdeta rdeta = server.SignIn())
            {
                object output, owner = null, parameters = DBNull.Value;
                string error;
                int count;
                // The private field named channel is read by reflection, so renaming it breaks
                // this test; it is kept to check that the dropped channel ends up closed.
                IClientChannel dropped = (IClientChannel)typeof(KNmRdeta).GetField("channel", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(rdeta);
                server.Restart();
                // Each call after a restart must succeed even though the new host has no signed-in
                // session, so the bridge is expected to rebuild its channel and sign in again.
                Assert.Equal(0, rdeta.EjecutarSQL(new object[] { "SELECT 1" }, out output, out error));
                Assert.Equal(CommunicationState.Closed, dropped.State);
                server.Restart();
                Assert.Equal(0, rdeta.Progreso(new object[] { "P1" }, out output, out error));
                server.Restart();
                rdeta.AS_ApplyUpdates("reconexion", "r1", 0, out count, ref owner);
                server.Restart();
                Assert.Equal("r1", rdeta.AS_GetRecords("reconexion", -1, out count, 0, "", ref parameters, ref owner));
            }
        }

        [Fact]
        public void CallsThatDoNotReconnectReportInactivity()
        {
            // These calls are expected not to reconnect; after a restart each fails with a message
            // about inactivity.
            Action<KNmRdeta>[] calls =
            {
                rdeta => { object output; rdeta.Generic(new object[] { "a" }, out output); },
                rdeta => rdeta.BuscarFechaServidor(),
                rdeta => rdeta.AS_GetProviderNames(),
            };
            foreach (Action<KNmRdeta> call in calls)
            {
                // Each call gets a fresh signed-in bridge, because the restart leaves the previous
                // channel dead.
                using (KNmRdeta rdeta = server.SignIn())
                {
                    server.Restart();
                    Assert.Contains("inactividad", Assert.Throws<COMException>(() => call(rdeta)).Message);
                }
            }
        }

        [Fact]
        public void SignInAfterServerWentAwayReturnsTheErrorText()
        {
            using (KNmRdeta rdeta = server.SignIn())
            {
                server.Restart();
                object output;
                string error;
                // After a restart, sign-in is expected to return 0 with an output of 0 and a
                // non-empty error text rather than throw.
                Assert.Equal(0, rdeta.ProgramLogin(new object[] { "ana", "secreto" }, out output, out error));
                Assert.Equal(0, output);
                Assert.NotEmpty(error);
            }
        }
    }
}
