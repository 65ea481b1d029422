/*
 * Exposes a COM object that forwards calls from COM clients, including the Midas.IAppServer
 * provider calls, to a session-based WCF service through the channel held in com. Set_Appserver
 * must run first to create the channel, and ProgramLogin then opens the session; both save their
 * arguments so InicializaServer can rebuild the channel and log in again. Each wrapper casts COM
 * variant arguments to object arrays, calls the channel, and turns WCF faults and other errors
 * into COMException. In several methods a communication error, and in some also a timeout,
 * triggers a reconnect and one repeat of the call; the others raise the idle-timeout message or
 * return an error code.
 */
using System;
using Microsoft.Win32;
using System.ServiceModel;
using System.ServiceModel.Channels;

using KNmDpredBD.ServiceReference;
using System.Runtime.InteropServices;
using KactusDiscovery;

namespace KNmDpredBD
{
    /// <summary>
    /// AutoDual has COM generate a class interface for both early and late binding, and the ProgId
    /// lets COM clients create the object by name; the Guid keeps the class identity fixed.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("26AE7EA6-3512-4E04-B3B3-4EBE9BE6C78A")]
    [ProgId("KNmDpredBD.KNmDpred")]
    public class KNmDpred : IKNmDpred, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Fixed Spanish text saying the idle time was exceeded and asking the user to sign in
        /// again; several wrappers append it to the exception type name in place of the transport
        /// error's own message.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// Channel typed as the service contract; it stays null until Set_Appserver runs, so a call
        /// made before that fails inside its try block and comes back as a COMException.
        /// </summary>
        IKNmDpredWCF com;
        /// <summary>
        /// Last login arguments from ProgramLogin, replayed by InicializaServer when it rebuilds
        /// the session.
        /// </summary>
        Object g_data_in;
        /// <summary>
        /// This and g_Txterror receive the output and error text of a replayed login; g_Txterror
        /// becomes the COMException message when that login returns 1.
        /// </summary>
        Object g_data_out;
        String g_Txterror;
        /// <summary>
        /// Host and port from the last Set_Appserver call, reused to build a new channel on
        /// reconnect.
        /// </summary>
        string g_host;
        string g_port;
        

        /// <summary>
        /// Creates the object with no channel; COM clients must call Set_Appserver and then
        /// ProgramLogin before any other member.
        /// </summary>
        public KNmDpred()
        {

        }

        /// <summary>
        /// Rebuilds the channel and logs in again with the saved arguments, because the service
        /// contract needs a session and a new channel starts a new one. A return value of 1 from
        /// ProgramLogin, a rejected login or a communication error or timeout during it, raises a
        /// COMException with its message instead of the caller's retry.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_host, g_port);

