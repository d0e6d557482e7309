/*
 * Exposes a remote application service to COM clients by forwarding each call to a WCF channel.
 * Set_Appserver must run first, since it builds the channel held in com; ProgramLogin then stores
 * its input so InicializaServer can rebuild the channel and log in again. Each wrapper converts
 * COM variants (DBNull, plain Object) into the object[] shapes the channel expects, and turns
 * service faults into COMException. On communication or timeout failures some wrappers reconnect
 * and retry once, some reconnect and then throw, and others throw at once; each method's catch
 * blocks decide which.
 */
using KactusDiscovery;
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KAcPropuBD.ServiceReference;

namespace KAcPropuBD
{
    /// <summary>
    /// AutoDual gives COM clients a generated class interface for both early and late binding, and
    /// the ProgId lets them create the object by name; the Guid values fix the COM identity.
    /// </summary>
    [Guid("81DF502D-A706-4536-8DBE-862EE9B272C0"), ComVisible(true), ClassInterface(ClassInterfaceType.AutoDual), ProgId("KAcPropuBD.KAcPropu")]
    public class KAcPropu : IKAcPropu, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Null until Set_Appserver runs; every forwarding method calls through it, so a call made
        /// earlier ends in the general catch as a COMException. Replaced on each reconnect.
        /// </summary>
        private KAcPropuBD.ServiceReference.IAppServerWcf com;
        /// <summary>
        /// Last input given to ProgramLogin, kept so InicializaServer can repeat the login after a
        /// new channel is built.
        /// </summary>
        object g_data_in;
        /// <summary>
        /// Receive the output and error text of the repeated login in InicializaServer; g_Txterror
        /// becomes the exception message when that login returns 1.
        /// </summary>
        object g_data_out;
        string g_Txterror;
        /// <summary>
        /// Server and service passed to Set_Appserver, reused by InicializaServer to build a fresh
        /// channel to the same endpoint.
        /// </summary>
        string g_servidor;
        string g_servicio;

        /// <summary>
        /// Inactivity-timeout text appended after the exception type name in many timeout and
        /// communication error messages, e.g. "System.TimeoutException" followed directly by this
        /// text, or after two spaces in the later methods.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// Forwards to the channel; on CommunicationException it reconnects and repeats the call
        /// once, while a timeout reconnects but still throws.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object v_a = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is returned as DBNull.Value, which COM interop passes to the
                // caller as a null variant rather than an empty one.
                if (v_a == null)
                {
                    return DBNull.Value;
                }

                return v_a;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                // FaultException derives from CommunicationException, so it must be caught first;
                // a fault reported by the service is passed on with its own message and never
                // retried.
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // The retry runs inside the catch block, so if it fails again its exception is not
                // caught by the sibling catch clauses and reaches the caller unwrapped.
                InicializaServer();

                object v_a = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (v_a == null)
                {
                    return DBNull.Value;
                }

