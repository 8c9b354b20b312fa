/*
 * Exposes a session-based WCF service to COM clients. Each public method adapts its arguments
 * where needed, calls the proxy held in com, and turns failures into COMException. Set_Appserver
 * must run first to create the channel. ProgramLogin then records the login payload, which
 * together with the stored host and port lets InicializaServer rebuild the channel and log in
 * again. Every AS_ method except AS_Execute, plus EjecutarSQL, reconnects and repeats the call
 * once after a communication failure; the others convert it straight to an error.
 */
#pragma warning disable 1591
using System;
using System.ServiceModel;
using System.Runtime.InteropServices;
using KactusDiscovery;
using Midas;


namespace KNmParssBD
{
    /// <summary>
    /// ProgId and the GUID give COM clients a fixed identity to create the object by. AutoDual also
    /// exposes the class's public members, including the IAppServer AS_ methods, through a dual
    /// class interface.
    /// </summary>
    [ComVisible(true)]
    [Guid("C6E3FF44-9245-4504-8871-AD0CD2E6F8BB")]
    [ProgId("KNmParssBD.KNmParss")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class KNmParss : IKNmParss, IAppServer, IDisposable
    {
        /// <summary>
        /// Replaced wholesale by Set_Appserver, which aborts the previous channel first, so a
        /// reconnect leaves no channel open behind it.
        /// </summary>
        ServiceReference.IKNmParssWCF com;
        /// <summary>
        /// Text appended after the exception's type name when a call fails with a timeout or lost
        /// connection. In the AS_ methods and Generic it follows the type name directly; in the
        /// remaining methods it comes after two spaces.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// Login payload saved by ProgramLogin so that InicializaServer can send it again after
        /// reconnecting. It stays null until ProgramLogin has run.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// This and g_Txterror receive the output and error text of the repeated login. Only the
        /// error text is read, to build the exception when that login returns 1.
        /// </summary>
        private object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// This and g_port hold the values from the last Set_Appserver call, which InicializaServer
        /// reuses to open a fresh channel to the same server.
        /// </summary>
        private string g_host;
        private string g_port;

        /// <summary>
        /// Rebuilds the session by opening a new channel to the stored host and port, then
        /// replaying the stored login. It is called only from catch blocks, so an exception it
        /// throws is not caught by the sibling catches and leaves the calling method as it is. A
        /// login result of 1 becomes a COMException carrying the server's error text.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_host, g_port);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new System.Runtime.InteropServices.COMException(g_Txterror);
            }
        }
      

        public void Set_Appserver(string valueA, string valueB)
        {
            // Saved first, so that InicializaServer can repeat this call with the same values.
            g_host = valueA;
            g_port = valueB;
            if (com != null)
            {
                ((IClientChannel)com).Abort();
            }
            // A new wrapper is built on each call, and only its Channel is kept, as the proxy that
            // every method calls through.
            ServiceWrapper<ServiceReference.IKNmParssWCF> Service =
                new ServiceWrapper<ServiceReference.IKNmParssWCF>(valueA, valueB);
            com = Service.Channel;           
        }   


