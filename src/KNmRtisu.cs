/*
 * Exposes a session-based WCF service to COM clients. KNmRtisu implements the COM-visible
 * IKNmRtisu and Midas.IAppServer, and its data methods forward each call to a channel of the
 * ServiceReference.IKNmRtisuWCF contract. Set_Appserver must be called first to build the channel.
 * ProgramLogin should follow, because it records the login data that InicializaServer replays
 * whenever the channel has to be rebuilt. Variant arguments are cast or wrapped into object[] to
 * fit the contract, and exceptions are turned into COMException. Some methods rebuild the channel,
 * log in again and retry once after a communication failure or timeout; the others report the
 * failure at once.
 */
using System;
using Midas;
using System.ServiceModel;

using System.Runtime.InteropServices;

namespace KNmRtisuBD
{
    /// <summary>
    /// The GUID and the member order below make up the identity compiled COM clients bind to, so
    /// changing either breaks those clients.
    /// </summary>
    [ComVisible(true)]
    [Guid("09F36961-0EBC-4DB6-A3A7-8BA9AC65F6F5")]
    public interface IKNmRtisu
    {
        void Set_Appserver(string valueA, string valueB);
        /// <summary>
        /// The int comes straight from the service; InicializaServer treats a return of 1 as a
        /// failed login.
        /// </summary>
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }

    /// <summary>
    /// ProgId lets late-bound clients create the object by name, and AutoDual also exposes the
    /// class members through a generated dual interface.
    /// </summary>
    [ComVisible(true)]
    [Guid("8A5ED5A7-2D2C-4F99-BECC-1790A2155ACD"), ClassInterface(ClassInterfaceType.AutoDual), ProgId("KNmRtisuBD.KNmRtisu")]
    public class KNmRtisu : IKNmRtisu, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// The live channel. It stays null until Set_Appserver runs, so an earlier call raises
        /// NullReferenceException, which the general catch turns into a COMException.
        /// </summary>
        private ServiceReference.IKNmRtisuWCF com;
        /// <summary>
        /// Login input saved by ProgramLogin so InicializaServer can repeat the login on a fresh
        /// channel; the two fields below receive that replayed login's output.
        /// </summary>
        private object g_data_in;
        private object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// Connection values saved by Set_Appserver so a rebuilt channel targets the same endpoint.
        /// </summary>
        private string g_valueA, g_valueB;
        /// <summary>
        /// Fixed text meaning the inactivity time was exceeded and the user must log in again.
        /// Non-retrying methods report it instead of the exception's own message.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        public KNmRtisu()
        {

        }

        /// <summary>
        /// Rebuilds the channel and logs in again. The contract requires a session, so a new
        /// channel knows nothing of the earlier login until ProgramLogin is replayed.
        /// </summary>
        private void InicializaServer()
        {
            // A new channel is built from the last values passed to Set_Appserver, which aborts
            // the old one.
            Set_Appserver(g_valueA, g_valueB);

            // Only a result of 1 aborts the retry. ProgramLogin turns its own communication
            // failure or timeout into a return of 0, so in those cases the caller's retry still
            // goes ahead.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                throw new System.Runtime.InteropServices.COMException(g_Txterror);
        }

        /// <summary>
        /// Must run before any other call. It may be called again to switch endpoints, and it also
        /// runs on every InicializaServer.
        /// </summary>
        public void Set_Appserver(string valueA, string valueB)
        {
            g_valueA = valueA;
            g_valueB = valueB;
            // Abort is used rather than Close because Close throws on a faulted channel and may
            // block; Abort drops the old channel at once in any state.
            if (com != null)
                ((System.ServiceModel.IClientChannel)com).Abort();
            com = new KactusDiscovery.ServiceWrapper<KNmRtisuBD.ServiceReference.IKNmRtisuWCF>(valueA, valueB).Channel;
        }

        #region IAppServer Members