                return v_a;
            }
            catch (System.TimeoutException ex)
            {
                // The channel is rebuilt and logged in again, but this update is not repeated; the
                // caller gets the timeout as a COMException.
                InicializaServer();

                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Normalizes the COM arguments before forwarding: a null CommandText becomes empty, and
        /// Params always reaches the channel as object[]. Unlike AS_ApplyUpdates, a timeout here
        /// also reconnects and retries.
        /// </summary>
        public object AS_GetRecords(string ProviderName, Int32 Count, out Int32 RecsOut, Int32 Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
            {
                CommandText = "";
            }

            // DBNull is replaced by an empty string so the wrapping below sends { "" } instead of
            // a DBNull element.
            if (Params is System.DBNull)
            {
                Params = "";
            }

            object[] v_Params;
            // An incoming object[] passes through as is; any other value, e.g. a single integer 5,
            // becomes the one-element array { 5 }.
            if (Params is object[] && !(Params is System.DBNull))
            {
                v_Params = (object[])Params;
            }
            else
            {
                v_Params = new object[1] { Params };
            }

            try
            {
                object v_a = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref v_Params, ref OwnerData);
                // Params is reset to an empty string after the call, so any array the service
                // writes back into v_Params does not reach the COM caller; OwnerData and RecsOut
                // do.
                Params = "";
                return v_a;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();

                object v_a = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref v_Params, ref OwnerData);
                Params = "";
                return v_a;
            }
            catch (System.TimeoutException)
            {
                // Timeout is treated like a communication failure here: reconnect, then repeat the
                // request once.
                InicializaServer();

                object v_a = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref v_Params, ref OwnerData);
                Params = "";
                return v_a;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Data that is not DBNull is cast straight to object[]; the cast sits outside the try, so
        /// a non-array value raises InvalidCastException to the caller without the COMException
        /// wrapping. DBNull becomes { "" }.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] v_a;
            if (!(Data is System.DBNull))
            {
                v_a = (object[])Data;
            }
            else
            {
                v_a = new object[1] { "" };
            }

            try
            {
                return com.AS_DataRequest(ProviderName, v_a);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();

                return com.AS_DataRequest(ProviderName, v_a);
            }
            catch (System.TimeoutException ex)
            {
                // Unlike a communication failure, a timeout here neither reconnects nor retries.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            } 
        }

        /// <summary>
        /// Asks the service for its provider names, retrying once after a reconnect on
        /// communication failure.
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
        /// Forwards the parameter request; OwnerData flows both ways through the ref argument,
        /// including on the retry after a reconnect.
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
        /// Same retry pattern as AS_GetParams; Row and RequestType are passed through unchanged.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, Int32 RequestType, ref object OwnerData)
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
        /// The one AS_* method that never reconnects: a communication failure is reported at once
        /// with only its message.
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

        /// <summary>
        /// Rebuilds the channel from the stored server and service, then repeats the login with
        /// g_data_in. It calls ProgramLogin directly, which never calls back here, so it cannot
        /// recurse.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_servidor, g_servicio);

            // Only a return of 1 throws; 0, which ProgramLogin also returns after a communication
            // or timeout failure, lets the caller go on to retry on the new channel.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new System.Runtime.InteropServices.COMException(g_Txterror);
            }
        }

        /// <summary>
        /// Stores the endpoint for later reconnects and replaces com with a new channel taken from
        /// ServiceWrapper.
        /// </summary>
        public void Set_Appserver(String pStServidor, String pStServicio)
        {
            g_servidor = pStServidor;
            g_servicio = pStServicio;
            com = new ServiceWrapper<IAppServerWcf>(pStServidor, pStServicio).Channel;
        }

        /// <summary>
        /// Sends the login to the service and returns its status code. It is also the login that
        /// InicializaServer repeats, so its input is kept in g_data_in.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Stored before the cast, so even an input that fails the cast is what a later
                // reconnect replays.
                g_data_in = p_data_in;

                Object[] v_data_in = (object[])(p_data_in);

                Object[] v_data_out;
                int v_return = com.ProgramLogin(v_data_in, out v_data_out, out p_txtError);
                p_data_out = v_data_out;

                return v_return;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // Communication and timeout failures do not throw here: the caller gets 0 with the
                // exception message in p_txtError and a p_data_out of 0 instead of an array.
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
        /// DBNull input is sent as { "" }; any other input is cast to object[] outside the try, so
        /// a non-array raises InvalidCastException unwrapped. Communication and timeout failures
        /// throw without reconnecting.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            Object[] v_DataIn;
            if (pDataIN is System.DBNull)
            {
                v_DataIn = new Object[1] { "" };
            }
            else
            {
                v_DataIn = (object[])(pDataIN);
            }

            try
            {
                Object[] v_DataOut;
                int v_return = com.Generic(v_DataIn, out v_DataOut);
                pDataOUT = v_DataOut;
                return v_return;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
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
        /// Returns the server's date and time. From here on, messages built from a type name put
        /// two spaces between it and the text.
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

        /// <summary>
        /// Forwards the program code; nothing is returned, and failures surface only as
        /// COMException.
        /// </summary>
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
        /// Casts the program array, forwards it with the parameter, user type and user code
        /// strings, and hands back the service's output array. A cast failure ends in the general
        /// catch as a COMException.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                Object[] v_ArrPrograma = (object[])(pArrPrograma);

                Object[] v_DataOut;
                com.BuscarPathProgramaArreglo(v_ArrPrograma, pStParams, pStTipUsua, pStCodUsua, out v_DataOut);

                pDataOUT = v_DataOut;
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
        /// Returns the service's integer result for the given array; no reconnect on any failure.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                Object[] v_DataIn = (object[])(pDataIN);

                return com.GenerarRMT(v_DataIn);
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
        /// Sends the array to the service with no result; failures throw without reconnecting.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                Object[] v_DataIn = (object[])(pDataIN);

                com.AsignaEmpresa(v_DataIn);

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
        /// Runs the request and returns the service status, output array and error text. A
        /// communication failure reconnects and repeats the call once; a timeout reconnects but
        /// reports the timeout.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                Object[] v_DataIn = (object[])(pDataIN);

                Object[] v_DataOut;

                int v_return = com.EjecutarSQL(v_DataIn, out v_DataOut, out pStError);

                pDataOUT = v_DataOut;

                return v_return;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();

                // The input is cast again because v_DataIn from the try block is out of scope in
                // the catch.
                Object[] v_DataIn = (object[])(pDataIN);

                Object[] v_DataOut;

                int v_return = com.EjecutarSQL(v_DataIn, out v_DataOut, out pStError);

                pDataOUT = v_DataOut;

                return v_return;
            }
            catch (System.TimeoutException ex)
            {
                // If the relogin inside InicializaServer throws a COMException, that replaces the
                // timeout message.
                InicializaServer();

                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Same shape as EjecutarSQL without any reconnect; communication and timeout failures are
        /// returned like ProgramLogin's, not thrown.
        /// </summary>
        public int Procesar(object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {

                Object[] v_DataIn = (object[])(pDataIn);

                Object[] v_DataOut;
                int v_return = com.Procesar(v_DataIn, out v_DataOut, out pStError);
                pDataOut = v_DataOut;

                return v_return;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // The caller gets 0, pDataOut of 0 and the exception message in pStError.
                pDataOut = 0;
                pStError = ex.Message;
                return 0;
            }
            catch (System.TimeoutException ex)
            {
                pDataOut = 0;
                pStError = ex.Message;
                return 0;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Unlike Procesar, both communication and timeout failures reconnect and repeat the
        /// request once, with the input cast again in each catch.
        /// </summary>
        public int Progreso(object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {
                Object[] v_DataIn = (object[])(pDataIn);

                Object[] v_DataOut;
                int v_return = com.Progreso(v_DataIn, out v_DataOut, out pStError);
                pDataOut = v_DataOut;

                return v_return;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();

                Object[] v_DataIn = (object[])(pDataIn);

                Object[] v_DataOut;
                int v_return = com.Progreso(v_DataIn, out v_DataOut, out pStError);
                pDataOut = v_DataOut;

                return v_return;
            }
            catch (System.TimeoutException)
            {
                InicializaServer();

                Object[] v_DataIn = (object[])(pDataIn);

                Object[] v_DataOut;
                int v_return = com.Progreso(v_DataIn, out v_DataOut, out pStError);
                pDataOut = v_DataOut;

                return v_return;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        #region IDisposable Members
        /// <summary>
        /// Closes the channel if Set_Appserver ever ran. Casting to IClientChannel relies on com
        /// being a WCF client channel.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                // Close on a faulted channel throws in WCF, so a faulted channel is aborted
                // instead.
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