        /// <summary>
        /// A FaultException comes from the server and is passed on without retry. Communication
        /// failures reconnect and retry once, and an exception from that retry escapes without
        /// being wrapped. The order of the catches matters: FaultException derives from
        /// CommunicationException and must come first. A reply that timed out may follow a delta
        /// the server already applied, so it is not sent again; only a timeout that comes before
        /// the channel's own has run out, which is how a lost session can show, is retried.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object data;
            // Started before the call, so the timeout branch can compare the whole wait with the
            // channel's OperationTimeout.
            System.Diagnostics.Stopwatch elapsed = System.Diagnostics.Stopwatch.StartNew();
            try
            {
                data = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (data == null)
                {
                    // A null result goes back to COM as DBNull.Value rather than as a null
                    // reference.
                    return DBNull.Value;
                }
                return data;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                data = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (data == null)
                {
                    return DBNull.Value;
                }
                return data;
            }
            catch (TimeoutException ex)
            {
                // Example: with a one-minute OperationTimeout, a timeout raised after 20 seconds
                // reconnects and retries, while one raised after 60 seconds or more becomes a
                // COMException.
                if (elapsed.Elapsed >= ((IContextChannel)com).OperationTimeout)
                {
                    // The message is the exception's full type name followed directly by Message,
                    // with no separator in between.
                    throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
                }
                InicializaServer();
                data = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (data == null)
                {
                    return DBNull.Value;
                }
                return data;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// Normalises the COM arguments before the call: a null CommandText becomes an empty
        /// string, and Params is sent unchanged if it is already an array, otherwise wrapped in a
        /// one-element array. Unlike AS_ApplyUpdates, both communication failures and timeouts
        /// reconnect and retry once with no time check, and exceptions from the retry escape
        /// unwrapped.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
            {
                CommandText = "";
            }
            // A DBNull Params ends up as a one-element array holding an empty string, the same
            // shape that Generic and AS_DataRequest build for DBNull input.
            if (Params is DBNull)
            {
                Params = "";
            }
            object[] paramsArray;
            // Example: Params holding 5 is sent as the one-element array [5], while an object[] of
            // three values is sent as it is.
            if (Params is object[])
            {
                paramsArray = (object[])Params;
            }
            else
            {
                paramsArray = new object[1];
                paramsArray[0] = Params;
            }
            object data;
            try
            {
                data = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref paramsArray, ref OwnerData);
                // Params is always reset to "" after a successful call. The parameters the server
                // sends back in paramsArray are never copied to the caller.
                Params = "";
                return data;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                data = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref paramsArray, ref OwnerData);
                Params = "";
                return data;
            }
            catch (TimeoutException)
            {
                // A timeout here is retried no matter how long the first attempt took.
                InicializaServer();
                data = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref paramsArray, ref OwnerData);
                Params = "";
                return data;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// Anything other than DBNull is cast to object[] before the try block, so a non-array
        /// argument throws InvalidCastException to the caller unwrapped. A communication failure is
        /// retried once after reconnecting; a timeout is not retried and becomes a COMException.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] datas; 
            if (!(Data is DBNull))
            {
                datas = (object[])Data;
            }
            else
            {
                datas = new object[1];
                datas[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, datas);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, datas);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// Takes no arguments. A communication failure reconnects and repeats the call once, while
        /// a timeout fails at once with Message.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// OwnerData is passed by reference to the service, both on the first attempt and on the
        /// retry after a reconnect.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// Same failure handling as AS_GetParams: one retry after a communication failure, and no
        /// retry after a timeout.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// Never reconnects: every failure, including a lost connection, becomes a COMException.
        /// For a communication failure the exception keeps only the original message, without the
        /// type name.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// Logs in through the current channel and returns the service's result code. Connection
        /// failures and timeouts do not throw: they return 0, set p_data_out to the boxed integer 0
        /// and put the exception message in p_txtError. A return of 0 alone therefore does not show
        /// that the service was reached.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Stored before the cast, so a reconnect replays exactly what the caller passed. A
                // non-array value is still stored and then fails the cast, which the last catch
                // turns into a COMException.
                g_data_in = p_data_in;

                object[] data_in = (object[])p_data_in;
                object[] data_out;
                int valretorno = com.ProgramLogin(data_in, out data_out, out p_txtError);
                p_data_out = data_out;
                return valretorno;                
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ce)
            {
                p_data_out = 0;
                p_txtError = ce.Message;
                return 0;
            }
            catch (TimeoutException te)
            {
                p_data_out = 0;
                p_txtError = te.Message;
                return 0;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
        }
        /// <summary>
        /// A DBNull argument becomes a one-element array holding an empty string. Any other
        /// non-array value fails the cast outside the try block and escapes as
        /// InvalidCastException. No failure is retried, and communication failures and timeouts
        /// both report the type name followed by Message.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] datain;
            if (pDataIN is DBNull)
            {
                datain = new object[1];
                datain[0] = "";
            }
            else
            {
                datain = (object[])pDataIN;
            }              
            try
            {
                object[] dataout;
                int valretorno = com.Generic(datain, out dataout);
                pDataOUT = dataout;
                return valretorno;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// Returns the service's DateTime. Every failure is wrapped, with two spaces between the
        /// exception type name and the text.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        /// <summary>
        /// A void call with no retry, so a failure surfaces only as a COMException.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        /// <summary>
        /// The cast runs inside the try block, so a non-array pArrPrograma becomes a COMException
        /// naming InvalidCastException. pDataOUT is assigned only after the call returns.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] arr = (object[])pArrPrograma;
                object[] dataout;
                com.BuscarPathProgramaArreglo(arr, pStParams, pStTipUsua, pStCodUsua, out dataout);
                pDataOUT = dataout;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        /// <summary>
        /// Passes the array through and returns the service's integer unchanged. No failure leads
        /// to a reconnect.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] datain = (object[])pDataIN;
                return com.GenerarRMT(datain);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        /// <summary>
        /// Same conversion and error handling as GenerarRMT, with no result returned.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] datain = (object[])pDataIN;
                com.AsignaEmpresa(datain);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        /// <summary>
        /// Same single retry after reconnect as AS_ApplyUpdates: the statement may already have run
        /// on the server before a timeout, so a timeout is retried only when it comes before the
        /// channel's own has run out. A failed cast inside the try block lands in the last catch
        /// and becomes a COMException.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            // Declared outside the try block so that every branch can assign them. The catch
            // blocks cast pDataIN again because an assignment made inside the try does not count
            // as definite in a catch.
            object[] datain; 
            object[] dataout;
            int valretorno;
            System.Diagnostics.Stopwatch elapsed = System.Diagnostics.Stopwatch.StartNew();
            try
            {
                datain = (object[])pDataIN;                
                valretorno = com.EjecutarSQL(datain, out dataout, out pStError);
                pDataOUT = dataout;
                return valretorno;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                datain = (object[])pDataIN;
                valretorno = com.EjecutarSQL(datain, out dataout, out pStError);
                pDataOUT = dataout;
                return valretorno;
            }
            catch (TimeoutException ex)
            {
                // Example: if the channel's OperationTimeout is 30 seconds and the timeout arrives
                // after 10, the session is rebuilt and the statement sent again. If it arrives
                // after 30 or more, it becomes a COMException.
                if (elapsed.Elapsed >= ((IContextChannel)com).OperationTimeout)
                {
                    throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
                }
                InicializaServer();
                datain = (object[])pDataIN;
                valretorno = com.EjecutarSQL(datain, out dataout, out pStError);
                pDataOUT = dataout;
                return valretorno;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
            
        }
        /// <summary>
        /// Converts pDataIn inside the try block, so a non-array argument becomes a COMException.
        /// No failure reconnects or retries.
        /// </summary>
        public int Localizacion(object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {
                object[] datain = (object[])pDataIn;
                object[] dataout;
                int valretorno = com.Localizacion(datain, out dataout, out pStError);
                pDataOut = dataout;
                return valretorno;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        private void OnChannelFaulted(object sender, EventArgs e)
        {
            
        }

        /// <summary>
        /// Closes the channel gracefully unless it is Faulted, in which case it aborts instead,
        /// since Close on a faulted WCF channel throws. Does nothing when Set_Appserver was never
        /// called.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                IClientChannel channel = (IClientChannel)com;
                if (channel.State == CommunicationState.Faulted)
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
