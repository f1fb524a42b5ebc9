using System;
using System.IO;
using System.Runtime.InteropServices;
using System.ServiceModel;
using Xunit;

namespace AppServerClient.Tests{
        /// <summary>
        /// Drives AppServerComWrapper as the COM client does, against the stand-in server opened
        /// on 127.0.0.1 and the port in APPSERVER_TEST_PORT. The tests share that port, so they
        /// stay in this one class and run one at a time.
        /// </summary>
        public class AppServerComWrapperTests : IDisposable
        {
            const string Host = "127.0.0.1";
            /// <summary>
            /// If the variable is unset, the port is 8731. It stays a string because Start and
            /// Set_Appserver both take strings.
            /// </summary>
            static readonly string Puerto = Environment.GetEnvironmentVariable("APPSERVER_TEST_PORT") ?? "8731";
            /// <summary>
            /// This is the tail of the COMException text after a lost session. Tests prepend the
            /// exception type name and compare the whole message.
            /// </summary>
            const string Inactividad = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

            ServiceHost         servidor = AppServer.AppServerService.Start(Host, Puerto, "admin", "secreto");
            AppServerComWrapper cliente  = new AppServerComWrapper();
            StringWriter        consola  = new StringWriter();

            public AppServerComWrapperTests()
            {
                Console.SetOut(TextWriter.Synchronized(consola));
            }

            public void Dispose()
            {
                // Abort drops open sessions at once instead of waiting on clients, so the port is
                // free when the next instance calls Start.
                servidor.Abort();
            }

            /// <summary>
            /// The login is asserted so that a failure stops the test here. Calling this again logs
            /// the same shared wrapper back in.
            /// </summary>
            AppServerComWrapper Conectado()
            {
                cliente.Set_Appserver(Host, Puerto);
                object datos;
                string error;
                Assert.Equal(0, cliente.ProgramLogin(new object[] { "admin", "secreto" }, out datos, out error));
                return cliente;
            }

            void Reabrir()
            {
                // Aborting the host loses its per-session state, the login included. The new host
                // has no session for the wrapper's channel.
                servidor.Abort();
                servidor = AppServer.AppServerService.Start(Host, Puerto, "admin", "secreto");
            }

            [Fact]
            public void ProgramLogin_devuelve_0_y_los_datos_o_1_y_el_texto_del_servidor()
            {
                cliente.Set_Appserver(Host, Puerto);
                object datos;
                string error;
                Assert.Equal(0, cliente.ProgramLogin(new object[] { "admin", "secreto" }, out datos, out error));
                Assert.Equal(new object[] { "admin" }, (object[])datos);
                Assert.Equal(1, cliente.ProgramLogin(new object[] { "admin", "otra" }, out datos, out error));
                Assert.Equal("Usuario o clave incorrectos: admin", error);
            }

