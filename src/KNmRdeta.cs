/*
 * Exposes the service operations to COM callers through IKNmRdeta and Midas.IAppServer, unpacking
 * variant arguments into object[] before each call on one shared session channel. Callers must
 * call Set_Appserver and then ProgramLogin, and both store their arguments in fields. After a
 * communication exception or a timeout, several members use those fields to rebuild the channel,
 * log in again and repeat the call once. Other members turn the drop into a COMException, most of
 * them with the inactivity text, while ProgramLogin and Procesar return 0 with the error text.
 * Service faults reach the caller as a COMException that carries the fault message.
 */
using KactusDiscovery;
using System;
using System.Runtime.InteropServices;
using KNmRdetaBD.ServiceReference;

namespace KNmRdetaBD
{
    /// <summary>
    /// COM-visible bridge from the desktop client to the session-based application service; each
    /// member forwards one call over channel and turns service errors into COMException for the
    /// caller.
    /// </summary>
    [ComVisible(true)]
    [Guid("0202E274-8848-44C9-A91B-899319CAD29B")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ProgId("KNmRdetaBD.KNmRdeta")]
    public class KNmRdeta : IKNmRdeta, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// The single channel that every member calls through; it stays null until Set_Appserver
        /// runs, so an earlier call fails with NullReferenceException, which the final catch of
        /// each member reports as a COMException.
        /// </summary>
        IAppServiceContract channel;



        #region AppServer
        /// <summary>
        /// A null result is returned as DBNull, so the COM caller gets a null variant rather than a
        /// null reference; a communication drop or a timeout leads to one reconnect and login, and
        /// then the same delta is sent again.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object result;
            try
            {
                result = channel.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (result == null) { return System.DBNull.Value; } else { return result; }
            }
            catch (System.ServiceModel.FaultException e)
            {
                // FaultException derives from CommunicationException, so this handler must stay
                // ahead of that one; otherwise a service fault would start a reconnect instead of
                // being reported.
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Rebuilds the channel from the stored address and logs in again with the stored
                // input; the repeated call runs outside the try, so any exception it raises
                // reaches the caller as is.
                InicializaServer();
                object resultCE = channel.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (resultCE == null) { return System.DBNull.Value; } else { return resultCE; }
            }
            catch (System.TimeoutException)
            {
                InicializaServer();
                object resultTO = channel.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (resultTO == null) { return System.DBNull.Value; } else { return resultTO; }
            }
            catch (Exception e)
            {
                // The type name is joined to the message with no separator, for example
                // "System.InvalidCastExceptionSpecified cast is not valid.".
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }
        /// <summary>
        /// The contract takes Params as object[], so a single value from COM is wrapped in a
        /// one-element array; Params is set to an empty string on return, so any values the service
        /// writes back into the array never reach the caller.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // A null CommandText is sent to the service as an empty string.
            if (CommandText == null) { CommandText = ""; }
            // DBNull becomes "" here and is then wrapped, so it reaches the service as {""}; a
            // Params of 5 becomes {5}, and an existing object[] passes through unchanged.
            if (Params is System.DBNull) { Params = ""; }
            object[] arr;
            if (Params is object[])
            { if (!(Params is System.DBNull)) { arr = (object[])Params; } else { arr = new object[1]; arr[0] = Params; } }
            else { arr = new object[1]; arr[0] = Params; }

