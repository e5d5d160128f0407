/*
 * Exposes a remote WCF service to COM clients. Each remote method converts COM variants such as
 * DBNull into the object arrays the service contract expects, forwards the call through one shared
 * channel, and reports most failures as COMException. Set_Appserver builds the channel and records
 * the server and port, and ProgramLogin records the login payload. Together these let
 * InicializaServer rebuild the channel and log in again. Some calls catch a
 * CommunicationException, reconnect this way and retry once, while the others only report the
 * failure. Dispose closes the channel, or aborts it if it is faulted.
 */
using System;
using System.ServiceModel;
using Midas;
using KactusDiscovery;
using System.Runtime.InteropServices;

namespace KSoInterBD
{
    /// <summary>
    /// Clase de encapsulamiento (presentación)
    /// </summary>
    [ComVisible(true), Guid("A101E1D1-D6F2-4797-9046-18D460789F02")]
    [ClassInterface(ClassInterfaceType.AutoDual), ProgId("KSoInterBD.KSoInter")]

    public class KSoInter : IKSoInter, IAppServer, IDisposable
    {

        /// <summary>
        /// WCF proxy that every remote call goes through. It is replaced whenever Set_Appserver
        /// runs, including during the reconnect in InicializaServer.
        /// </summary>
        private KSoInterBD.ServiceReference.IKSoInterWCF com;

        // INICIO PARA GUARDAR EL LOGIN Y RECONECTARSE
        private Object g_data_in, g_data_out;
        /// <summary>
        /// Error text from the most recent ProgramLogin, including the replay in InicializaServer,
        /// which throws it as the COMException message.
        /// </summary>
        private String g_Txterror;
        /// <summary>
        /// Server and port from the last Set_Appserver, replayed by InicializaServer to rebuild the
        /// channel.
        /// </summary>
        private String g_servidor;
        private String g_puerto;
        /// <summary>
        /// Text appended after the exception's full type name when a call times out, and in some
        /// methods when it loses its connection.
        /// </summary>
        String Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// Reconnects by rebuilding the channel from g_servidor and g_puerto and replaying the
        /// stored g_data_in login, so it depends on Set_Appserver and ProgramLogin having already
        /// run. A login result of 1 becomes a COMException carrying the login error text.
        /// ProgramLogin also returns 1 on its own communication or timeout errors.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_servidor, g_puerto);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                throw new COMException(g_Txterror);
        }

