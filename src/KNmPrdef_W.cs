/*
 * Exposes a COM-visible class that passes calls from COM clients to a WCF session channel of
 * IKNmPrdefWCF, turning COM-style object arguments into the object[] arrays the contract expects.
 * Set_Appserver must run first to build the channel, and ProgramLogin should follow, because both
 * store their inputs so that InicializaServer can rebuild the channel and log in again. Most
 * data-access methods respond to a CommunicationException by reconnecting this way and retrying
 * once, while the rest only convert the error. Service failures that reach a caller are rethrown
 * as COMException, and network or timeout failures carry the idle-timeout text.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using KNmPrdefBD.ServiceReference;
using System.Runtime.InteropServices;

namespace KNmPrdefBD
{
    /// <summary>
    /// The COM interface that clients bind to; parameters typed object carry COM variant arrays,
    /// which the class casts to object[] before calling the service, and in some members DBNull
    /// stands for an absent array.
    /// </summary>
    [ComVisibleAttribute(true)]
    [Guid("F1FB655E-C186-4E4B-B091-1FFDD447F4C5")]
    public interface IKNmPrdef
    {
        void Set_Appserver(string valueA, String valueB);
        /// <summary>
        /// Returns the server's login status; when reconnecting, the class treats a status of 1 as
        /// a failed login.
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
    /// AutoDual also exposes the class's own members to COM, and the ProgId lets late-bound clients
    /// create it by name; the AS_ members serve Midas.IAppServer by passing each call to the
    /// channel.
    /// </summary>
    [ComVisibleAttribute(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ProgId("KNmPrdefBD.KNmPrdef")]
    [Guid("6499AFFF-4672-4B97-B373-9F3AE9C58F0A")]
    public class KNmPrdef : IKNmPrdef, Midas.IAppServer, IDisposable
    {

        /// <summary>
        /// Channel to the service, null until Set_Appserver runs; every reconnect replaces it with
        /// a new channel.
        /// </summary>
        private IKNmPrdefWCF com;
        /// <summary>
        /// Spanish idle-timeout text asking the user to log in again; it is appended to the
        /// exception type name for network and timeout failures.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        public KNmPrdef()
        {
        }

        #region "Conexión Appserver"

        /// <summary>
        /// Login input saved by ProgramLogin so InicializaServer can replay the same login; the
        /// other two fields only receive the replay's results.
        /// </summary>
        private object g_data_in;
        private object g_data_out;
        private string g_Txterror;

        /// <summary>
        /// Endpoint arguments from the last Set_Appserver call, reused when reconnecting.
        /// </summary>
        private string g_valueA;
        private string g_valueB;
        /// <summary>
        /// Rebuilds the channel from the saved endpoint arguments and replays the saved login. A
        /// status of 1 throws COMException with the server's error text. ProgramLogin turns network
        /// and timeout failures into status 0, so an unreachable server does not throw here, and
        /// the caller's retry then fails on the new channel instead.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_valueA, g_valueB);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw (new COMException(g_Txterror));
            }
        }

        #endregion


        /// <summary>
        /// Must be called before any other member, since com is null until then; a call made
        /// earlier throws NullReferenceException inside the try blocks, and the general catch wraps
        /// it as COMException.
        /// </summary>
        public void Set_Appserver(string valueA, string valueB)
        {
            g_valueA = valueA;
            g_valueB = valueB;
            com = new KactusDiscovery.ServiceWrapper<IKNmPrdefWCF>(valueA, valueB).Channel;
        }

        /// <summary>
        /// Sends a change delta to the server. A null result becomes DBNull.Value, so the COM
        /// caller gets a Null variant rather than Empty. FaultException must be caught before
        /// CommunicationException because it derives from it; swapping the two would not compile.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                var m = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return (m == null) ? DBNull.Value : m;
            }
            catch (FaultException ex)
            {
                throw (new COMException(ex.Message));
            }
            catch (CommunicationException)
            {
                // On a broken channel the delta is sent once more over a fresh session; an
                // exception from this retry is not caught by the sibling clauses and leaves the
                // method unconverted.
                InicializaServer();
                var n = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return (n == null) ? DBNull.Value : n;
            }
            catch (TimeoutException ex)
            {
                // The server may have applied the delta already, so it is not sent again.
                InicializaServer();
                throw (new COMException(ex.GetType().FullName + Message));
            }
            catch (Exception ex)
            {
                throw (new COMException(ex.GetType().FullName + ex.Message));
            }
        }

        /// <summary>
        /// Normalises the inputs before the call. A null CommandText becomes "". A DBNull Params
        /// becomes "" and is then wrapped, so it reaches the service as [""]. An object[] is passed
        /// as is, and any other value becomes a one-element array, for example 5 becomes [5].
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
            {
                CommandText = "";
            }

            if (Params is System.DBNull)
            {
                Params = "";
            }

            object[] p;
            if (Params is object[])
            {
                p = (object[])Params;
            }
            else
            {
                p = new object[1];
                p[0] = Params;
            }

            try
            {
                var m = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref p, ref OwnerData);
                // Params is reset to "" after each successful call, so the caller never gets back
                // the array that the service may have changed through ref p.
                Params = "";
                return m;
            }
            catch (FaultException ex)
            {
                throw (new COMException(ex.Message));
            }
            catch (CommunicationException)
            {
                InicializaServer();
                var m = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref p, ref OwnerData);
                Params = "";
                return m;
            }
            catch (TimeoutException)
            {
                // Unlike AS_ApplyUpdates, a timeout here reconnects and reads again, reusing p as
                // the failed call left it.
                InicializaServer();
                var m = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref p, ref OwnerData);
                Params = "";
                return m;
            }
            catch (Exception ex)
            {
                throw (new COMException(ex.GetType().FullName + ex.Message));
            }
        }

        /// <summary>
        /// A DBNull Data is sent as the one-element array [""]; any other value must already be an
        /// object[].
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] d;
            if (!(Data is DBNull))
            {
                d = (object[])Data;
            }
            else
            {
                d = new object[1];
                d[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, d);
            }
            catch (FaultException ex)
            {
                throw (new COMException(ex.Message));
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, d);
            }
            catch (TimeoutException ex)
            {
                // A timeout here only reports the idle message; no reconnect is attempted.
                throw (new COMException(ex.GetType().FullName + Message));
            }


            catch (Exception ex)
            {
                throw (new COMException(ex.GetType().FullName + ex.Message));
            }

        }

        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException ex)
            {
                throw (new COMException(ex.Message));
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException ex)
            {
                throw (new COMException(ex.GetType().FullName + Message));
            }
            catch (Exception ex)
            {
                throw (new COMException(ex.GetType().FullName + ex.Message));
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw (new COMException(ex.Message));
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw (new COMException(ex.GetType().FullName + Message));
            }
            catch (Exception ex)
            {
                throw (new COMException(ex.GetType().FullName + ex.Message));
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw (new COMException(ex.Message));
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw (new COMException(ex.GetType().FullName + Message));
            }
            catch (Exception ex)
            {
                throw (new COMException(ex.GetType().FullName + ex.Message));
            }
        }

        /// <summary>
        /// Has no reconnect path: a broken channel is reported as a COMException carrying only the
        /// channel's message, and com keeps the same channel.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw (new COMException(ex.Message));
            }
            catch (CommunicationException ex)
            {
                throw (new COMException(ex.Message));
            }
            catch (TimeoutException ex)
            {
                throw (new COMException(ex.GetType().FullName + Message));
            }
            catch (Exception ex)
            {
                throw (new COMException(ex.GetType().FullName + ex.Message));
            }
        }

        /// <summary>
        /// Saves the input first, so even a failed login becomes the one that InicializaServer
        /// replays. Network and timeout failures do not throw. They return 0, with p_data_out set
        /// to the boxed integer 0 and the exception message as the error text, so callers must
        /// check p_txtError as well as the status.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                g_data_in = p_data_in;
                object[] args = (object[])p_data_in;
                object[] DataOUT;
                var tmp = com.ProgramLogin(args, out DataOUT, out p_txtError);

                p_data_out = DataOUT;
                return tmp;
            }
            catch (FaultException fault)
            {
                throw (new COMException(fault.Message));
            }
            catch (CommunicationException ex)
            {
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
            catch (Exception eg)
            {
                throw (new COMException(eg.Message));
            }
        }

        /// <summary>
        /// A DBNull input is sent as [""]. Both network and timeout failures throw with the
        /// idle-timeout text, and neither reconnects.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] d;
            if (pDataIN is System.DBNull)
            {
                d = new object[1];
                d[0] = "";
            }
            else
            {
                d = (object[])pDataIN;
            }

            try
            {
                System.Object[] DataOUT;
                var tmp = com.Generic(d, out DataOUT);

                pDataOUT = DataOUT;
                return tmp;
            }
            catch (FaultException fault)
            {
                throw (new COMException(fault.Message));
            }
            catch (CommunicationException ex)
            {
                throw (new COMException(ex.GetType().FullName + Message));
            }
            catch (TimeoutException ex)
            {
                throw (new COMException(ex.GetType().FullName + Message));
            }
            catch (Exception eg)
            {
                throw (new COMException(eg.GetType().FullName + eg.Message));
            }
        }

        /// <summary>
        /// This method and the four after it share one pattern: none reconnect, and each joins the
        /// exception type name to the text with two spaces.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException fault)
            {
                throw (new COMException(fault.Message));
            }
            catch (CommunicationException ex)
            {
                throw (new COMException(ex.GetType().FullName + "  " + Message));
            }
            catch (TimeoutException ex)
            {
                throw (new COMException(ex.GetType().FullName + "  " + Message));
            }
            catch (Exception eg)
            {
                throw (new COMException(eg.GetType().FullName + "  " + eg.Message));
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException fault)
            {
                throw (new COMException(fault.Message));
            }
            catch (CommunicationException ex)
            {
                throw (new COMException(ex.GetType().FullName + "  " + Message));
            }
            catch (TimeoutException ex)
            {
                throw (new COMException(ex.GetType().FullName + "  " + Message));
            }
            catch (Exception eg)
            {
                throw (new COMException(eg.GetType().FullName + "  " + eg.Message));
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // A value that is not an array throws InvalidCastException here, which the general
                // catch wraps like any other failure.
                object[] p = (object[])pArrPrograma;
                Object[] r;

                com.BuscarPathProgramaArreglo(p, pStParams, pStTipUsua, pStCodUsua, out r);

                pDataOUT = r;
            }
            catch (FaultException fault)
            {
                throw (new COMException(fault.Message));
            }
            catch (CommunicationException ex)
            {
                throw (new COMException(ex.GetType().FullName + "  " + Message));
            }
            catch (TimeoutException ex)
            {
                throw (new COMException(ex.GetType().FullName + "  " + Message));
            }
            catch (Exception eg)
            {
                throw (new COMException(eg.GetType().FullName + "  " + eg.Message));
            }
        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] p = (object[])pDataIN;
                return com.GenerarRMT(p);
            }
            catch (FaultException fault)
            {
                throw (new COMException(fault.Message));
            }
            catch (CommunicationException ex)
            {
                throw (new COMException(ex.GetType().FullName + "  " + Message));
            }
            catch (TimeoutException ex)
            {
                throw (new COMException(ex.GetType().FullName + "  " + Message));
            }
            catch (Exception eg)
            {
                throw (new COMException(eg.GetType().FullName + "  " + eg.Message));
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] p = (object[])pDataIN;

                com.AsignaEmpresa(p);
            }
            catch (FaultException fault)
            {
                throw (new COMException(fault.Message));
            }
            catch (CommunicationException ex)
            {
                throw (new COMException(ex.GetType().FullName + "  " + Message));
            }
            catch (TimeoutException ex)
            {
                throw (new COMException(ex.GetType().FullName + "  " + Message));
            }
            catch (Exception eg)
            {
                throw (new COMException(eg.GetType().FullName + "  " + eg.Message));
            }
        }

        /// <summary>
        /// Runs a statement on the server; the status comes from the service, and pStError carries
        /// the service's error text.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] p = (object[])pDataIN;
                Object[] r;
                var tmp = com.EjecutarSQL(p, out r, out pStError);
                pDataOUT = r;

                return tmp;
            }
            catch (FaultException fault)
            {
                throw (new COMException(fault.Message));
            }
            catch (CommunicationException)
            {
                // Reconnects and runs the statement once more from the original pDataIN; pStError
                // and pDataOUT come only from this second call.
                InicializaServer();
                object[] p = (object[])pDataIN;
                Object[] r;
                var tmp = com.EjecutarSQL(p, out r, out pStError);
                pDataOUT = r;

                return tmp;
            }
            catch (TimeoutException ex)
            {
                // The server may have run the statement already, so it is not run again.
                InicializaServer();
                throw (new COMException(ex.GetType().FullName + "  " + Message));
            }
            catch (Exception eg)
            {
                throw (new COMException(eg.GetType().FullName + "  " + eg.Message));
            }
        }


        void OnChannelFaulted(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Nothing happens when Set_Appserver was never called, because com is still null.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                // Close on a faulted channel throws, so a faulted channel, or one whose Close fails,
                // is aborted instead. Dispose leaves com set, so a later call uses the closed channel.
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)com).Abort();
                }
                else
                {
                    try
                    {
                        ((IClientChannel)com).Close();
                    }
                    catch (CommunicationException)
                    {
                        ((IClientChannel)com).Abort();
                    }
                    catch (TimeoutException)
                    {
                        ((IClientChannel)com).Abort();
                    }
                }
            }
        }




    }



}