            try
            {
                object result = channel.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arr, ref OwnerData);
                Params = "";
                return result;
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // The retry reuses the same arr and OwnerData that the failed call received.
                InicializaServer();
                object result = channel.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arr, ref OwnerData);
                Params = "";
                return result;
            }
            catch (System.TimeoutException)
            {
                InicializaServer();
                object result = channel.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arr, ref OwnerData);
                Params = "";
                return result;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }
        /// <summary>
        /// DBNull is sent as {""}; any other Data must already be an object[], and because that
        /// cast runs before the try, an InvalidCastException reaches the caller without being
        /// wrapped. Only a communication drop is retried here; a timeout is reported with the
        /// inactivity text.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] arrData;
            if (!(Data is System.DBNull))
            { arrData = (object[])Data; }
            else { arrData = new object[1]; arrData[0] = ""; }
            try
            {
                return channel.AS_DataRequest(ProviderName, arrData);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return channel.AS_DataRequest(ProviderName, arrData);
            }
            catch (System.TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + InactivityMessage);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }
        /// <summary>
        /// Follows the same pattern as AS_DataRequest: a communication drop leads to one reconnect
        /// and a repeated call, and a timeout asks the user to sign in again.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return channel.AS_GetProviderNames();
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return channel.AS_GetProviderNames();
            }
            catch (System.TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + InactivityMessage);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }
        /// <summary>
        /// Row and OwnerData pass through unchanged in both this member and AS_RowRequest, which
        /// share the same error handling as AS_GetProviderNames.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return channel.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return channel.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + InactivityMessage);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return channel.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return channel.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + InactivityMessage);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }
        /// <summary>
        /// No failure here leads to a reconnect, unlike the other IAppServer members; a
        /// communication drop is reported with its own message rather than with the inactivity
        /// text.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                channel.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + InactivityMessage);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }
        #endregion


        /// <summary>
        /// g_data_in holds the input of the last ProgramLogin call so that InicializaServer can log
        /// in again; g_data_out receives that re-login's output and is read nowhere else.
        /// </summary>
        object g_data_in, g_data_out;
        /// <summary>
        /// g_Txterror receives the re-login error text; the address and service name come from the
        /// last Set_Appserver call and are reused on every reconnect.
        /// </summary>
        string g_Txterror, g_serverAddress, g_serviceName;

        public KNmRdeta()
        {

        }

        /// <summary>
        /// Repeats Set_Appserver and ProgramLogin with the stored values, so it only works once
        /// both have been called; a login result of 1 raises a COMException with the service's
        /// error text. Because ProgramLogin returns 0 on a drop or timeout, that kind of failure
        /// during re-login is not raised here, and the caller's repeated call goes ahead.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_serverAddress, g_serviceName);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }
        /// <summary>
        /// Text used when a dropped channel is not reconnected; it says the idle time was exceeded
        /// and asks the user to sign in again.
        /// </summary>
        private string InactivityMessage = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        #region Interfaz
        /// <summary>
        /// Keeps both arguments so InicializaServer can rebuild the same channel later; the channel
        /// it replaces is aborted, since after a drop it may be faulted and Close would throw.
        /// </summary>
        public void Set_Appserver(string serverAddress, string serviceName)
        {
            g_serverAddress = serverAddress;
            g_serviceName = serviceName;
            if (channel != null) { ((System.ServiceModel.IClientChannel)channel).Abort(); }
            channel = new ServiceWrapper<IAppServiceContract>(serverAddress, serviceName).Channel;
        }
        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// The service's return code is passed through unchanged, and InicializaServer treats 1 as
        /// a failed login. A fault or any other exception becomes a COMException carrying only the
        /// message, with no type name.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            object[] arrin;
            try
            {
                // The input is stored before the cast, so a later reconnect reuses exactly what
                // the caller passed, even when the cast then fails.
                g_data_in = p_data_in;
                arrin = (object[])p_data_in;
                object[] arrOut;
                int v = channel.ProgramLogin(arrin, out arrOut, out p_txtError);
                p_data_out = arrOut;
                return v;
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                // A drop or a timeout is reported through the out parameters with a return of 0
                // instead of an exception, and p_data_out becomes the integer 0 rather than an
                // array.
                p_data_out = 0;
                p_txtError = e.Message;
                return 0;
            }
            catch (System.TimeoutException e)
            {
                p_data_out = 0;
                p_txtError = e.Message;
                return 0;
            }
            catch (Exception e)
            {
                throw new COMException(e.Message);
            }

        }
        /// <summary>
        /// DBNull input is sent as {""}; any other value must be an object[], and that cast runs
        /// before the try. Nothing here reconnects: a drop or a timeout becomes a COMException with
        /// the inactivity text.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] arr;
            if (pDataIN is System.DBNull)
            {
                arr = new Object[1];
                arr[0] = "";
            }
            else
            {
                arr = (object[])pDataIN;
            }
            try
            {
                object[] arrOut;
                int resultado = channel.Generic(arr, out arrOut);

                pDataOUT = arrOut;
                return resultado;
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + InactivityMessage);
            }
            catch (System.TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + InactivityMessage);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
            
        }
        /// <summary>
        /// Returns the DateTime that the service reports; from here on, the messages put two spaces
        /// between the type name and the text, unlike the AS_ members and Generic.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return channel.BuscarFechaServidor();
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + InactivityMessage);
            }
            catch (System.TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + InactivityMessage);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
            
        }
        /// <summary>
        /// Passes the code string to the service; a drop or a timeout is not retried and produces
        /// the inactivity text.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                channel.ActualizarSalidas(pStCodProg);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + InactivityMessage);
            }
            catch (System.TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + InactivityMessage);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
            
        }
        /// <summary>
        /// The cast sits inside the try, so an input that is not an object[] becomes a COMException
        /// that names InvalidCastException; the array the service returns is handed back through
        /// pDataOUT.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] arrDataIn = (object[])pArrPrograma;
                object[] arrDataOUT;
                channel.BuscarPathProgramaArreglo(arrDataIn, pStParams, pStTipUsua, pStCodUsua, out arrDataOUT);
                pDataOUT = arrDataOUT;
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + InactivityMessage);
            }
            catch (System.TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + InactivityMessage);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        /// <summary>
        /// Returns the service's integer unchanged; no reconnect is attempted.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] arrDataIn = (object[])pDataIN;
                return channel.GenerarRMT(arrDataIn);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + InactivityMessage);
            }
            catch (System.TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + InactivityMessage);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
           
        }
        /// <summary>
        /// No value comes back; a drop or a timeout is reported with the inactivity text and not
        /// retried.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] arrDataIn = (object[])pDataIN;
                channel.AsignaEmpresa(arrDataIn);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + InactivityMessage);
            }
            catch (System.TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + InactivityMessage);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        /// <summary>
        /// On a drop or a timeout, reconnects and logs in once, then recasts the input and repeats
        /// the call, with the same behaviour as Progreso.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] arrDataIn = (object[])pDataIN;
                object[] arrDataOut;
                int i = channel.EjecutarSQL(arrDataIn, out arrDataOut, out pStError);
                pDataOUT = arrDataOut;
                return i;
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // If the re-login returns 1, InicializaServer throws a COMException here and the
                // call is not repeated.
                InicializaServer();
                object[] arrDataIn = (object[])pDataIN;
                object[] arrDataOut;
                int i = channel.EjecutarSQL(arrDataIn, out arrDataOut, out pStError);
                pDataOUT = arrDataOut;
                return i;
            }
            catch (System.TimeoutException)
            {
                InicializaServer();
                object[] arrDataIn = (object[])pDataIN;
                object[] arrDataOut;
                int i = channel.EjecutarSQL(arrDataIn, out arrDataOut, out pStError);
                pDataOUT = arrDataOut;
                return i;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        /// <summary>
        /// A drop or a timeout is not retried here, unlike in EjecutarSQL and Progreso; as in
        /// ProgramLogin, it returns 0 with the exception message in pStError and the integer 0 in
        /// pDataOut.
        /// </summary>
        public int Procesar(object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {
                object[] arrDataIn = (object[])pDataIn;
                object[] arrDataOut;
                int i = channel.Procesar(arrDataIn, out arrDataOut, out pStError);
                pDataOut = arrDataOut;
                return i;
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                pDataOut = 0;
                pStError = e.Message;
                return 0;
            }
            catch (System.TimeoutException e)
            {
                pDataOut = 0;
                pStError = e.Message;
                return 0;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        /// <summary>
        /// Uses the same retry as EjecutarSQL: one reconnect and login, then one repeat of the
        /// call.
        /// </summary>
        public int Progreso(object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {
                object[] arrDataIn = (object[])pDataIn;
                object[] arrDataOut;
                int i = channel.Progreso(arrDataIn, out arrDataOut, out pStError);
                pDataOut = arrDataOut;
                return i;
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                object[] arrDataIn = (object[])pDataIn;
                object[] arrDataOut;
                int i = channel.Progreso(arrDataIn, out arrDataOut, out pStError);
                pDataOut = arrDataOut;
                return i;
            }
            catch (System.TimeoutException)
            {
                InicializaServer();
                object[] arrDataIn = (object[])pDataIn;
                object[] arrDataOut;
                int i = channel.Progreso(arrDataIn, out arrDataOut, out pStError);
                pDataOut = arrDataOut;
                return i;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        #endregion
        #region IDisposable Support
        /// <summary>
        /// A faulted channel must be aborted, because Close on a faulted WCF channel throws; channels
        /// replaced by reconnects were already aborted by Set_Appserver.
        /// </summary>
        public void Dispose()
        {
            // Without a prior Set_Appserver call there is no channel, and Dispose does nothing.
            if (channel != null)
            {
                if (((System.ServiceModel.IClientChannel)channel).State == System.ServiceModel.CommunicationState.Faulted)
                {
                    ((System.ServiceModel.IClientChannel)channel).Abort();
                }
                else
                {
                    ((System.ServiceModel.IClientChannel)channel).Close();
                }
            }
        }
        #endregion
    }

}