            // Replays g_data_in, and each reconnect overwrites g_data_out and g_Txterror.
            if (this.ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                // Because InicializaServer runs inside a catch block, this exception is not caught
                // by the calling method's later catch clauses and reaches the COM client directly.
                throw new COMException(g_Txterror);
            }

        }

        #region Midas.IAppServer Members

        public Object AS_ApplyUpdates(string ProviderName, Object Delta, int MaxErrors, out int ErrorCount, ref Object OwnerData)
        {
            // FaultException derives from CommunicationException, so its catch must come first;
            // otherwise service faults would trigger a reconnect instead of surfacing as
            // COMException. TimeoutException is a separate type and needs its own block.
            try
            {
                object result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount,ref OwnerData);

                // A null result becomes DBNull.Value so the COM caller receives a null variant
                // rather than an empty one.
                if (result == null)
                    return DBNull.Value;
                else
                    return result;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // Rebuild the channel, log in again, then repeat the call once; an exception from
                // the repeat is not caught by the sibling catch blocks and leaves as its own type.
                InicializaServer();

                object result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                if (result == null)
                    return DBNull.Value;
                else
                    return result;
            }
            catch (TimeoutException e)
            {
                // Unlike most wrappers, a timeout here also reconnects and retries instead of
                // reporting the idle message.
                InicializaServer();

                object result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                if (result == null)
                    return DBNull.Value;
                else
                    return result;
            }
            catch (Exception e)
            {
                // Any other error, such as an invalid cast, becomes a COMException whose text is
                // the type's full name followed directly by the message, with no separator.
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public Object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref Object Params, ref Object OwnerData)
        {
            // COM may pass a null string; the service then receives an empty one instead.
            if (CommandText == null)
                CommandText = "";

            // A DBNull Params is replaced by an empty string and then wrapped below as a
            // one-element array: DBNull becomes {""}, a scalar 5 becomes {5}, and an object array
            // is passed as it is.
            if (Params is DBNull)
                Params = "";

            Object[] lParams;
            if ((Params is Object[]) & (!(Params is DBNull)))
                lParams = (Object[])Params;
            else
            {
                lParams = new Object[1];
                lParams[0] = Params;
            }

            try
            {

                object reco = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref lParams, ref OwnerData);
                // The service may change lParams through its ref parameter, but the caller's
                // Params is reset to an empty string after each call that returns, so those
                // changes are not passed back.
                Params = "";

                return reco;
            }
            catch (FaultException e)
            {

                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // Both transport errors and timeouts reconnect and repeat the call once with the
                // same lParams, as in AS_ApplyUpdates.
                InicializaServer();

                object reco = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref lParams, ref OwnerData);

                Params = "";

                return reco;
            }
            catch (TimeoutException e)
            {
                InicializaServer();

                object reco = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref lParams, ref OwnerData);

                Params = "";

                return reco;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }

        }

        public Object AS_DataRequest(string ProviderName, Object Data)
        {
            Object[] lParams;
            // Any non-DBNull Data is cast directly, and the cast runs outside the try, so a value
            // that is not an object array leaves as InvalidCastException rather than COMException.
            if (!(Data is DBNull))
                lParams = (Object[])Data;
            else
            {
                // DBNull becomes the one-element array {""}, matching the substitution in
                // AS_GetRecords and Generic.
                lParams = new Object[1];
                lParams[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, lParams);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                InicializaServer();

                return com.AS_DataRequest(ProviderName, lParams);
            }
            catch (TimeoutException e)
            {
                // A timeout is not retried here; the caller gets the type name joined to the
                // idle-timeout message, with no space between them.
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // Only a communication error reconnects and retries; timeouts fall through to the
                // idle message below.
                InicializaServer();

                return com.AS_GetProviderNames();
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName +Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }

        }
        
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // Same recovery as AS_GetProviderNames: a reconnect and one retry only on
                // communication errors, with OwnerData passed again by reference.
                InicializaServer();

                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName +Message);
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
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // Retried once after a reconnect; exceptions from the second attempt are not
                // converted to COMException.
                InicializaServer();

                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName +Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);

            }

        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // Unlike the other provider calls, a communication error here is raised at once
                // with its own message, with no reconnect or retry.
                throw new COMException(e.Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName +Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);

            }
        }
        /// <summary>
        /// Releases the channel if one was created; it does not log out or clear the saved host,
        /// port or login arguments.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {

                // A faulted channel cannot be closed gracefully, since Close would throw, so it is
                // aborted; otherwise Close lets the session end normally.
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                    ((IClientChannel)com).Abort();
                else
                    ((IClientChannel)com).Close();
            }
        }



        #endregion

        /// <summary>
        /// Result codes: 1 means a login the service rejected, with the reason in p_txtError, or a
        /// transport error or timeout, with its message in p_txtError and p_data_out set to the
        /// integer 0, not an array. 0 is returned only by the service.
        /// </summary>
        public int ProgramLogin(Object p_data_in, out Object p_data_out, out String p_txtError)
        {

            try
            {
                // Saved before the cast and the call, so InicializaServer replays these arguments
                // even if this login fails.
                g_data_in = p_data_in;
                // A non-array argument throws InvalidCastException here, which the last catch
                // turns into a COMException carrying only the message.
                Object[] pDataIN = (Object[])p_data_in;

                Object[] pDataOUT;
                int result = com.ProgramLogin(pDataIN, out pDataOUT, out p_txtError);
                p_data_out = pDataOUT;

                return result;
            }
            catch (FaultException ex)
            {
                // A service fault during login is raised rather than returned as 1, so
                // InicializaServer propagates it as this COMException.
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;

                return 1;
            }
            catch (TimeoutException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;

                return 1;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.Message);
            }


        }

        public int Generic(Object pDataIN, out Object pDataOUT)
        {


            Object[] lDataIN;

            // sin parametros lo manda null y no se cae
            if (pDataIN is DBNull)
            {
                lDataIN = new Object[1];
                lDataIN[0] = "";
            }
            else
                lDataIN = (Object[])pDataIN;

            // The cast above runs outside the try, so a non-array argument is not converted to
            // COMException.
            try
            {
                Object[] lDataOUT;
                int result = com.Generic(lDataIN, out lDataOUT);
                pDataOUT = lDataOUT;

                return result;

            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Generic never reconnects; a transport error or timeout is reported as the type
                // name joined to the idle message.
                throw new COMException(ex.GetType().FullName + Message);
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

        public DateTime BuscarFechaServidor()
        {

           

                try
                {

                    return  com.BuscarFechaServidor();
                }
                catch (FaultException ex)
                {
                    throw new COMException(ex.Message);
                }
                catch (CommunicationException ex)
                {
                    throw new COMException(ex.GetType().FullName + "  " +Message);
                }
                catch (TimeoutException ex)
                {
                    // For a timeout the text reads System.TimeoutException, two spaces, then the
                    // idle message; no reconnect is attempted.
                    throw new COMException(ex.GetType().FullName + "  " +Message);
                }
                catch (Exception ex)
                {
                    throw new COMException(ex.GetType().FullName + "  " +ex.Message);
                }
            


        }

        public void ActualizarSalidas(string pStCodProg)
        {

          
                try
                {
                    // Errors map the same way as in BuscarFechaServidor.
                    com.ActualizarSalidas( pStCodProg);
                }
                catch (FaultException ex)
                {
                    throw new COMException(ex.Message);
                }
                catch (CommunicationException ex)
                {
                    throw new COMException(ex.GetType().FullName + "  " +Message);
                }
                catch (TimeoutException ex)
                {
                    throw new COMException(ex.GetType().FullName + "  " +Message);
                }
                catch (Exception ex)
                {
                    throw new COMException(ex.GetType().FullName + "  " +ex.Message);
                }
            

        }

        public void BuscarPathProgramaArreglo(Object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out Object pDataOUT)
        {

          
                try
                {
                    // The cast is inside the try, so a non-array argument becomes a COMException
                    // with the InvalidCastException type name and two spaces.
                    Object[] lArrPrograma = (Object[])pArrPrograma;
                    Object[] lDataOUT;
                    com.BuscarPathProgramaArreglo(lArrPrograma, pStParams, pStTipUsua, pStCodUsua, out lDataOUT);
                    pDataOUT = lDataOUT;
                }
                catch (FaultException ex)
                {
                    throw new COMException(ex.Message);
                }
                catch (CommunicationException ex)
                {
                    throw new COMException(ex.GetType().FullName + "  " +Message);
                }
                catch (TimeoutException ex)
                {
                    throw new COMException(ex.GetType().FullName + "  " +Message);
                }
                catch (Exception ex)
                {
                    throw new COMException(ex.GetType().FullName + "  " +ex.Message);
                }


        }

        public int GenerarRMT(Object pDataIN)
        {
            try
            {
                Object[] lDataIN = (Object[])pDataIN;

                return com.GenerarRMT(lDataIN);

            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // No reconnect here; transport errors and timeouts both end as the idle-timeout
                // COMException.
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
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
                    Object[] lDataIN = (Object[])pDataIN;
                    // Returns nothing, so success is known only from the absence of an exception.
                    com.AsignaEmpresa(lDataIN);
                }
                catch (FaultException ex)
                {
                    throw new COMException(ex.Message);
                }
                catch (CommunicationException ex)
                {
                    throw new COMException(ex.GetType().FullName + "  " +Message);
                }
                catch (TimeoutException ex)
                {
                    throw new COMException(ex.GetType().FullName + "  " +Message);
                }
                catch (Exception ex)
                {
                    throw new COMException(ex.GetType().FullName + "  " +ex.Message);
                }
            

        }

        public int EjecutarSQL(Object pDataIN, out Object pDataOUT, out String pStError)
        {

            try
            {

                Object[] ldataIN = (Object[])pDataIN;
                Object[] lDataOUT;

                int result = com.EjecutarSQL(ldataIN, out lDataOUT, out pStError);
                pDataOUT = lDataOUT;

                return result;
            }

            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Reconnect, cast again because ldataIN from the try is out of scope here, and
                // repeat the call once; a timeout below does the same.
                InicializaServer();
                Object[] ldataIN = (Object[])pDataIN;
                Object[] lDataOUT;

                int result = com.EjecutarSQL(ldataIN, out lDataOUT, out pStError);
                pDataOUT = lDataOUT;

                return result;
            }
            catch (TimeoutException ex)
            {
                InicializaServer();
                Object[] ldataIN = (Object[])pDataIN;
                Object[] lDataOUT;

                int result = com.EjecutarSQL(ldataIN, out lDataOUT, out pStError);
                pDataOUT = lDataOUT;

                return result;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public int Procesar(Object pDataIn, out Object pDataOut, out String pStError)
        {

            try
            {

                Object[] ldataIN = (Object[])pDataIn;
                Object[] lDataOUT;

                int result = com.Procesar(ldataIN, out lDataOUT, out pStError);
                pDataOut = lDataOUT;

                return result;
            }

            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Unlike ProgramLogin, a transport error or timeout here returns 0, not 1, with
                // pDataOut set to the integer 0 and the message in pStError, and no reconnect is
                // made.
                pDataOut =0;
                pStError = ex.Message;

                return 0;
            }
            catch (TimeoutException ex)
            {
                pDataOut =0;
                pStError = ex.Message;

                return 0;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public int Progreso(Object pDataIn, out Object pDataOut, out String pStError)
        {

            try
            {

                Object[] ldataIN = (Object[])pDataIn;
                Object[] lDataOUT;

                int result = com.Progreso(ldataIN, out lDataOUT, out pStError);
                pDataOut = lDataOUT;

                return result;
            }

            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // As in EjecutarSQL, both transport errors and timeouts reconnect and repeat the
                // call once.
                InicializaServer();
                Object[] ldataIN = (Object[])pDataIn;
                Object[] lDataOUT;

                int result = com.Progreso(ldataIN, out lDataOUT, out pStError);
                pDataOut = lDataOUT;

                return result;
            }
            catch (TimeoutException ex)
            {
                InicializaServer();
                Object[] ldataIN = (Object[])pDataIn;
                Object[] lDataOUT;

                int result = com.Progreso(ldataIN, out lDataOUT, out pStError);
                pDataOut = lDataOUT;

                return result;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Each call builds a new channel, then aborts the previous one, which may already have
        /// failed, so the old session does not stay open.
        /// </summary>
        public void Set_Appserver(string host, string port)
        {
            // Saved first so InicializaServer can rebuild the channel with the same address.
            g_host = host;
            g_port = port;

            var service = new ServiceWrapper<IKNmDpredWCF>(host,port);
            // The old channel is aborted only after the new wrapper is built, so if construction
            // fails the old channel stays in com, although g_host and g_port already hold the new
            // values.
            if (com != null)
                ((IClientChannel)com).Abort();
            com = service.Channel;
        }


        #region Métodos privados

        private void OnChannelFaulted(object sender, EventArgs e)
        { }

        #endregion
    }
}
