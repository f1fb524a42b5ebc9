/*
 * Makes a session-based WCF application-server contract callable from COM. Each public method
 * forwards to the channel held in com. On the way in, it turns DBNull or single values into the
 * object[] arrays the contract expects. On the way out, it maps null to DBNull and wraps WCF
 * errors in COMException. Set_Appserver must run first to build the channel, and ProgramLogin
 * next: its input is kept so that InicializaServer can rebuild the channel, replay the login and
 * let some calls retry once. Dispose closes the channel that com holds at the end.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;

namespace AppServerClient{
        /// <summary>
        /// The fixed Guid and ProgId are what COM clients register and create this class by.
        /// AutoDual exposes every public method, including the AS_ methods that
        /// IAppServerComWrapper does not list.
        /// </summary>
        [ComVisible(true)]          
        [ClassInterface(ClassInterfaceType.AutoDual)]
        [Guid("C97FFE60-9FC5-441D-AB03-A5ECB6A7BF47")]
        [ProgId("KNmRlsagBD.KNmRlsag")]
        public class AppServerComWrapper : IAppServerComWrapper, Midas.IAppServer, IDisposable
        {
            /// <summary>
            /// Spanish text telling the user that the inactivity time was exceeded and to log in
            /// again. It is appended to the exception type name when a call hits a timeout or, in
            /// calls that do not reconnect, communication loss.
            /// </summary>
            private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";  

            /// <summary>
            /// Builds nothing, so com stays null until Set_Appserver runs. A call made before then
            /// fails on the null channel, and the general handler reports it as a COMException.
            /// </summary>
            public AppServerComWrapper ()
            {
            }       
            
            /// <summary>
            /// The contract requires sessions, so every new channel is a new server session. That
            /// is why a reconnect must replay the login before any call is retried.
            /// </summary>
            ServiceReference.IAppServerService com;

            /// <summary>
            /// g_data_in, g_host and g_port hold what InicializaServer needs to rebuild the
            /// session. g_data_out and g_Txterror only receive the results of that replayed login.
            /// </summary>
            object                  g_data_in   = null;
            object                  g_data_out  = null;
            string                  g_Txterror  = "";                     
            string                  g_host      = "";
            string                  g_port      = "";


            /// <summary>
            /// ErrorCount and OwnerData come back from the server unchanged. Delta goes over the
            /// wire as given, with no array conversion.
            /// </summary>
            public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
            {
                try
                {
                    object result = com.AS_ApplyUpdates( ProviderName, Delta,  MaxErrors, out ErrorCount, ref OwnerData);                
                    // A null result is turned into DBNull.Value, so COM clients receive a null
                    // variant rather than an empty one.
                    return (result == null ? DBNull.Value : result);
                }
                catch (System.ServiceModel.FaultException ex)
                {
                    // FaultException derives from CommunicationException, so this handler must
                    // stay above the CommunicationException one. Otherwise a server-reported fault
                    // would trigger a reconnect and resend the update. The fault text is passed on
                    // unchanged.
                    throw new COMException(ex.Message);
                }
                catch (System.ServiceModel.CommunicationException ex)
                {
                    // Retry policy: AS_GetRecords reconnects and retries once on both communication
                    // loss and timeout. AS_ApplyUpdates, EjecutarSQL, AS_DataRequest,
                    // AS_GetProviderNames, AS_GetParams and AS_RowRequest retry only on
                    // communication loss, as a timed-out write may already have been applied.
                    // AS_Execute, Generic and the remaining calls never retry.
                    // The retry sits inside the catch block, so a second failure escapes without
                    // being wrapped by these handlers.
                    this.InicializaServer();
                    object result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);                
                    return (result == null ? DBNull.Value : result);
                }
                catch (TimeoutException ex)
                {
                    // No separator is placed between the type name and Message here, so the text
                    // reads "System.TimeoutException" followed directly by the Spanish message.
                    throw new COMException(ex.GetType().FullName + Message);
                }   
                catch(Exception ex)
                {    
                    // Catches everything else, including a NullReferenceException when com was
                    // never built.
                    throw new COMException(ex.GetType().FullName + ex.Message);
                }

            }

            /// <summary>
            /// Normalises the COM arguments before the call so that the contract's ref object[]
            /// parameter always gets an array.
            /// </summary>
            public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
            {            
                // A null CommandText is sent as an empty string.
                if (   CommandText == null ) { CommandText = "";    }
                // DBNull becomes "" and is then wrapped below, so the server receives {""}. A null
                // Params is not DBNull or an array and arrives as {null}.
                if (   Params      is DBNull) { Params     = "";    }

                object[] NuevosParams;
                // An array is passed as is. Any other single value, say 5, is wrapped as {5}.
                if (Params is object[])
                {
                    NuevosParams = (object[])Params;                                
                }
                else
                {
                    NuevosParams = new object[1]{ Params };
                }

                try
                {
                    object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref NuevosParams, ref OwnerData);    
                    // The caller's Params always comes back as "". Changes the server makes
                    // through ref NuevosParams are not copied into it.
                    Params = "";
                    return result;
                }
                catch (System.ServiceModel.FaultException ex)
                {
                    throw new COMException(ex.Message);
                }
                catch (System.ServiceModel.CommunicationException ex)
                {
                    this.InicializaServer();
                    object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref NuevosParams, ref OwnerData);    
                    Params = "";
                    return result;
                }
                catch (TimeoutException ex)
                {   
                    // Same reconnect-and-retry as on communication loss. The retry reuses
                    // NuevosParams and CommandText exactly as they were prepared.
                    this.InicializaServer();
                    object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref NuevosParams, ref OwnerData);    
                    Params = "";
                    return result;
                }
                catch(Exception ex)
                {    
                    throw new COMException(ex.GetType().FullName + ex.Message);
                }

            }

            /// <summary>
            /// Data must be DBNull or an object[]. The conversion runs before the try, so any other
            /// type escapes as an InvalidCastException instead of going through these handlers.
            /// </summary>
            public object AS_DataRequest(string ProviderName, object Data)
            {            
                object[] NuevosData;
                if (Data is DBNull)
                {
                    // DBNull is sent as the one-element array {""}. A null Data passes the cast
                    // and is sent as null.
                    NuevosData = new object[1]{ "" };
                }
                else
                {
                    NuevosData = (object[])Data;
                }

                try
                {            
                    return com.AS_DataRequest(ProviderName, NuevosData);                
                }
                catch (System.ServiceModel.FaultException ex)
                {
                    throw new COMException(ex.Message);
                }
                catch (System.ServiceModel.CommunicationException ex)
                {
                    this.InicializaServer();
                    return com.AS_DataRequest(ProviderName, NuevosData);                
                }
                catch (TimeoutException ex)
                {   
                    throw new COMException(ex.GetType().FullName + Message);
                }
                catch(Exception ex)
                {    
                    throw new COMException(ex.GetType().FullName + ex.Message);
                }
            }

            /// <summary>
            /// With no arguments, the retry after a reconnect resends exactly the same request.
            /// </summary>
            public object AS_GetProviderNames()
            {            
                try
                {
                    return com.AS_GetProviderNames();
                }
                catch (System.ServiceModel.FaultException ex)
                {
                    throw new COMException(ex.Message);
                }
                catch (System.ServiceModel.CommunicationException ex)
                {
                    this.InicializaServer();
                    return com.AS_GetProviderNames();
                }
                catch (TimeoutException ex)
                {   
                    throw new COMException(ex.GetType().FullName + Message);
                }
                catch(Exception ex)
                {    
                    throw new COMException(ex.GetType().FullName + ex.Message);
                }

            }

            /// <summary>
            /// OwnerData is sent and returned by ref. The retry after a reconnect passes whatever
            /// value that variable holds at that moment.
            /// </summary>
            public object AS_GetParams(string ProviderName, ref object OwnerData)
            {                        
                try
                {                
                    return com.AS_GetParams(ProviderName, ref OwnerData);
                }
                catch (System.ServiceModel.FaultException ex)
                {
                    throw new COMException(ex.Message);
                }
                catch (System.ServiceModel.CommunicationException ex)
                {
                    this.InicializaServer();
                    return com.AS_GetParams(ProviderName, ref OwnerData);
                }
                catch (TimeoutException ex)
                {   
                    throw new COMException(ex.GetType().FullName + Message);
                }
                catch(Exception ex)
                {    
                    throw new COMException(ex.GetType().FullName + ex.Message);
                }
                         
            }

            /// <summary>
            /// Row is forwarded as a plain object with no DBNull or array conversion, unlike Data
            /// in AS_DataRequest.
            /// </summary>
            public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
            {            
                try
                {
                    return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);                
                }
                catch (System.ServiceModel.FaultException ex)
                {
                    throw new COMException(ex.Message);
                }
                catch (System.ServiceModel.CommunicationException ex)
                {
                    this.InicializaServer();
                    return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);                
                }
                catch (TimeoutException ex)
                {   
                    throw new COMException(ex.GetType().FullName + Message);
                }
                catch(Exception ex)
                {    
                    throw new COMException(ex.GetType().FullName + ex.Message);
                }

            }

            /// <summary>
            /// Params and OwnerData are ref arguments passed straight through to the server.
            /// </summary>
            public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
            {            
                try
                {
                    com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);                
                }
                catch (System.ServiceModel.FaultException ex)
                {
                    throw new COMException(ex.Message);
                }
                catch (System.ServiceModel.CommunicationException ex)
                {
                    // Communication loss is reported with the raw WCF message and no reconnect, so
                    // the command is never sent twice.
                    throw new COMException(ex.Message);
                }
                catch (TimeoutException ex)
                {   
                    throw new COMException(ex.GetType().FullName + Message);
                }
                catch(Exception ex)
                {    
                    throw new COMException(ex.GetType().FullName + ex.Message);
                }            
            }

            /// <summary>
            /// Used only from catch blocks. It rebuilds the channel from the saved host and port,
            /// then logs in again with the saved input so the retried call runs in a valid session.
            /// </summary>
            private void InicializaServer()
            {
                Set_Appserver(g_host, g_port);
                // Only a return of 1 counts as failure. Any other value, including the 0 that
                // ProgramLogin returns on communication loss or timeout, lets the caller go on to
                // its retry.
                if(ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                {
                   throw new COMException(g_Txterror);
                }
            }
          
            /// <summary>
            /// Both values are stored before the channel is built, so InicializaServer can rebuild
            /// the same connection later.
            /// </summary>
            public void Set_Appserver(string host, string port)
            {
                g_host      = host;
                g_port      = port;


                // This replaces com with a fresh channel built from the two values. The previous
                // channel, often faulted by then, is aborted first.
                if (com != null)
                {
                    ((System.ServiceModel.IClientChannel)com).Abort();
                }
                com = new KactusDiscovery.ServiceWrapper<ServiceReference.IAppServerService>(host, port).Channel;
            }

            void OnChannelFaulted(object sender, EventArgs e)
            {
            }

            /// <summary>
            /// The login result and error text come from the server. Timeouts and communication
            /// loss are reported through the return value and out parameters rather than as
            /// exceptions.
            /// </summary>
            public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
            {
                try                                                    
                {
                    // The input is saved before the call, so even a failed login's data is what
                    // later reconnects replay. The cast to object[] means a non-array input fails
                    // and is rethrown as a COMException.
                    g_data_in = p_data_in;
                    object[] arrData_IN     = (object[])p_data_in;
                    object []      arrData_OUT;                    
                    // The out array is copied into p_data_out only when the call succeeds.
                    int  intReturn     = com.ProgramLogin(arrData_IN, out arrData_OUT, out p_txtError);
                    p_data_out       = arrData_OUT;
                    return intReturn;                                  
                }
                catch (System.ServiceModel.FaultException ex)
                {
                    throw new COMException(ex.Message);
                }
                catch (System.ServiceModel.CommunicationException ex)
                {
                    // On communication loss, p_data_out is the boxed integer 0 rather than an
                    // array. p_txtError carries the WCF message.
                    p_data_out = 0;
                    p_txtError = ex.Message;
                    return 0;
                }
                catch (TimeoutException ex)
                {   
                    p_data_out = 0;
                    p_txtError = ex.Message;
                    return 0;
                }
                catch(Exception ex)
                {    
                    throw new COMException(ex.Message);
                }
            }        

            /// <summary>
            /// DBNull is sent as the one-element array {""}. This conversion sits before the try,
            /// so a non-array input escapes as an InvalidCastException.
            /// </summary>
            public int Generic(object pDataIN, out object pDataOUT)
            {                    
                 object[] arrData_IN;                
                    
                if (pDataIN is DBNull)
                {
                    arrData_IN = new object[1];
                    arrData_IN[0] = "";
                }
                else
                {
                    arrData_IN = (object[])pDataIN;
                }

                try
                {
                    object[] arrData_OUT;
                    int      intReturn  = com.Generic(arrData_IN, out arrData_OUT);
                    pDataOUT            = arrData_OUT;
                    return               intReturn;                                  
                }
                catch (System.ServiceModel.FaultException ex)
                {
                    throw new COMException(ex.Message);
                }
                catch (System.ServiceModel.CommunicationException ex)
                {   
                    // Communication loss is not retried here. It is reported with the inactivity
                    // message, the same as a timeout.
                    throw new COMException(ex.GetType().FullName + Message);
                }
                catch (TimeoutException ex)
                {   
                    throw new COMException(ex.GetType().FullName + Message);
                }
                catch(Exception ex)
                {    
                    throw new COMException(ex.GetType().FullName + ex.Message);
                }
            }

            /// <summary>
            /// Returns the server's DateTime as is. Any failure becomes a COMException whose text
            /// is the type name, two spaces, then either Message or the exception's own text.
            /// </summary>
            public System.DateTime BuscarFechaServidor()
            {          
                try
                {
                    return com.BuscarFechaServidor();
                }
                catch(System.ServiceModel.FaultException ex)
                {    
                    throw new COMException(ex.Message);
                }
                catch(System.ServiceModel.CommunicationException ex)
                {    
                    throw new COMException(ex.GetType().FullName + "  " + Message);
                }
                catch(TimeoutException ex)
                {    
                    throw new COMException(ex.GetType().FullName + "  " + Message);
                }
                catch(Exception ex)
                {    
                    throw new COMException(ex.GetType().FullName + "  " + ex.Message);
                }
            }

            /// <summary>
            /// The program code is forwarded unchanged. Nothing is returned, so success means only
            /// that no exception reached the caller.
            /// </summary>
            public void ActualizarSalidas(string pStCodProg)
            {            
                try
                {
                    com.ActualizarSalidas(pStCodProg );                                  
                }
                catch(System.ServiceModel.FaultException ex)
                {    
                    throw new COMException(ex.Message);
                }
                catch(System.ServiceModel.CommunicationException ex)
                {    
                    throw new COMException(ex.GetType().FullName + "  " + Message);
                }
                catch(TimeoutException ex)
                {    
                    throw new COMException(ex.GetType().FullName + "  " + Message);
                }
                catch(Exception ex)
                {    
                    throw new COMException(ex.GetType().FullName + "  " + ex.Message);
                }
            }

            /// <summary>
            /// The cast of pArrPrograma sits inside the try, so a non-array argument is reported
            /// through the general handler with the InvalidCastException type name.
            /// </summary>
            public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
            {            
                try
                {
                    object[] arrRetorno;
                    com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out arrRetorno);                       
                    // pDataOUT is set only on success; every failure path throws instead.
                    pDataOUT =  arrRetorno;                 
                }
                catch(System.ServiceModel.FaultException ex)
                {    
                    throw new COMException(ex.Message);
                }
                catch(System.ServiceModel.CommunicationException ex)
                {    
                    throw new COMException(ex.GetType().FullName + "  " + Message);
                }
                catch(TimeoutException ex)
                {    
                    throw new COMException(ex.GetType().FullName + "  " + Message);
                }
                catch(Exception ex)
                {    
                    throw new COMException(ex.GetType().FullName + "  " + ex.Message);
                }
            }        

            /// <summary>
            /// The server's integer is returned unchanged. A non-array pDataIN fails the cast and
            /// is wrapped by the general handler.
            /// </summary>
            public int GenerarRMT(object pDataIN)
            {            
                try
                {
                    return com.GenerarRMT((object[])pDataIN);
                }
                catch(System.ServiceModel.FaultException ex)
                {    
                    throw new COMException(ex.Message);
                }
                catch(System.ServiceModel.CommunicationException ex)
                {    
                    throw new COMException(ex.GetType().FullName + "  " + Message);
                }
                catch(TimeoutException ex)
                {    
                    throw new COMException(ex.GetType().FullName + "  " + Message);
                }
                catch(Exception ex)
                {    
                    throw new COMException(ex.GetType().FullName + "  " + ex.Message);
                }
            }

            /// <summary>
            /// Sends the array to the server with no result. Failures follow the same wrapping as
            /// the other non-retrying calls.
            /// </summary>
            public void AsignaEmpresa(object pDataIN)
            {            
                try
                {
                    com.AsignaEmpresa((object[])pDataIN);
                }
                catch(System.ServiceModel.FaultException ex)
                {    
                    throw new COMException(ex.Message);
                }
                catch(System.ServiceModel.CommunicationException ex)
                {    
                    throw new COMException(ex.GetType().FullName + "  " + Message);
                }
                catch(TimeoutException ex)
                {    
                    throw new COMException(ex.GetType().FullName + "  " + Message);
                }
                catch(Exception ex)
                {    
                    throw new COMException(ex.GetType().FullName + "  " + ex.Message);
                }
            }
        
            /// <summary>
            /// pStError is filled by the server on a successful call. The cast inside the try means
            /// a non-array pDataIN reaches the general handler as an InvalidCastException.
            /// </summary>
            public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
            {
                try
                {
                    object[] arrData_IN = (object[])pDataIN;
                    object[] arrData_OUT;                
                    int intReturn = com.EjecutarSQL(arrData_IN, out arrData_OUT, out pStError);
                    
                    pDataOUT = arrData_OUT;
                    return intReturn;                  
                }
                catch(System.ServiceModel.FaultException ex)
                {       
                    throw new COMException(ex.Message);
                }
                catch(System.ServiceModel.CommunicationException ex)
                {  
                    this.InicializaServer();

                    // The array and output variables are declared again because the ones from the
                    // try block are out of scope in this handler.
                    object[] arrData_IN     = (object[])pDataIN;
                    object[] arrData_OUT;                
                    int      intReturn      = com.EjecutarSQL(arrData_IN, out arrData_OUT, out pStError);
                    
                    pDataOUT                = arrData_OUT;
                    return intReturn;                    
                }
                catch(TimeoutException ex)
                {
                    // Unlike the communication-loss path, the SQL is not sent again: the server
                    // may already have run it.
                    throw new COMException(ex.GetType().FullName + "  " + Message);
                }
                catch(Exception ex)
                {    
                    throw new COMException(ex.GetType().FullName + "  " + ex.Message);
                }
            }


            /// <summary>
            /// Called by the owner when done with the wrapper. Nothing here stops later calls from
            /// using the closed channel.
            /// </summary>
            public void Dispose()
            {
                if (com != null)
                {
                    // Closing a faulted WCF channel throws, so a faulted channel is aborted
                    // instead, and any other state is closed gracefully.
                    if (((System.ServiceModel.IClientChannel)com).State == CommunicationState.Faulted)
                    {
                        ((System.ServiceModel.IClientChannel)com).Abort();
                    }
                    else
                    {
                        ((System.ServiceModel.IClientChannel)com).Close();
                    }
                }
            }
        }

        /// <summary>
        /// The COM interface for the session and utility calls. Its Guid is the interface ID that
        /// registered clients bind to, so it must stay fixed.
        /// </summary>
        [ComVisible(true)]
        [Guid("4D085516-D9FF-4E06-967D-3EB469E46A8E")]
        public interface IAppServerComWrapper
        {    
            /// <summary>
            /// host and port are passed unchanged to the channel builder and kept for
            /// reconnects.
            /// </summary>
            void Set_Appserver(string host, string port);
            /// <summary>
            /// The wrapper treats a return of 1 as a failed login when it replays this call during
            /// a reconnect.
            /// </summary>
            int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
            int Generic(object pDataIN, out object pDataOUT);
            DateTime BuscarFechaServidor();
            void ActualizarSalidas(string pStCodProg);
            void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
            int GenerarRMT(object pDataIN); 
            void AsignaEmpresa(object pDataIN); 
            /// <summary>
            /// The only method in this interface that reconnects and retries, and only on
            /// communication loss.
            /// </summary>
            int  EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
        }

        
}
