/*
 * Adapts a session-based WCF service to COM. Each method forwards its arguments to the service
 * channel held in com, casting COM variants to the object arrays the contract expects, and turns
 * service errors into COMException. Set_Appserver must run first to build the channel, and
 * ProgramLogin next, because its input is kept and replayed whenever a method reconnects. On a
 * dropped connection some methods call InicializaServer, which rebuilds the channel and logs in
 * again, then repeat the call once. Others report the failure at once, or, like ProgramLogin and
 * Procesar, return 0 with the error text instead of throwing.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KactusDiscovery;


namespace KNmIlatiBD
{
    /// <summary>
    /// AutoDual gives COM clients a dual interface over all public methods of the class, including
    /// the AS_ methods that IKNmIlati does not declare.
    /// </summary>
    [ComVisible(true), Guid("46D8E571-9F7F-4CE3-82E5-6244589AD13C"), ProgId("KNmIlatiBD.KNmIlati"), ClassInterface(ClassInterfaceType.AutoDual)]
    public class KNmIlati : IKNmIlati, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// The update is retried once after a reconnect on a communication error, or on a timeout
        /// that comes before the operation timeout has run out, as Mono reports a dropped
        /// connection. After a full timeout the server may already have applied it, so the channel
        /// is rebuilt and the timeout reaches the caller as a COMException. A second failure inside
        /// a catch block escapes as the raw exception, not as a COMException.
        /// </summary>
        public object
            AS_ApplyUpdates(string ProviderName,
            object Delta, int MaxErrors,
            out int ErrorCount, ref object OwnerData)
        {
            // Start time of the call, compared in the timeout handler with the channel's operation
            // timeout.
            DateTime inicio = DateTime.Now;
            try
            {
                object response = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null reply is returned as DBNull.Value, which COM interop hands to the client
                // as a null variant rather than an empty one.
                if(response == null)
                {
                    return DBNull.Value;
                }
                return response;
            }
            catch (System.ServiceModel.FaultException faultException)
            {
                // FaultException derives from CommunicationException, so it has to be caught
                // first; an error raised by the service keeps its own message and causes no
                // reconnect.
                throw new System.Runtime.InteropServices.COMException(faultException.Message);
            }            
            catch (System.ServiceModel.CommunicationException commException)
            {
                InicializaServer();
                // ErrorCount and OwnerData are filled again by this second call, so the caller
                // only sees its results.
                object response = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if(response == null)
                {
                    return DBNull.Value;
                }
                return response;
            }
            catch (TimeoutException timeoutException)
            {
                // For example, if the operation timeout is one minute, a timeout thrown after two
                // seconds is retried, while one thrown after sixty seconds is reported.
                bool vencido = DateTime.Now - inicio >= ((IContextChannel)com).OperationTimeout;
                InicializaServer();
                if (vencido)
                {
                    // The exception's full type name is followed directly by its message, with no
                    // separator.
                    throw new System.Runtime.InteropServices.COMException(timeoutException.GetType().FullName + timeoutException.Message);
                }
                object response = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if(response == null)
                {
                    return DBNull.Value;
                }
                return response;
            }
            catch (Exception exception)
            {
                // Any other exception becomes a COMException whose text starts with the
                // exception's full type name.
                throw new System.Runtime.InteropServices.COMException(exception.GetType().FullName + exception.Message);
            }
        }

        public object
            AS_GetRecords(string ProviderName, int Count,
            out int RecsOut, int Options,
            string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
            {
                CommandText = "";
            }
            // DBNull parameters become an empty string, which the next test wraps as the
            // one-element array { "" }, so the service always receives an array.
            if (Params is System.DBNull)
            {
                Params = "";
            }
            object[] paramsIn;
            // An object[] is passed as it is; any other value is wrapped in a one-element array,
            // so Params = 5 is sent as { 5 }.
            if ((Params is object[]) && !(Params is System.DBNull))
            {
                paramsIn = (object[])Params;
            }
            else
            {
                paramsIn = new object[1];
                paramsIn[0] = Params;
            }
            try
            {
                object response = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref paramsIn, ref OwnerData);
                // Params is reset to an empty string after the call, so the array that the service
                // returns through paramsIn is not handed back to the caller.
                Params = "";
                return response;
            }
            catch (System.ServiceModel.FaultException faultException)
            {
                throw new System.Runtime.InteropServices.COMException(faultException.Message);
            }            
            catch (System.ServiceModel.CommunicationException commException)
            {
                InicializaServer();
                object response = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref paramsIn, ref OwnerData);
                Params = "";
                return response;
            }
            catch (TimeoutException timeoutException)
            {
                // Unlike AS_ApplyUpdates and EjecutarSQL, a timeout here always leads to a
                // reconnect and one repeated call, whatever the elapsed time.
                InicializaServer();
                object response = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref paramsIn, ref OwnerData);
                Params = "";
                return response;
            }
            catch (Exception exception)
            {
                throw new System.Runtime.InteropServices.COMException(exception.GetType().FullName + exception.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] dataIn;
            // Any value other than DBNull must be an object[]; this cast runs before the try
            // block, so its exceptions are not converted to COMException.
            if (!(Data is System.DBNull))
            {
                dataIn = (object[])Data;
            }
            else
            {
                dataIn = new object[1];
                dataIn[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, dataIn);
            }
            catch (System.ServiceModel.FaultException faultException)
            {
                throw new System.Runtime.InteropServices.COMException(faultException.Message);
            }            
            catch (System.ServiceModel.CommunicationException commException)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, dataIn);
            }
            catch (TimeoutException timeoutException)
            {
                // A timeout is not retried; the caller gets the exception type name followed by
                // MensajeInactividad instead of the timeout's own message.
                throw new System.Runtime.InteropServices.COMException(timeoutException.GetType().FullName + MensajeInactividad);
            }
            catch (Exception exception)
            {
                throw new System.Runtime.InteropServices.COMException(exception.GetType().FullName + exception.Message);
            }
        }

        public object AS_GetProviderNames()
        {
            try
            {
                // Same handling as AS_DataRequest: faults pass through, a communication error
                // reconnects and repeats the call once, and a timeout reports MensajeInactividad.
                return com.AS_GetProviderNames();
            }
            catch (System.ServiceModel.FaultException faultException)
            {
                throw new System.Runtime.InteropServices.COMException(faultException.Message);
            }            
            catch (System.ServiceModel.CommunicationException commException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException timeoutException)
            {
                throw new System.Runtime.InteropServices.COMException(timeoutException.GetType().FullName + MensajeInactividad);
            }
            catch (Exception exception)
            {
                throw new System.Runtime.InteropServices.COMException(exception.GetType().FullName + exception.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException faultException)
            {
                throw new System.Runtime.InteropServices.COMException(faultException.Message);
            }            
            catch (System.ServiceModel.CommunicationException commException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException timeoutException)
            {
                throw new System.Runtime.InteropServices.COMException(timeoutException.GetType().FullName + MensajeInactividad);
            }
            catch (Exception exception)
            {
                throw new System.Runtime.InteropServices.COMException(exception.GetType().FullName + exception.Message);
            }
        }

        public object
            AS_RowRequest(string ProviderName, object Row,
                int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException faultException)
            {
                throw new System.Runtime.InteropServices.COMException(faultException.Message);
            }
            catch (CommunicationException commException)
            {
                InicializaServer();
                // The repeated call passes the same OwnerData reference, so it carries whatever
                // the failed first call may have written into it.
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException timeoutException)
            {
                throw new System.Runtime.InteropServices.COMException(timeoutException.GetType().FullName + MensajeInactividad);
            }
            catch (Exception exception)
            {
                throw new System.Runtime.InteropServices.COMException(exception.GetType().FullName + exception.Message);
            }
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException faultException)
            {
                throw new System.Runtime.InteropServices.COMException(faultException.Message);
            }
            catch (CommunicationException commException)
            {
                // A communication error is not retried here, unlike the AS_ read calls; its
                // message goes straight to the caller.
                throw new System.Runtime.InteropServices.COMException(commException.Message);
            }
            catch (TimeoutException timeoutException)
            {
                throw new System.Runtime.InteropServices.COMException(timeoutException.GetType().FullName + MensajeInactividad);
            }
            catch (Exception exception)
            {
                throw new System.Runtime.InteropServices.COMException(exception.GetType().FullName + exception.Message);
            }
        }

        public int ProgramLogin(object p_data_in, out object p_data_out, out String p_txtError)
        {
            try
            {
                // The input is stored before the call so that InicializaServer can replay the same
                // login on a new channel; it is kept even if this login fails.
                g_data_in = p_data_in;
                object[] tmp_data_out;
                int result = com.ProgramLogin((object[])p_data_in, out tmp_data_out, out p_txtError);
                p_data_out = tmp_data_out;
                return result;
            }
            catch (FaultException faultException)
            {
                throw new System.Runtime.InteropServices.COMException(faultException.Message);
            }
            catch (CommunicationException commException)
            {
                // Communication errors and timeouts do not throw here. The method returns 0, with
                // the boxed integer 0 as output plus the error text, and InicializaServer uses
                // that 0 to detect a failed relogin.
                p_data_out = 0;
                p_txtError = commException.Message;
                return 0;
            }
            catch (TimeoutException timeoutException)
            {
                p_data_out = 0;
                p_txtError = timeoutException.Message;
                return 0;
            }
            catch (Exception exception)
            {
                // Unlike most other methods, this catch keeps only the message, without the type
                // name.
                throw new System.Runtime.InteropServices.COMException(exception.Message);
            }
        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] dataIn;
            // DBNull input is sent as the one-element array { "" }; anything else must be an
            // object[], and that cast runs before the try block.
            if (pDataIN is System.DBNull)
            {
                dataIn = new object[1];
                dataIn[0] = "";
            }
            else
            {
                dataIn = (object[])pDataIN;
            }
            try
            {
                object[] tmp_data_out;
                int result = com.Generic(dataIn, out tmp_data_out);
                pDataOUT = tmp_data_out;
                return result;
            }
            catch (FaultException faultException)
            {
                throw new System.Runtime.InteropServices.COMException(faultException.Message);
            }
            catch (CommunicationException commException)
            {
                // Neither communication errors nor timeouts reconnect here; both report the
                // exception type name followed by MensajeInactividad.
                throw new System.Runtime.InteropServices.COMException(commException.GetType().FullName + MensajeInactividad);
            }
            catch (TimeoutException timeoutException)
            {
                throw new System.Runtime.InteropServices.COMException(timeoutException.GetType().FullName + MensajeInactividad);
            }
            catch (Exception exception)
            {
                throw new System.Runtime.InteropServices.COMException(exception.GetType().FullName + exception.Message);
            }
        }

        public System.DateTime BuscarFechaServidor()
        {
            try
            {
                // The value comes from the service, not from the local clock.
                return com.BuscarFechaServidor();
            }
            catch (FaultException faultException)
            {
                throw new System.Runtime.InteropServices.COMException(faultException.Message);
            }
            catch (CommunicationException commException)
            {
                // From this method on, the messages put two spaces between the type name and the
                // text.
                throw new System.Runtime.InteropServices.COMException(commException.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException timeoutException)
            {
                throw new System.Runtime.InteropServices.COMException(timeoutException.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception exception)
            {
                throw new System.Runtime.InteropServices.COMException(exception.GetType().FullName + "  " + exception.Message);
            }
        }

        public void ActualizarSalidas(String pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException faultException)
            {
                throw new System.Runtime.InteropServices.COMException(faultException.Message);
            }
            catch (CommunicationException commException)
            {
                throw new System.Runtime.InteropServices.COMException(commException.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException timeoutException)
            {
                throw new System.Runtime.InteropServices.COMException(timeoutException.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception exception)
            {
                throw new System.Runtime.InteropServices.COMException(exception.GetType().FullName + "  " + exception.Message);
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] tmp_data_out;
                // pArrPrograma must be an object[]; a failed cast falls through to the last catch
                // clause and arrives as a COMException.
                com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out tmp_data_out);
                pDataOUT = tmp_data_out;
            }
            catch (FaultException faultException)
            {
                throw new System.Runtime.InteropServices.COMException(faultException.Message);
            }
            catch (CommunicationException commException)
            {
                throw new System.Runtime.InteropServices.COMException(commException.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException timeoutException)
            {
                throw new System.Runtime.InteropServices.COMException(timeoutException.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception exception)
            {
                throw new System.Runtime.InteropServices.COMException(exception.GetType().FullName + "  " + exception.Message);
            }
        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                return com.GenerarRMT((object[])pDataIN);
            }
            catch (FaultException faultException)
            {
                throw new System.Runtime.InteropServices.COMException(faultException.Message);
            }
            catch (CommunicationException commException)
            {
                throw new System.Runtime.InteropServices.COMException(commException.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException timeoutException)
            {
                throw new System.Runtime.InteropServices.COMException(timeoutException.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception exception)
            {
                throw new System.Runtime.InteropServices.COMException(exception.GetType().FullName + "  " + exception.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                com.AsignaEmpresa((object[])pDataIN);
            }
            catch (FaultException faultException)
            {
                throw new System.Runtime.InteropServices.COMException(faultException.Message);
            }
            catch (CommunicationException commException)
            {
                throw new System.Runtime.InteropServices.COMException(commException.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException timeoutException)
            {
                throw new System.Runtime.InteropServices.COMException(timeoutException.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception exception)
            {
                throw new System.Runtime.InteropServices.COMException(exception.GetType().FullName + "  " + exception.Message);
            }
        }

        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            // Start time for the elapsed-time check in the timeout handler below.
            DateTime inicio = DateTime.Now;
            try
            {
                object[] tmp_data_out;
                int result = com.EjecutarSQL((object[])pDataIN, out tmp_data_out, out pStError);
                pDataOUT = tmp_data_out;
                return result;
            }
            catch (FaultException faultException)
            {
                throw new System.Runtime.InteropServices.COMException(faultException.Message);
            }
            catch (CommunicationException commException)
            {
                // A communication error reconnects and resends the statement once. If the relogin
                // fails, the caller gets the COMException from InicializaServer instead.
                InicializaServer();
                object[] tmp_data_out;
                int result = com.EjecutarSQL((object[])pDataIN, out tmp_data_out, out pStError);
                pDataOUT = tmp_data_out;
                return result;
            }
            catch (TimeoutException timeoutException)
            {
                // A statement whose reply did not come within the operation timeout may have run
                // on the server, so it is not sent again. Mono reports a dropped connection as a
                // timeout at once; that statement never reached the server and is sent again.
                bool vencido = DateTime.Now - inicio >= ((IContextChannel)com).OperationTimeout;
                InicializaServer();
                if (vencido)
                {
                    throw new System.Runtime.InteropServices.COMException(timeoutException.GetType().FullName + "  " + timeoutException.Message);
                }
                object[] tmp_data_out;
                int result = com.EjecutarSQL((object[])pDataIN, out tmp_data_out, out pStError);
                pDataOUT = tmp_data_out;
                return result;
            }
            catch (Exception exception)
            {
                throw new System.Runtime.InteropServices.COMException(exception.GetType().FullName + "  " + exception.Message);
            }
        }

        public int Procesar(object pDataIn, out object pDataOut, out String pStError)
        {
            try
            {
                object[] tmp_data_out;
                int result = com.Procesar((object[])pDataIn, out tmp_data_out, out pStError);
                pDataOut = tmp_data_out;
                return result;
            }
            catch (FaultException faultException)
            {
                throw new System.Runtime.InteropServices.COMException(faultException.Message);
            }
            catch (CommunicationException commException)
            {
                // As in ProgramLogin, connection errors come back as a 0 result with error text
                // instead of an exception, and the call is not repeated.
                pDataOut = 0;
                pStError = commException.Message;
                return 0;
            }
            catch (TimeoutException timeoutException)
            {
                pDataOut = 0;
                pStError = timeoutException.Message;
                return 0;
            }
            catch (Exception exception)
            {
                throw new System.Runtime.InteropServices.COMException(exception.GetType().FullName + "  " + exception.Message);
            }
        }

        public int Progreso(object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {
                object[] tmp_data_out;
                int result = com.Progreso((object[])pDataIn, out tmp_data_out, out pStError);
                pDataOut = tmp_data_out;
                return result;
            }
            catch (FaultException faultException)
            {
                throw new System.Runtime.InteropServices.COMException(faultException.Message);
            }
            catch (CommunicationException commException)
            {
                // Both communication errors and timeouts reconnect and repeat the call once,
                // without the elapsed-time check that EjecutarSQL applies.
                InicializaServer();
                object[] tmp_data_out;
                int result = com.Progreso((object[])pDataIn, out tmp_data_out, out pStError);
                pDataOut = tmp_data_out;
                return result;
            }
            catch (TimeoutException timeoutException)
            {
                InicializaServer();
                object[] tmp_data_out;
                int result = com.Progreso((object[])pDataIn, out tmp_data_out, out pStError);
                pDataOut = tmp_data_out;
                return result;
            }
            catch (Exception exception)
            {
                throw new System.Runtime.InteropServices.COMException(exception.GetType().FullName + "  " + exception.Message);
            }
        }

        /// <summary>
        /// Channel to the service. It stays null until Set_Appserver runs and is replaced on each
        /// reconnect.
        /// </summary>
        private ServiceReference.IKNmIlatiWCF com;
        /// <summary>
        /// Input of the last ProgramLogin call, replayed by InicializaServer.
        /// </summary>
        private object g_data_in;
        private object g_data_out;
        /// <summary>
        /// Error text of the relogin in InicializaServer, used as the COM error message when that
        /// login returns 0.
        /// </summary>
        private string g_Txterror;
        /// <summary>
        /// Arguments of the last Set_Appserver call, reused to build a new channel.
        /// </summary>
        private string g_valueA;
        private string g_valueB;
        /// <summary>
        /// Text sent in place of the exception message for communication errors and timeouts in
        /// several methods.
        /// </summary>
        private string MensajeInactividad = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// Leaves com null. Calls made before Set_Appserver hit a NullReferenceException inside
        /// their try blocks, which the general catch clauses turn into a COMException.
        /// </summary>
        public KNmIlati()
        {
        }

        /// <summary>
        /// Rebuilds the channel with the stored Set_Appserver arguments and repeats the stored
        /// login; the contract requires sessions, so the new channel starts a new session. A
        /// communication error during that login returns 0 instead of throwing, so it also ends
        /// here as a COMException.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_valueA, g_valueB);
            // A login result of 0 is a failure and its error text becomes the COM error, so the
            // retried call runs only after a successful login.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 0)
            {
                throw new System.Runtime.InteropServices.COMException(g_Txterror);
            }
        }

        public void Set_Appserver(string valueA, string valueB)
        {
            // The arguments are stored first, so InicializaServer reconnects with the same values.
            g_valueA = valueA;
            g_valueB = valueB;
            // The old channel is aborted before it is replaced, so a reconnect leaves no channel
            // open behind it.
            if (this.com != null)
            {
                ((IClientChannel)this.com).Abort();
            }
            // The channel is later cast to IClientChannel and IContextChannel, so the wrapper's
            // Channel must implement both besides the service contract.
            this.com = new KactusDiscovery.ServiceWrapper<ServiceReference.IKNmIlatiWCF>(valueA, valueB).Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        public void Dispose()
        {
            if (this.com != null)
            {
                IClientChannel channel = (IClientChannel)this.com;
                // Close throws on a faulted channel, so that state is aborted; any other state is
                // closed, which ends the session in the normal way.
                if (channel.State == System.ServiceModel.CommunicationState.Faulted)
                {
                    channel.Abort();
                }
                else
                {
                    channel.Close();
                }
            }
        }
    }
}