            [Fact]
            public void BuscarFechaServidor_trae_el_reloj_del_servidor()
            {
                Assert.InRange(Conectado().BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            }

            [Fact]
            public void AsignaEmpresa_fija_la_empresa_de_las_rutas_de_BuscarPathProgramaArreglo()
            {
                AppServerComWrapper com = Conectado();
                com.AsignaEmpresa(new object[] { "EMP01" });
                object rutas;
                // A path is slash, company, slash, program: EMP01 with NM001 gives /EMP01/NM001.
                // This shows the company set above lasts for the session.
                com.BuscarPathProgramaArreglo(new object[] { "NM001", "NM002" }, "", "A", "admin", out rutas);
                Assert.Equal(new object[] { "/EMP01/NM001", "/EMP01/NM002" }, (object[])rutas);
            }

            [Fact]
            public void Generic_envia_DBNull_como_arreglo_vacio()
            {
                object salida;
                Assert.Equal(0, Conectado().Generic(DBNull.Value, out salida));
                Assert.Equal(new object[] { "" }, (object[])salida);
            }

            [Fact]
            public void EjecutarSQL_devuelve_lo_que_da_el_servidor()
            {
                object salida;
                string error;
                Assert.Equal(0, Conectado().EjecutarSQL(new object[] { "SELECT 1" }, out salida, out error));
                Assert.Equal(new object[] { "SELECT 1" }, (object[])salida);
            }

            [Fact]
            public void ActualizarSalidas_llega_al_servidor()
            {
                Conectado().ActualizarSalidas("NM001");
                Assert.Contains("ActualizarSalidas(NM001)", consola.ToString());
            }

            [Fact]
            public void GenerarRMT_devuelve_la_cuenta_del_servidor()
            {
                Assert.Equal(3, Conectado().GenerarRMT(new object[] { "a", "b", "c" }));
            }

            [Fact]
            public void Midas_lee_por_el_proveedor()
            {
                Midas.IAppServer midas = Conectado();
                object propietario = "dueno";
                object parametros = new object[] { "p1", 2 };
                int registros;
                // Provider Empleados, command SELECT and params joined as p1,2 give
                // Empleados|SELECT|p1,2. registros is the params length, 2.
                Assert.Equal("Empleados|SELECT|p1,2", midas.AS_GetRecords("Empleados", -1, out registros, 0, "SELECT", ref parametros, ref propietario));
                Assert.Equal(2, registros);
                Assert.Equal("Empleados|dueno", midas.AS_GetParams("Empleados", ref propietario));
                Assert.Equal("Cargos|2|x,y", midas.AS_DataRequest("Cargos", new object[] { "x", "y" }));
                Assert.Equal("Cargos|fila|1", midas.AS_RowRequest("Cargos", "fila", 1, ref propietario));
                // Names gather in first-use order within the session, with repeats skipped:
                // Empleados from the reads above, then Cargos.
                Assert.Equal("Empleados,Cargos", midas.AS_GetProviderNames());
            }

            [Fact]
            public void Midas_convierte_los_parametros_como_el_cliente_los_manda()
            {
                Midas.IAppServer midas = Conectado();
                object propietario = null;
                object parametros = DBNull.Value;
                int registros;
                // The null command and the DBNull params both arrive as values that print empty,
                // the params as a one-element array. That gives Empleados|| and registros 1.
                Assert.Equal("Empleados||", midas.AS_GetRecords("Empleados", -1, out registros, 0, null, ref parametros, ref propietario));
                Assert.Equal(1, registros);
                // The ref params come back as an empty string, not as the array that was sent.
                Assert.Equal("", parametros);
                parametros = 5;
                // A single non-array value goes as a one-element array, so 5 becomes the params
                // field.
                Assert.Equal("Empleados|SELECT|5", midas.AS_GetRecords("Empleados", -1, out registros, 0, "SELECT", ref parametros, ref propietario));
                Assert.Equal("", parametros);
                Assert.Equal("Cargos|1|", midas.AS_DataRequest("Cargos", DBNull.Value));
                // A lone string is not wrapped the way DBNull is, and the InvalidCastException
                // reaches the caller as that type, not as a COMException.
                Assert.Throws<InvalidCastException>(() => midas.AS_DataRequest("Cargos", "x"));
            }

            [Fact]
            public void Midas_escribe_por_el_proveedor()
            {
                Midas.IAppServer midas = Conectado();
                object propietario = null;
                object parametros = "p";
                int errores;
                Assert.Equal(DBNull.Value, midas.AS_ApplyUpdates("Empleados", new byte[] { 1 }, 0, out errores, ref propietario));
                Assert.Equal(0, errores);
                midas.AS_Execute("Empleados", "DELETE", ref parametros, ref propietario);
                Assert.Contains("AS_Execute(Empleados,DELETE)", consola.ToString());
            }

            [Fact]
            public void Tras_perder_la_sesion_reconecta_o_avisa_la_inactividad()
            {
                AppServerComWrapper com = Conectado();
                Reabrir();
                object propietario = null;
                object parametros = "p";
                int registros;
                // The new host has no login, so this result shows that the wrapper reconnected and
                // logged in again before reading.
                Assert.Equal("Empleados|SELECT|p", ((Midas.IAppServer)com).AS_GetRecords("Empleados", -1, out registros, 0, "SELECT", ref parametros, ref propietario));

                // Mono reports the lost session as a timeout, after which writes are not sent again.
                Reabrir();
                int errores;
                COMException ex = Assert.Throws<COMException>(() => ((Midas.IAppServer)com).AS_ApplyUpdates("Empleados", new byte[] { 1 }, 0, out errores, ref propietario));
                // The exception type name runs straight into the inactivity text with no
                // separator.
                Assert.Equal("System.TimeoutException" + Inactividad, ex.Message);

                Conectado();
                Reabrir();
                object salida;
                string error;
                ex = Assert.Throws<COMException>(() => com.EjecutarSQL(new object[] { "SELECT 1" }, out salida, out error));
                // EjecutarSQL's text has two spaces after the type name, unlike the other two.
                // Because the comparison is exact, the separator matters.
                Assert.Equal("System.TimeoutException  " + Inactividad, ex.Message);

                Conectado();
                Reabrir();
                ex = Assert.Throws<COMException>(() => com.Generic(new object[] { "g" }, out salida));
                Assert.Equal("System.TimeoutException" + Inactividad, ex.Message);
            }

            [Fact]
            public void Los_errores_del_servidor_llegan_como_COMException_con_su_texto()
            {
                cliente.Set_Appserver(Host, Puerto);
                COMException ex = Assert.Throws<COMException>(() => cliente.BuscarFechaServidor());
                // A server fault arrives as its bare text, without the type-name prefix that lost
                // sessions get.
                Assert.Equal("Sesion sin login: BuscarFechaServidor()", ex.Message);
            }

            [Fact]
            public void Dispose_cierra_el_canal()
            {
                // A wrapper that never connected can be disposed without throwing.
                new AppServerComWrapper().Dispose();
                AppServerComWrapper com = Conectado();
                com.Dispose();
                COMException ex = Assert.Throws<COMException>(() => com.BuscarFechaServidor());
                // Only the prefix is checked, since the rest of the message is the framework's own
                // text.
                Assert.StartsWith("System.ObjectDisposedException", ex.Message);
            }
        }
}