        /// <summary>
        /// Retries once, after both CommunicationException and TimeoutException.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Object objTemp;
            Object objTemp1;
            try
            {
                objTemp = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                // A null result becomes DBNull.Value, which marshals to COM as a null variant
                // instead of an empty one.
                if (objTemp == null)
                    return System.DBNull.Value;
                else
                    return objTemp;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                // FaultException derives from CommunicationException, so this clause must stay
                // before that one. Faults sent by the service are never retried.
                throw new System.Runtime.InteropServices.COMException(ex.Message);

            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Retries the same arguments once on a rebuilt channel. An exception from the
                // retry leaves the method unwrapped, because sibling catch clauses do not handle
                // exceptions thrown inside a catch block.
                InicializaServer();

                objTemp1 = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                if (objTemp1 == null)
                    return System.DBNull.Value;
                else
                    return objTemp1;
            }
            catch (System.TimeoutException)
            {
                InicializaServer();
                objTemp1 = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                if (objTemp1 == null)
                    return System.DBNull.Value;
                else
                    return objTemp1;
            }
            catch (Exception ex)
            {
                // The exception type name is put in front of the message with no separator, for
                // example "System.InvalidOperationException" followed directly by its text.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Retries once on both communication failure and timeout. The contract needs Params as
        /// object[], so the variant is normalised first.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {

            if (CommandText == null)
                CommandText = "";
            // DBNull becomes an empty string, which is not an array, so the next step wraps it;
            // DBNull ends up as the one-element array [""].
            if (Params is System.DBNull)
                Params = "";

            object[] pParmsTemp;
            // An incoming object[] is passed as it is. Any other value, such as 5, is wrapped into
            // [5].
            if (Params is object[] && !(Params is System.DBNull))
                pParmsTemp = (object[])Params;
            else
            {
                pParmsTemp = new object[1];
                pParmsTemp[0] = Params;
            }

            try
            {
                // The updated pParmsTemp returned by the service is never copied back. The
                // caller's Params is reset to an empty string instead.
                object objTemp = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pParmsTemp, ref OwnerData);
                Params = "";
                return objTemp;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);

            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                object objTemp1 = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pParmsTemp, ref OwnerData);
                Params = "";
                return objTemp1;
            }
            catch (System.TimeoutException)
            {
                InicializaServer();
                object objTemp1 = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pParmsTemp, ref OwnerData);
                Params = "";
                return objTemp1;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Retries only after CommunicationException; a timeout is reported with the fixed Message
        /// text.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {

            object[] pDataTemp;
            // This cast runs before the try, so a non-array, non-DBNull Data raises
            // InvalidCastException directly rather than a COMException. Null passes through the
            // cast as a null array.
            if (!(Data is System.DBNull))
                pDataTemp = (object[])Data;
            else
            {
                pDataTemp = new object[1];
                pDataTemp[0] = "";
            }

            try
            {

                return com.AS_DataRequest(ProviderName, pDataTemp);

            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);

            }
            catch (System.ServiceModel.CommunicationException)
            {
                // The retry reuses pDataTemp, which was built before the first attempt.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, pDataTemp);
            }
            catch (System.TimeoutException ex)
            {
                // No retry here: the type name is joined directly to Message, giving
                // "System.TimeoutException" followed by the expiry text.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Same pattern as AS_DataRequest: one retry only after a communication failure.
        /// </summary>
        public object AS_GetProviderNames()
        {

            try
            {
                return com.AS_GetProviderNames();


            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);

            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }

        }

        /// <summary>
        /// Same pattern as AS_DataRequest; OwnerData is passed by ref both times, so the retry gets
        /// whatever the failed first call left in it.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {


            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);

            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Same pattern as AS_GetParams; Row is sent untouched, with no array conversion.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);

            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// The only IAppServer member that never retries: a communication failure is reported with
        /// its own message and a timeout with Message.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);

            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        #endregion

        #region KNmRtisu Members

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Called directly by clients and also from InicializaServer, where g_data_in is passed
        /// back in. Communication failures and timeouts come back as a return of 0 with the error
        /// text rather than as exceptions.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Saved before the cast, so even input that fails the cast becomes the data a
                // later InicializaServer replays.
                g_data_in = p_data_in;

                // A non-array input throws InvalidCastException, which the last clause turns into
                // a COMException holding just the message.
                object[] args = (object[])p_data_in;

                object[] pData;

                int returnTemp = com.ProgramLogin(args, out pData, out p_txtError);
                p_data_out = pData;
                return returnTemp;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // The out value 0 is a boxed int, not an array, so callers have to check
                // p_txtError before using p_data_out.
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (System.TimeoutException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);

            }

        }

        /// <summary>
        /// No retry: communication failures and timeouts both report Message. DBNull input is sent
        /// as [""].
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] pDataTemp;
            // The cast is outside the try, so a non-array input raises InvalidCastException
            // uncaught; null goes through as a null array.
            if (!(pDataIN is System.DBNull))
                pDataTemp = (object[])(pDataIN);
            else
            {
                pDataTemp = new object[1];
                pDataTemp[0] = "";
            }

            try
            {
                object[] pDataTempO;
                int returnTemp = com.Generic(pDataTemp, out pDataTempO);
                pDataOUT = pDataTempO;
                return returnTemp;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);

            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // The type name and Message are joined with no separator, unlike the methods
                // below, which put two spaces between them.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);

            }
        }

        /// <summary>
        /// Returns the service's DateTime as it is. No retry, and failures use the two-space "type
        /// text" format.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
                
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);

            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
                
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);

            }
        }

        /// <summary>
        /// The cast is inside the try, so a non-array pArrPrograma becomes a COMException through
        /// the last clause. The service's object[] result is handed back as a variant.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] pArrProgramaTemp = (object[])pArrPrograma;
                object[] pData;
                com.BuscarPathProgramaArreglo(pArrProgramaTemp, pStParams, pStTipUsua, pStCodUsua, out pData);
                pDataOUT = pData;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
                
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);

            }
        }

        /// <summary>
        /// Forwards the array and returns the service's int unchanged. Failures are never retried.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] PDataINTemp = (object[])pDataIN;
                return com.GenerarRMT(PDataINTemp);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
                
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);

            }
        }

        /// <summary>
        /// Same conversion and error handling as GenerarRMT, with no result.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] PDataINTemp = (object[])pDataIN;
                com.AsignaEmpresa(PDataINTemp);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
                
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);

            }
        }

        /// <summary>
        /// Retries once on both communication failure and timeout, like AS_ApplyUpdates. A
        /// non-array input throws InvalidCastException inside the try and is reported through the
        /// last clause.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] PDataINTemp = (object[])pDataIN;
                object[] pDataTempO;
                int returnTemp = com.EjecutarSQL(PDataINTemp, out pDataTempO, out pStError);
                pDataOUT = pDataTempO;
                return returnTemp;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }   
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();

                // The input is cast again because the try block's locals are not in scope here.
                // The retried call's results fill both out parameters.
                object[] PDataINTemp = (object[])pDataIN;
                object[] pDataTempO;
                int returnTemp = com.EjecutarSQL(PDataINTemp, out pDataTempO, out pStError);
                pDataOUT = pDataTempO;
                return returnTemp;
            }
            catch (System.TimeoutException)
            {
                InicializaServer();

                object[] PDataINTemp = (object[])pDataIN;
                object[] pDataTempO;
                int returnTemp = com.EjecutarSQL(PDataINTemp, out pDataTempO, out pStError);
                pDataOUT = pDataTempO;
                return returnTemp;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);

            }
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Closes the current channel if one exists. Set_Appserver already handles any channel that
        /// was replaced.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                System.ServiceModel.IClientChannel channel = (System.ServiceModel.IClientChannel)com;
                // A faulted channel has to be aborted because Close would throw on it; any other
                // state is closed normally so pending work can finish.
                if (channel.State == System.ServiceModel.CommunicationState.Faulted)
                    channel.Abort();
                else
                    channel.Close();
            }
        }
        #endregion
    }
}
