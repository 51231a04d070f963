/*
 * Exposes a COM-visible gateway that forwards Midas IAppServer calls and gateway operations over a
 * sessionful WCF channel held in com. Set_Appserver must be called first to build the channel.
 * ProgramLogin then logs in and keeps its input, so InicializaServer can rebuild the channel and
 * log in again after a connection failure. Several members use that to retry a request once on
 * CommunicationException; AS_GetRecords also retries on TimeoutException. Every other failure
 * becomes a COMException for the COM caller. Dispose closes the channel, or aborts it when it has
 * faulted.
 */
using System;
using System.Runtime.InteropServices;
using KactusDiscovery;
using ServiceReference;


namespace KNmRNomcBD
{
    /// <summary>
    /// Its AutoDual class interface and fixed ProgId and Guid let COM clients bind to this class by
    /// name or through the dual interface.
    /// </summary>
    [ComVisible(true)]
    [ProgId("KNmRNomcBD.KNmRNomc")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("A0AFF741-BD9C-4DAA-97F2-819FBB155A9D")]
    public class KNmRNomc : IGatewayClient, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Holds the WCF proxy channel. It is null until Set_Appserver runs, and each reconnect
        /// replaces it.
        /// </summary>
        IKNmRNomcWCF com;
        /// <summary>
        /// Keeps the last login input so InicializaServer can send the same login again on a fresh
        /// channel.
        /// </summary>
        object g_data_in;
        /// <summary>
        /// Receives the output of a login made during reconnect; a boxed int here marks a failed
        /// login.
        /// </summary>
        object g_data_out;
        string g_Txterror;
        string g_host;
        string g_port;
        /// <summary>
        /// Holds fixed text about the inactivity timeout, appended to the exception type name in
        /// many of the COMException messages below.
        /// </summary>
        string Message="El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// Leaves com null. Until Set_Appserver runs, calls fail inside their try blocks with a
        /// NullReferenceException, which the catch-all turns into a COMException.
        /// </summary>
        public KNmRNomc()
        {           
        }
        /// <summary>
        /// Rebuilds the channel from the stored host and port, then repeats the stored login. The
        /// retry paths call it before sending their request a second time.
        /// </summary>
        private void InicializaServer() {
          Set_Appserver(g_host, g_port);
          // Throws when the login returns 1, and when a CommunicationException or TimeoutException
          // during login returned 0 with 0 in g_data_out, so no retry runs on a session without a login.
          if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1 || g_data_out is int) throw new COMException(g_Txterror);
        }
  

   /// <summary>
   /// Stores host and port for later reconnects as well as opening the channel now.
   /// </summary>
   public void Set_Appserver(string host, string port)
        {
            g_host = host;
            g_port = port;
            // Each call makes a new channel and aborts the old one, so no old connection is left open.
            if (com != null) ((System.ServiceModel.IClientChannel)com).Abort();
            ServiceWrapper<IKNmRNomcWCF> client = new ServiceWrapper<IKNmRNomcWCF>(host, port);
            com = client.Channel;
        }

        /// <summary>
        /// Closing a faulted channel throws, so a faulted channel is aborted instead; any other
        /// state gets a normal Close. com is not cleared afterwards.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                System.ServiceModel.IClientChannel channel = (System.ServiceModel.IClientChannel)com;
                if (channel.State == System.ServiceModel.CommunicationState.Faulted)
                {
                    channel.Abort();
                    return;
                }
                channel.Close();
            }
        }

   #region IAppServer Members
        /// <summary>
        /// Sends a delta to the service and reports how many rows failed in ErrorCount.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object value = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result becomes DBNull.Value, so the COM caller receives a Null variant
                // rather than an Empty one.
                return value == null ? System.DBNull.Value:value;
            }
            catch (System.ServiceModel.FaultException ex1)
            {
                throw new COMException(ex1.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {

                // After reconnecting, the update is sent once more. If the retry also fails, its
                // exception leaves the catch block as it is, without being turned into a
                // COMException.
                this.InicializaServer();
                object value = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return value == null ? System.DBNull.Value : value;
            }
            catch( System.TimeoutException ex2)
            {
                // A timeout gets a reconnect but no retry: the service may already have applied the
                // update before the timeout fired, so sending the delta again could apply it twice.
                this.InicializaServer();
                throw new System.Runtime.InteropServices.COMException(ex2.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }

        }

        /// <summary>
        /// Normalises the request before sending it. A null CommandText becomes "". Params is
        /// always sent as an object[]: DBNull becomes {""}, and a scalar such as 5 becomes {5}.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null) CommandText = "";
            if (Params is System.DBNull) Params = "";

            object[] arrParams;
            if (Params is object[] && !(Params is System.DBNull))
                arrParams = (object[])Params;
            else
            {
                arrParams = new object[1];
                arrParams[0] = Params;
            }

            try
            {
                object value = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrParams, ref OwnerData);
                // The caller's Params is reset to "" after the call, so whatever the service
                // writes back into arrParams is not returned through Params.
                Params = "";
                return value;
            }
            catch (System.ServiceModel.FaultException ex1)
            {
                throw new COMException(ex1.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                this.InicializaServer();
                object value = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrParams, ref OwnerData);
                Params = "";
                return value;
            }
            catch (System.TimeoutException)
            {
                // Unlike AS_ApplyUpdates, a timeout here is handled like a communication failure:
                // reconnect, then send the same request once more.
                this.InicializaServer();
                object value = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrParams, ref OwnerData);
                Params = "";
                return value;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Any Data other than DBNull must be an object[]. The cast runs before the try, so a wrong
        /// type reaches the caller as an InvalidCastException, not a COMException. DBNull is sent
        /// as {""}.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] arrData;

            if (!(Data is System.DBNull))
                arrData = (object[])Data;
            else
            {
                arrData = new object[1];
                arrData[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, arrData);

            }
            catch (System.ServiceModel.FaultException ex1)
            {
                throw new COMException(ex1.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // A communication failure leads to a reconnect and a single repeat. A timeout
                // leads to neither and is reported with the inactivity message.
                this.InicializaServer();
                return com.AS_DataRequest(ProviderName, arrData);
            }

            catch (System.TimeoutException ex2)
            {

                throw new System.Runtime.InteropServices.COMException(ex2.GetType().FullName +Message);
            }
            catch (Exception ex3)
            {

                throw new COMException(ex3.GetType().FullName + ex3.Message);
            }           
        }

        /// <summary>
        /// Follows the same pattern as AS_DataRequest: one reconnect and retry on
        /// CommunicationException, and a timeout reported without retry.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (System.ServiceModel.FaultException ex1)
            {
                throw new COMException(ex1.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {

                this.InicializaServer();
                return com.AS_GetProviderNames();
            }

            catch (System.TimeoutException ex2)
            {

                throw new System.Runtime.InteropServices.COMException(ex2.GetType().FullName + Message);
            }
            catch (Exception ex3)
            {

                throw new System.Runtime.InteropServices.COMException(ex3.GetType().FullName+ex3.Message);
            }
        }

        /// <summary>
        /// Passes OwnerData by reference both ways, so values the service writes into it reach the
        /// COM caller.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex1)
            {
                throw new COMException(ex1.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {

                this.InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }

            catch (System.TimeoutException ex2)
            {

                throw new System.Runtime.InteropServices.COMException(ex2.GetType().FullName + Message);
            }
            catch (Exception ex3)
            {

                throw new System.Runtime.InteropServices.COMException(ex3.GetType().FullName + ex3.Message);
            }
        }

        /// <summary>
        /// Retries once after reconnecting on CommunicationException. A failed retry propagates
        /// unconverted from the catch block.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex1)
            {
                throw new COMException(ex1.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {

                this.InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }

            catch (System.TimeoutException ex2)
            {

                throw new System.Runtime.InteropServices.COMException(ex2.GetType().FullName + Message);
            }
            catch (Exception ex3)
            {

                throw new System.Runtime.InteropServices.COMException(ex3.GetType().FullName + ex3.Message);
            }
        }

        /// <summary>
        /// No failure is retried here, and the channel is not rebuilt. A faulted channel stays in
        /// com until another member catches a CommunicationException and reconnects.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex1)
            {
                throw new COMException(ex1.Message);
            }
            catch (System.ServiceModel.CommunicationException ex2)
            {
                throw new COMException(ex2.Message);
            }
            catch (System.TimeoutException ex3)
            {
                throw new System.Runtime.InteropServices.COMException(ex3.GetType().FullName + Message);
            }
            catch (Exception ex4)
            {
                throw new System.Runtime.InteropServices.COMException(ex4.GetType().FullName + ex4.Message);
            }
        }
   #endregion
        /// <summary>
        /// Returns the service's status code. On a connection failure it returns 0 instead of
        /// throwing, with a boxed int 0 in p_data_out and the exception text in p_txtError.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Stored before the call, so the input is kept for reconnects even when this login
                // fails.
                g_data_in = p_data_in;
                // Input that is not an object[] fails this cast inside the try and reaches the
                // caller as a COMException carrying only the exception message.
                object[] arrData = (object[])p_data_in;
                object[] arrPDout;
                int result;
                result = com.ProgramLogin(arrData, out arrPDout, out p_txtError);
                p_data_out = arrPDout;

                return result;
            }
            catch (System.ServiceModel.FaultException ex1) {
                throw new COMException(ex1.Message);
            }
            catch (System.ServiceModel.CommunicationException ex2) {
                // A successful reply puts an object[] or null here, never an int. That is how
                // InicializaServer tells this failure path apart.
                p_data_out = 0;
                p_txtError = ex2.Message;
                return 0;
            }
            catch (System.TimeoutException ex3) {
                p_data_out = 0;
                p_txtError = ex3.Message;
                return 0;
            }
            catch (Exception ex4) {
                throw new COMException(ex4.Message);
            }
        }

        /// <summary>
        /// DBNull input is sent as {""}. Any other value must be an object[], and is cast before
        /// the try, as in AS_DataRequest.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] arrData;

            if (pDataIN is System.DBNull)
            {
                arrData = new object[1];
                arrData[0] = "";
            }
            else
                arrData = (object[])pDataIN;
            try{
            object[] arrPDout;
            int result;
            result = com.Generic(arrData, out arrPDout);
            pDataOUT = arrPDout;
            return result;
            }
            catch (System.ServiceModel.FaultException ex1){
                throw new COMException(ex1.Message);
            }
            catch (System.ServiceModel.CommunicationException ex2){
                // Neither failure is retried. Both produce the exception type name followed
                // directly by the inactivity text, with no separator.
                throw new System.Runtime.InteropServices.COMException(ex2.GetType().FullName+Message);
            }
            catch  (System.TimeoutException ex3){
                throw new System.Runtime.InteropServices.COMException(ex3.GetType().FullName + Message);
            }
            catch (Exception ex4){
                throw new System.Runtime.InteropServices.COMException(ex4.GetType().FullName+ex4.Message);
            }
        }

        /// <summary>
        /// Returns the server's date and time. Each failure becomes a COMException whose message
        /// separates the type name from the text with two spaces.
        /// </summary>
        public DateTime BuscarFechaServidor(){
            try{
               return com.BuscarFechaServidor();
            }
            catch (System.ServiceModel.FaultException ex1){
               throw new COMException(ex1.Message);
            }
            catch (System.ServiceModel.CommunicationException ex2){
               throw new System.Runtime.InteropServices.COMException(ex2.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex3){
              throw new System.Runtime.InteropServices.COMException(ex3.GetType().FullName + "  " + Message);
            }
            catch (Exception ex4){
              throw new System.Runtime.InteropServices.COMException(ex4.GetType().FullName + "  " + ex4.Message);
            }
        }

        /// <summary>
        /// Sends the code and gets nothing back; failures are converted to COMException without a
        /// retry.
        /// </summary>
        public void ActualizarSalidas(String pStCodProg){
            try {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (System.ServiceModel.FaultException ex1){
                throw new COMException(ex1.Message);
            }
            catch (System.ServiceModel.CommunicationException ex2){
                throw new System.Runtime.InteropServices.COMException(ex2.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex3){
                throw new System.Runtime.InteropServices.COMException(ex3.GetType().FullName + "  " + Message);
            }
            catch (System.Exception ex4){
                throw new System.Runtime.InteropServices.COMException(ex4.GetType().FullName + "  " + ex4.Message);
            }
        }

        /// <summary>
        /// Unlike Generic, the input cast runs inside the try, so non-array input becomes a
        /// COMException instead of a raw InvalidCastException.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT){
            try {
                object[] arrData;
                arrData = (object[])pArrPrograma;
                object[] arrPDout;
                com.BuscarPathProgramaArreglo(arrData, pStParams, pStTipUsua, pStCodUsua, out arrPDout);
                pDataOUT = arrPDout;
            }
            catch (System.ServiceModel.FaultException ex1){
                throw new COMException(ex1.Message);
            }
            catch (System.ServiceModel.CommunicationException ex2){
                throw new System.Runtime.InteropServices.COMException(ex2.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex3){
                throw new System.Runtime.InteropServices.COMException(ex3.GetType().FullName + "  " + Message);
            }
            catch (Exception ex4){
                throw new System.Runtime.InteropServices.COMException(ex4.GetType().FullName + "  " + ex4.Message);
            }
        }

        /// <summary>
        /// Returns the service's integer result directly. DBNull input is not mapped here, so the
        /// cast inside the try turns it into a COMException.
        /// </summary>
        public int GenerarRMT(object pDataIN){
            try {
                object[] arrData;
                arrData = (object[])pDataIN;
                return com.GenerarRMT(arrData);
            }
            catch (System.ServiceModel.FaultException ex1){
                throw new COMException(ex1.Message);
            }
            catch (System.ServiceModel.CommunicationException ex2){
                throw new System.Runtime.InteropServices.COMException(ex2.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex3){
                throw new System.Runtime.InteropServices.COMException(ex3.GetType().FullName + "  " + Message);
            }
            catch (Exception ex4){
                throw new System.Runtime.InteropServices.COMException(ex4.GetType().FullName + "  " + ex4.Message);
            }
        }

        /// <summary>
        /// Sends the array to the service, with no reconnect or retry on any failure.
        /// </summary>
        public void AsignaEmpresa(object pDataIN){
            try {
                object[] arrData;
                arrData = (object[])pDataIN;
                com.AsignaEmpresa(arrData);
            }
            catch (System.ServiceModel.FaultException ex1){
                throw new COMException(ex1.Message);
            }
            catch (System.ServiceModel.CommunicationException ex2){
                throw new System.Runtime.InteropServices.COMException(ex2.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex3){
                throw new System.Runtime.InteropServices.COMException(ex3.GetType().FullName + "  " + Message);
            }
            catch (Exception ex4){
                throw new System.Runtime.InteropServices.COMException(ex4.GetType().FullName + "  " + ex4.Message);
            }
        }

        /// <summary>
        /// Returns the service's status, output rows and error text. This is the only member
        /// outside AS_ApplyUpdates and AS_GetRecords whose catch blocks call InicializaServer.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError){
            try{
            object[] arrData;

            arrData=(object[]) pDataIN;
            object[] arrPDout;
            int result;
            result = com.EjecutarSQL(arrData, out arrPDout, out pStError);
            pDataOUT = arrPDout;
            return result;
            }
            catch (System.ServiceModel.FaultException ex1){
                throw new COMException(ex1.Message);
            }
            catch (System.ServiceModel.CommunicationException){
                // arrData exists only inside the try block, so the input is cast again for the
                // single repeat after reconnecting. An exception from the repeat propagates
                // unconverted.
                this.InicializaServer();
                object[] arPDin;
                arPDin = (object[])pDataIN;
                object[] arPDout;
                int result;
                result = com.EjecutarSQL(arPDin, out arPDout, out pStError);
                pDataOUT = arPDout;
                return result;
            }
            catch (System.TimeoutException ex3){
                // A timeout gets a reconnect but no retry: the statement may already have run on the
                // server when the timeout fired, so running it again could run it twice.
                this.InicializaServer();
                throw new System.Runtime.InteropServices.COMException(ex3.GetType().FullName + "  " + Message);
            }
            catch (Exception ex4){
                throw new System.Runtime.InteropServices.COMException(ex4.GetType().FullName + "  " + ex4.Message);
            }
        }
    }
}