        public void Set_Appserver(string pStServidor, string pStPuerto)
        {
            // Storing server and port before building the channel lets InicializaServer repeat
            // this exact call later.
            g_servidor = pStServidor;
            g_puerto = pStPuerto;
            com = new ServiceWrapper<KSoInterBD.ServiceReference.IKSoInterWCF>(pStServidor, pStPuerto).Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Forwards a Delta update and maps a null result to DBNull.Value, so the COM caller
        /// receives DBNull rather than null. On CommunicationException it reconnects and retries
        /// once. An exception thrown by that retry leaves the method unwrapped, because sibling
        /// catch clauses do not handle exceptions raised inside a catch block.
        /// </summary>
        public Object AS_ApplyUpdates(string ProviderName, Object Delta, int MaxErrors, out int ErrorCount, ref Object OwnerData)
        {
            Object l_resultado;
            try
            {
                l_resultado = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (l_resultado == null) { return DBNull.Value; } else { return l_resultado; }
            }
            catch (FaultException ex)
            {
                // FaultException derives from CommunicationException, so this clause must stay
                // above the reconnect clause. Otherwise service-side faults would be treated as a
                // lost connection and trigger a reconnect.
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                l_resultado = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (l_resultado == null) { return DBNull.Value; } else { return l_resultado; }
            }
            catch (TimeoutException ex)
            {
                // Timeouts are not retried here. The caller sees the type name immediately
                // followed by the inactivity message.
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// Normalizes COM arguments before the call: a null CommandText becomes empty, and Params
        /// is always sent as an object array. For example, Params = DBNull becomes "" and is sent
        /// as [""], Params = 7 is sent as [7], and an object[] passes through unchanged. Unlike the
        /// other methods, it reconnects and retries on timeouts as well as on lost connections.
        /// </summary>
        public Object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref Object Params, ref Object OwnerData)
        {
            if (CommandText == null) { CommandText = ""; };
            if (Params is System.DBNull) { Params = ""; };
            Object[] pData;
            if (Params is Object[] && !(Params is System.DBNull))
            {
                pData = (Object[])Params;

            }
            else
            {
                pData = new object[1];
                pData[0] = Params;
            }
            try
            {
                Object l_resultado;
                // pData goes by ref, so the service may replace the array held in this local
                // variable.
                l_resultado = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pData, ref OwnerData);
                // Params is set to "" after every successful call, so values the service writes
                // back into pData are not copied into it.
                Params = "";
                return l_resultado;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                Object l_resultado;
                l_resultado = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pData, ref OwnerData);
                Params = "";
                return l_resultado;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                Object l_resultado;
                l_resultado = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pData, ref OwnerData);
                Params = "";
                return l_resultado;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// A non-DBNull Data is cast to object[] before the try, so a value of another type raises
        /// InvalidCastException directly instead of a COMException. DBNull is sent as [""].
        /// </summary>
        public Object AS_DataRequest(string ProviderName, Object Data)
        {
            Object[] dataParams;
            if (!(Data is System.DBNull)) { dataParams = (Object[])Data; } else { dataParams = new object[1]; dataParams[0] = ""; }
            try
            {
                return com.AS_DataRequest(ProviderName, dataParams);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, dataParams);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// Faults and timeouts become COMException, and a lost connection triggers one reconnect
        /// and retry.
        /// </summary>
        public Object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }

        }
        /// <summary>
        /// OwnerData is passed by ref straight to the proxy, so whatever the service returns in it
        /// reaches the COM caller.
        /// </summary>
        public Object AS_GetParams(string ProviderName, ref Object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// Row is forwarded unconverted, unlike Data in AS_DataRequest, and OwnerData passes by ref
        /// as in AS_GetParams.
        /// </summary>
        public Object AS_RowRequest(string ProviderName, Object Row, int RequestType, ref Object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// Has no reconnect path. A CommunicationException is reported as a COMException with its
        /// own message rather than the inactivity text.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref Object Params, ref Object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Stores the login payload in g_data_in before calling, so InicializaServer can replay it
        /// later even if this call fails. Connection and timeout failures are not thrown. Instead
        /// they return 1, with p_data_out set to 0 and the error text in p_txtError, which is the
        /// same code InicializaServer treats as a failed login.
        /// </summary>
        public Int32 ProgramLogin(Object p_data_in, out Object p_data_out, out String p_txtError)
        {
            try
            {
                g_data_in = p_data_in;
                // p_data_in must be an object[]. Any other type fails here inside the try and
                // surfaces as a COMException from the general catch.
                Object[] dataParams = (Object[])p_data_in;
                Object[] dataOutParams;
                Int32 resultado = com.ProgramLogin(dataParams, out dataOutParams, out p_txtError);
                p_data_out = dataOutParams;
                return resultado;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException e)
            {
                p_data_out = 0;
                p_txtError = e.Message;
                return 1;
            }
            catch (TimeoutException e)
            {
                p_data_out = 0;
                p_txtError = e.Message;
                return 1;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.Message);
            }
        }

        /// <summary>
        /// DBNull input is sent as [""], and other input is cast to object[] before the try.
        /// Connection loss is not retried here, only reported with the inactivity message.
        /// </summary>
        public Int32 Generic(Object pDataIN, out Object pDataOUT)
        {
            Object[] dataParams;
            if (pDataIN is System.DBNull) { dataParams = new object[1]; dataParams[0] = ""; } else { dataParams = (Object[])pDataIN; }
            try
            {
                Object[] dataOutParams;
                Int32 resultado = com.Generic(dataParams, out dataOutParams);
                pDataOUT = dataOutParams;
                return resultado;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// This operation and the ones after it, through AsignaEmpresa, never reconnect. Every
        /// failure other than a fault becomes a COMException whose text is the exception's full
        /// type name, two spaces, then either the inactivity message or the original message.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        public void ActualizarSalidas(String pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        public void BuscarPathProgramaArreglo(Object pArrPrograma, String pStParams, String pStTipUsua, String pStCodUsua, out Object pDataOUT)
        {
            try
            {
                // The cast is inside the try, so a non-array argument ends up in the general catch
                // and is reported as a COMException.
                Object[] datosPrograma = (Object[])pArrPrograma;
                Object[] dataOutParams;
                com.BuscarPathProgramaArreglo(datosPrograma, pStParams, pStTipUsua, pStCodUsua, out dataOutParams);
                pDataOUT = dataOutParams;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        public Int32 GenerarRMT(Object pDataIN)
        {
            try
            {
                Object[] dataParams = (Object[])pDataIN;
                return com.GenerarRMT(dataParams);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        public void AsignaEmpresa(Object pDataIN)
        {
            try
            {
                Object[] dataParams = (Object[])pDataIN;
                com.AsignaEmpresa(dataParams);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        /// <summary>
        /// Reconnects and retries once on CommunicationException only; timeouts are reported
        /// without a retry. The retry casts pDataIN again because the array declared in the try
        /// block is out of scope in the catch.
        /// </summary>
        public Int32 EjecutarSQL(Object pDataIN, out Object pDataOUT, out String pStError)
        {
            try
            {
                Object[] dataParams = (Object[])pDataIN;
                Object[] dataOutParams;
                Int32 resultado = com.EjecutarSQL(dataParams, out dataOutParams, out pStError);
                pDataOUT = dataOutParams;
                return resultado;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                Object[] dataParams = (Object[])pDataIN;
                Object[] dataOutParams;
                Int32 resultado = com.EjecutarSQL(dataParams, out dataOutParams, out pStError);
                pDataOUT = dataOutParams;
                return resultado;
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        #region IDisposable Members

        /// <summary>
        /// Close is used only on a channel that is not faulted, because calling Close on a faulted
        /// WCF channel throws, so a faulted channel is aborted instead. The proxy is cast to
        /// IClientChannel to reach State, Abort and Close.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)com).Abort();
                }
                else
                {
                    ((IClientChannel)com).Close();
                }
            }
        }

        #endregion

    }
}
