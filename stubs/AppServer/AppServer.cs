// Stand-in for the application server, the product's business server over its database, which is
// not rebuilt here: it hosts ServiceReference.IKNmRNomcWCF on 127.0.0.1 so that KNmRNomc's code
// runs. Every answer is computed from what the call received; no SQL is run.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KNmRNomcWCF : IKNmRNomcWCF
    {
        bool loggedIn;
        object company;
        readonly List<string> providers = new List<string>();

        /// <summary>Usage: AppServer.exe port. Serves until the process is ended.</summary>
        static void Main(string[] args)
        {
            Open(int.Parse(args[0]));
            Console.WriteLine("AppServer listening on port " + args[0]);
            Thread.Sleep(Timeout.Infinite);
        }

        public static ServiceHost Open(int port)
        {
            ServiceHost host = new ServiceHost(typeof(KNmRNomcWCF));
            host.AddServiceEndpoint(typeof(IKNmRNomcWCF), new NetTcpBinding(SecurityMode.None),
                "net.tcp://127.0.0.1:" + port + "/IKNmRNomcWCF");
            host.Open();
            return host;
        }

        static string Text(object value)
        {
            if (value is byte[]) return BitConverter.ToString((byte[])value);
            if (value is object[]) return string.Join(",", ((object[])value).Select(Text));
            return value == null ? "null" : Convert.ToString(value);
        }

        /// <summary>Prints the call; every operation but ProgramLogin needs this session's login.</summary>
        void Received(string operation, params object[] values)
        {
            Console.WriteLine(operation + "(" + string.Join(";", values.Select(Text)) + ")");
            if (!loggedIn) throw new FaultException(operation + ": a login is needed first");
        }

        string Provider(string operation, string providerName, params object[] values)
        {
            Received(operation, new object[] { providerName }.Concat(values).ToArray());
            if (!providers.Contains(providerName)) providers.Add(providerName);
            return providerName + ":" + string.Join(":", values.Select(Text));
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string user = Convert.ToString(pDataIN[0]);
            Console.WriteLine("ProgramLogin(" + user + ")");
            loggedIn = user != "";
            pDataOUT = loggedIn ? new object[] { user } : null;
            pStError = loggedIn ? "" : "Login rejected: the user is empty";
            return loggedIn ? 0 : 1;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Provider("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            string result = Provider("AS_GetRecords", ProviderName, Count, Options, CommandText, Params);
            RecsOut = Count;
            Params = new object[] { result };
            return result;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            return Provider("AS_DataRequest", ProviderName, (object)Data);
        }

        public object AS_GetProviderNames()
        {
            Received("AS_GetProviderNames");
            return string.Join(",", providers);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            return Provider("AS_GetParams", ProviderName, OwnerData);
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            return Provider("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Params = Provider("AS_Execute", ProviderName, CommandText, Params);
            OwnerData = CommandText.Length;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Received("Generic", pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Received("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Received("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Received("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma.Select(program => (object)(pStTipUsua + "/" + pStCodUsua + "/" + Text(program) + "?" + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Received("GenerarRMT", pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Received("AsignaEmpresa", pDataIN);
            company = pDataIN[0];
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Received("EjecutarSQL", pDataIN);
            string statement = Convert.ToString(pDataIN[0]);
            pDataOUT = statement == "" ? null : new object[] { statement, company };
            pStError = statement == "" ? "EjecutarSQL: the statement is empty" : "";
            return statement == "" ? 1 : 0;
        }
    }
}
