/*
 * Runs the KSoInter client against the KSoInterWCF host in the same process over loopback net.tcp.
 * xUnit builds a new instance for each test, so each test gets its own free port, its own host
 * with user ADMIN, password clave and providers EMPLEADOS and NOMINA, and its own client pointed
 * at that host. Most tests call Entrar first, because the server refuses every call except
 * ProgramLogin until the session has logged in. Demorar makes the next call time out. Dispose
 * undoes all of this, including the console redirection.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using Xunit;

namespace KSoInterBD.Tests
{
    /// <summary>
    /// Pruebas de KSoInter contra el servidor sustituto de stubs/KSoInterWCF
    /// </summary>
    public class KSoInterTests : IDisposable
    {
        /// <summary>
        /// Kept for the whole test so ConexionCaida_ReconectaYRepiteLaLlamada can reopen the host
        /// on the same port.
        /// </summary>
        private readonly int l_puerto;
        private ServiceHost l_host;
        private readonly KSoInter l_kso = new KSoInter();
        /// <summary>
        /// Console is shared by the whole process, and the host writes every call to it, so the
        /// original writer is saved here for Dispose to put back.
        /// </summary>
        private readonly TextWriter l_consola = Console.Out;

        public KSoInterTests()
        {
            // Port 0 makes the OS choose a free loopback port. The listener is stopped at once so
            // the host can bind that port.
            TcpListener l_libre = new TcpListener(IPAddress.Loopback, 0);
            l_libre.Start();
            l_puerto = ((IPEndPoint)l_libre.LocalEndpoint).Port;
            l_libre.Stop();
            l_host = KSoInterWCF.KSoInterWCF.Abrir(l_puerto, "ADMIN", "clave", new[] { "EMPLEADOS", "NOMINA" });
            l_kso.Set_Appserver("localhost", l_puerto.ToString());
        }

        public void Dispose()
        {
            l_kso.Dispose();
            // Abort drops the host without waiting for open sessions to close gracefully.
            l_host.Abort();
            Console.SetOut(l_consola);
        }

        /// <summary>
        /// Salida de consola que demora cada llamada del servidor sustituto un segundo
        /// </summary>
        private class SalidaLenta : StringWriter
        {
            /// <summary>
            /// The host writes one line per call with this overload before it runs its session
            /// check and replies, so every call stalls for one second and prints nothing.
            /// </summary>
            public override void WriteLine(string value)
            {
                System.Threading.Thread.Sleep(1000);
            }
        }

        /// <summary>
        /// La siguiente llamada llega al servidor y vence el plazo del canal antes de la respuesta
        /// </summary>
        private void Demorar()
        {
            // With the slow writer in place, the client's private channel field "com" is read by
            // reflection and its timeout cut to 300 ms. The call then reaches the server but
            // outlasts the client's 1000 ms wait.
            Console.SetOut(new SalidaLenta());
            ((IContextChannel)typeof(KSoInter).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(l_kso)).OperationTimeout = TimeSpan.FromMilliseconds(300);
        }

        private int Login(string pClave, out Object pDataOUT, out String pStError)
        {
            return l_kso.ProgramLogin(new object[] { "ADMIN", pClave }, out pDataOUT, out pStError);
        }

        private void Entrar()
        {
            Object l_data_out;
            String l_error;
            // A result of 0 means the credentials matched the ones given to Abrir.
            Assert.Equal(0, Login("clave", out l_data_out, out l_error));
        }

        [Fact]
        public void ProgramLogin_DevuelveUsuarioOError()
        {
            Object l_data_out;
            String l_error;
            Assert.Equal(1, Login("mala", out l_data_out, out l_error));
            Assert.Equal("Usuario o clave incorrectos", l_error);
            Assert.Equal(0, Login("clave", out l_data_out, out l_error));
            Assert.Equal(new object[] { "ADMIN" }, l_data_out);
            Assert.Equal("", l_error);
            Demorar();
            // When ProgramLogin times out it is expected to return 1, whereas the other timed-out
            // calls in these tests are expected to throw.
            Assert.Equal(1, Login("clave", out l_data_out, out l_error));
        }

        [Fact]
        public void SinLogin_DevuelveComExceptionDelServidor()
        {
            // The server's FaultException text is expected to arrive unchanged as the message of a
            // COMException.
            Assert.Equal("Sesion no iniciada", Assert.Throws<COMException>(() => l_kso.AS_GetProviderNames()).Message);
        }

        [Fact]
        public void AsignaEmpresa_Generic_DevuelveEmpresaYDatos()
        {
            Entrar();
            l_kso.AsignaEmpresa(new object[] { "01" });
            Object l_data_out;
            Assert.Equal(2, l_kso.Generic(new object[] { "a", "b" }, out l_data_out));
            Assert.Equal(new object[] { "01", "a", "b" }, l_data_out);
            // DBNull.Value is expected to count as one item and to come back as an empty string
            // after the company code.
            Assert.Equal(1, l_kso.Generic(DBNull.Value, out l_data_out));
            Assert.Equal(new object[] { "01", "" }, l_data_out);
        }

        [Fact]
        public void BuscarFechaServidor_DevuelveFechaActual()
        {
            Entrar();
            // The server returns its DateTime.Now on this same machine, so one minute either way
            // is ample.
            Assert.InRange(l_kso.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void EjecutarSQL_DevuelveResultado()
        {
            Entrar();
            Object l_data_out;
            String l_error;
            Assert.Equal(1, l_kso.EjecutarSQL(new object[] { "SELECT 1" }, out l_data_out, out l_error));
            // AsignaEmpresa was never called, so the company code that the server puts first is
            // still "".
            Assert.Equal(new object[] { "", "SELECT 1" }, l_data_out);
            Assert.Equal("", l_error);
            Demorar();
            // The timeout is expected to surface as a COMException whose message starts with the
            // name of the exception type.
            Assert.StartsWith("System.TimeoutException", Assert.Throws<COMException>(() => l_kso.EjecutarSQL(new object[] { "UPDATE" }, out l_data_out, out l_error)).Message);
        }

        [Fact]
        public void BuscarPathProgramaArreglo_DevuelveProgramasYParametros()
        {
            Entrar();
            Object l_data_out;
            l_kso.BuscarPathProgramaArreglo(new object[] { "NM001", "NM002" }, "p", "A", "U1", out l_data_out);
            // The expected order is the company code, then the programs, then the parameters, the
            // user type and the user code.
            Assert.Equal(new object[] { "", "NM001", "NM002", "p", "A", "U1" }, l_data_out);
        }

        [Fact]
        public void GenerarRMT_DevuelveCantidad()
        {
            Entrar();
            // The server returns the number of items it received.
            Assert.Equal(3, l_kso.GenerarRMT(new object[] { "a", "b", "c" }));
        }

        [Fact]
        public void ActualizarSalidas_LlegaAlServidor()
        {
            Entrar();
            StringWriter l_salida = new StringWriter();
            TextWriter l_consola = Console.Out;
            Console.SetOut(l_salida);
            try
            {
                l_kso.ActualizarSalidas("NM001");
            }
            finally
            {
                // The console is restored in finally, so a throwing call cannot leave the output
                // captured.
                Console.SetOut(l_consola);
            }
            Assert.Contains("ActualizarSalidas NM001", l_salida.ToString());
        }

        [Fact]
        public void AS_GetProviderNames_DevuelveProveedores()
        {
            Entrar();
            Assert.Equal("EMPLEADOS,NOMINA", l_kso.AS_GetProviderNames());
        }

        [Fact]
        public void AS_GetRecords_EnviaParametrosComoArreglo()
        {
            Entrar();
            int l_recs;
            Object l_params = new object[] { "a", "b" }, l_owner = "o";
            // The server's echo joins the array parameters with commas. A null CommandText
            // converts to "", which leaves the double space. RecsOut is the length of the received
            // array, 2 here.
            Assert.Equal("AS_GetRecords EMPLEADOS -1 0  a,b o", l_kso.AS_GetRecords("EMPLEADOS", -1, out l_recs, 0, null, ref l_params, ref l_owner));
            Assert.Equal(2, l_recs);
            // The ref Params is expected to come back as "", even though the server does not
            // assign it.
            Assert.Equal("", l_params);
            l_params = DBNull.Value;
            // DBNull.Value parameters are expected to arrive as a one-element array whose text is
            // empty, which gives RecsOut 1 and nothing between SELECT and o.
            Assert.Equal("AS_GetRecords EMPLEADOS -1 0 SELECT  o", l_kso.AS_GetRecords("EMPLEADOS", -1, out l_recs, 0, "SELECT", ref l_params, ref l_owner));
            Assert.Equal(1, l_recs);
        }

        [Fact]
        public void AS_ApplyUpdates_NuloDevuelveDBNull()
        {
            Entrar();
            int l_errores;
            Object l_owner = "o";
            // The server returns null here, and the client is expected to turn it into
            // DBNull.Value.
            Assert.Equal(DBNull.Value, l_kso.AS_ApplyUpdates("NOMINA", "delta", 0, out l_errores, ref l_owner));
            Assert.Equal(0, l_errores);
            Demorar();
            Assert.StartsWith("System.TimeoutException", Assert.Throws<COMException>(() => l_kso.AS_ApplyUpdates("NOMINA", "delta", 0, out l_errores, ref l_owner)).Message);
        }

        [Fact]
        public void AS_GetParams_DataRequest_RowRequest_Execute_DevuelvenRespuesta()
        {
            Entrar();
            Object l_owner = "o", l_params = "p";
            Assert.Equal("AS_GetParams NOMINA o", l_kso.AS_GetParams("NOMINA", ref l_owner));
            Assert.Equal("AS_DataRequest NOMINA a,b", l_kso.AS_DataRequest("NOMINA", new object[] { "a", "b" }));
            // A DBNull.Value Data shows up as empty text after the provider name.
            Assert.Equal("AS_DataRequest NOMINA ", l_kso.AS_DataRequest("NOMINA", DBNull.Value));
            Assert.Equal("AS_RowRequest NOMINA fila 1 o", l_kso.AS_RowRequest("NOMINA", "fila", 1, ref l_owner));
            l_kso.AS_Execute("NOMINA", "CMD", ref l_params, ref l_owner);
            // The server assigns its echo line to the ref Params of AS_Execute.
            Assert.Equal("AS_Execute NOMINA CMD p o", l_params);
        }

        [Fact]
        public void ProveedorDesconocido_DevuelveComException()
        {
            Entrar();
            Object l_owner = "o";
            // Only EMPLEADOS and NOMINA were registered, so OTRO fails the provider check.
            Assert.Equal("Proveedor desconocido: OTRO", Assert.Throws<COMException>(() => l_kso.AS_GetParams("OTRO", ref l_owner)).Message);
        }

        [Fact]
        public void ConexionCaida_ReconectaYRepiteLaLlamada()
        {
            Entrar();
            l_host.Abort();
            // The new host starts with no session, and a fresh session has no logged-in user. The
            // success expected below therefore needs the client to reconnect, log in again and
            // then repeat the call.
            l_host = KSoInterWCF.KSoInterWCF.Abrir(l_puerto, "ADMIN", "clave", new[] { "EMPLEADOS", "NOMINA" });
            int l_recs;
            Object l_params = "x", l_owner = "o";
            Assert.Equal("AS_GetRecords EMPLEADOS 1 0 SELECT x o", l_kso.AS_GetRecords("EMPLEADOS", 1, out l_recs, 0, "SELECT", ref l_params, ref l_owner));
        }

        [Fact]
        public void Dispose_CierraLaConexion()
        {
            Entrar();
            l_kso.Dispose();
            // Calls made after Dispose are expected to raise a COMException.
            Assert.Throws<COMException>(() => l_kso.BuscarFechaServidor());
        }
    }
}
