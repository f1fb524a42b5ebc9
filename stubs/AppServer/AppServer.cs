// Plain stand-in for the remote application server, which can't be had here. It serves the
// project's own contract, AppServerClient.ServiceReference.IAppServerService, over net.tcp with
// sessions, and answers each call with what it received.
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading;
using AppServerClient.ServiceReference;

namespace AppServer{
        [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
        public class AppServerService : IAppServerService
        {
            static string Usuario;
            static string Clave;

            bool         logueado   = false;
            object       empresa    = null;
            List<string> proveedores = new List<string>();

            /// <summary>
            /// Opens the stand-in at net.tcp://host:port/; only user and password log in.
            /// </summary>
            public static ServiceHost Start(string host, string port, string user, string password)
            {
                Usuario = user;
                Clave   = password;
                ServiceHost servidor = new ServiceHost(typeof(AppServerService));
                servidor.AddServiceEndpoint(typeof(IAppServerService), new NetTcpBinding(SecurityMode.None), "net.tcp://" + host + ":" + port + "/");
                servidor.Open();
                return servidor;
            }

            static void Main(string[] args)
            {
                ServiceHost servidor = Start(args[0], args[1], args[2], args[3]);
                Console.WriteLine("AppServer en net.tcp://" + args[0] + ":" + args[1] + "/, Enter para terminar");
                // Without a console (started in the background) it runs until it is killed.
                if (Console.ReadLine() == null) { Thread.Sleep(Timeout.Infinite); }
                servidor.Close();
            }

            /// <summary>
            /// Prints the call and refuses it when the session has not logged in.
            /// </summary>
            void Atender(string llamada, string proveedor = null)
            {
                Console.WriteLine(llamada);
                if (!logueado) { throw new FaultException("Sesion sin login: " + llamada); }
                if (proveedor != null && !proveedores.Contains(proveedor)) { proveedores.Add(proveedor); }
            }

            static string Texto(object valor)
            {
                object[] datos = valor as object[];
                return valor == null ? "null" : datos != null ? string.Join(",", datos) : valor.ToString();
            }

            public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
            {
                Console.WriteLine("ProgramLogin(" + pDataIN[0] + ")");
                logueado  = Equals(pDataIN[0], Usuario) && Equals(pDataIN[1], Clave);
                pDataOUT  = logueado ? new object[] { pDataIN[0] } : new object[0];
                pStError  = logueado ? "" : "Usuario o clave incorrectos: " + pDataIN[0];
                return logueado ? 0 : 1;
            }

            public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
            {
                Atender("AS_ApplyUpdates(" + ProviderName + ")", ProviderName);
                ErrorCount = 0;
                return null;
            }

            public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
            {
                Atender("AS_GetRecords(" + ProviderName + ")", ProviderName);
                RecsOut = Params.Length;
                return ProviderName + "|" + Texto(CommandText) + "|" + Texto(Params);
            }

            public object AS_DataRequest(string ProviderName, object[] Data)
            {
                Atender("AS_DataRequest(" + ProviderName + ")", ProviderName);
                return ProviderName + "|" + Data.Length + "|" + Texto(Data);
            }

            public object AS_GetProviderNames()
            {
                Atender("AS_GetProviderNames()");
                return string.Join(",", proveedores);
            }

            public object AS_GetParams(string ProviderName, ref object OwnerData)
            {
                Atender("AS_GetParams(" + ProviderName + ")", ProviderName);
                return ProviderName + "|" + Texto(OwnerData);
            }

            public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
            {
                Atender("AS_RowRequest(" + ProviderName + ")", ProviderName);
                return ProviderName + "|" + Texto(Row) + "|" + RequestType;
            }

            public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
            {
                Atender("AS_Execute(" + ProviderName + "," + CommandText + ")", ProviderName);
            }

            public int Generic(object[] pDataIN, out object[] pDataOUT)
            {
                Atender("Generic(" + Texto(pDataIN) + ")");
                pDataOUT = pDataIN;
                return 0;
            }

            public DateTime BuscarFechaServidor()
            {
                Atender("BuscarFechaServidor()");
                return DateTime.Now;
            }

            public void ActualizarSalidas(string pStCodProg)
            {
                Atender("ActualizarSalidas(" + pStCodProg + ")");
            }

            public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
            {
                Atender("BuscarPathProgramaArreglo(" + Texto(pArrPrograma) + ")");
                pDataOUT = new object[pArrPrograma.Length];
                for (int i = 0; i < pArrPrograma.Length; i++)
                {
                    pDataOUT[i] = "/" + empresa + "/" + pArrPrograma[i];
                }
            }

            public int GenerarRMT(object[] pDataIN)
            {
                Atender("GenerarRMT(" + Texto(pDataIN) + ")");
                return pDataIN.Length;
            }

            public void AsignaEmpresa(object[] pDataIN)
            {
                Atender("AsignaEmpresa(" + pDataIN[0] + ")");
                empresa = pDataIN[0];
            }

            public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
            {
                Atender("EjecutarSQL(" + Texto(pDataIN) + ")");
                pDataOUT = pDataIN;
                pStError = "";
                return 0;
            }
        }
}
