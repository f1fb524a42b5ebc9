// Does the desktop client's part: creates the COM class, connects, logs in and makes a few calls.
// Arguments: HOST PORT USER PASSWORD SQL
using System;
using AppServerClient;

namespace Example{
        class Program
        {
            static int Main(string[] args)
            {
                AppServerComWrapper servidor = new AppServerComWrapper();
                try
                {
                    // Host and port go in as strings. This call must come before ProgramLogin, and
                    // the later calls use the session that login opens.
                    servidor.Set_Appserver(args[0], args[1]);
                    object datos;
                    string error;
                    // User and password travel in one object array. Any result other than 0 is a
                    // failed login, and error then holds the server's text.
                    int resultado = servidor.ProgramLogin(new object[] { args[2], args[3] }, out datos, out error);
                    Console.WriteLine("ProgramLogin: " + resultado + " " + string.Join(",", (object[])datos));
                    if (resultado != 0)
                    {
                        Console.WriteLine(error);
                        return 1;
                    }
                    Console.WriteLine("BuscarFechaServidor: " + servidor.BuscarFechaServidor());

                    resultado = servidor.EjecutarSQL(new object[] { args[4] }, out datos, out error);
                    Console.WriteLine("EjecutarSQL: " + resultado + " " + string.Join(",", (object[])datos) + " " + error);

                    // The wrapper also serves the Midas provider interface, so this call uses the
                    // same logged-in session.
                    Midas.IAppServer midas = servidor;
                    int registros;
                    object parametros = DBNull.Value;
                    object propietario = null;
                    object resultados = midas.AS_GetRecords("Consulta", -1, out registros, 0, args[4], ref parametros, ref propietario);
                    Console.WriteLine("AS_GetRecords: " + resultados + " (" + registros + ")");
                    return 0;
                }
                finally
                {
                    // This runs on each way out of the try, the early return included, so the
                    // channel is closed either way.
                    servidor.Dispose();
                }
            }
        }
}
