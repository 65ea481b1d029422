// Stand-in for the application server behind ServiceReference.IKNmDpredWCF, which can't be had here.
// It hosts the contract over net.tcp, one instance per session, and computes every answer from the
// call's input and its own state in memory; it runs no SQL and starts no real process.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KNmDpredBD.ServiceReference;

namespace KNmDpredWCF
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServer : IKNmDpredWCF
    {
        static readonly Dictionary<string, List<string>> Providers = new Dictionary<string, List<string>>();
        static readonly Dictionary<int, object> Processes = new Dictionary<int, object>();
        public static readonly List<string> Salidas = new List<string>();

        string user;
        object company;

        static void Main(string[] args)
        {
            Open(args[0]);
            Console.WriteLine("KNmDpredWCF stand-in listening on port " + args[0]);
            Thread.Sleep(Timeout.Infinite);
        }

        public static ServiceHost Open(string port)
        {
            var host = new ServiceHost(typeof(AppServer));
            host.AddServiceEndpoint(typeof(IKNmDpredWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + port + "/KNmDpredWCF");
            host.Open();
            return host;
        }

        void Log(string operation)
        {
            Console.WriteLine(operation + " " + user);
            if (user == null)
                throw new FaultException(operation + ": the session is not logged in");
        }

        static List<string> Records(string provider)
        {
            List<string> records;
            if (!Providers.TryGetValue(provider ?? "", out records))
                throw new FaultException("Provider " + provider + " has no records");
            return records;
        }

        // AS_ApplyUpdates and AS_Execute create the provider on its first records.
        static void Add(string provider, IEnumerable<string> records)
        {
            lock (Providers)
            {
                if (!Providers.ContainsKey(provider))
                    Providers[provider] = new List<string>();
                Providers[provider].AddRange(records);
            }
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Log("AS_ApplyUpdates");
            Add(ProviderName, ((string)Delta).Split('\n'));
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Log("AS_GetRecords");
            lock (Providers)
            {
                var found = Records(ProviderName).Where(r => r.Contains(CommandText));
                var taken = (Count == -1 ? found : found.Take(Count)).ToList();
                RecsOut = taken.Count;
                return string.Join("\n", taken);
            }
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Log("AS_DataRequest");
            lock (Providers)
                Records(ProviderName);
            return Data.Length;
        }

        public object AS_GetProviderNames()
        {
            Log("AS_GetProviderNames");
            lock (Providers)
                return string.Join("\n", Providers.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Log("AS_GetParams");
            lock (Providers)
                return Records(ProviderName).Count;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Log("AS_RowRequest");
            lock (Providers)
                return Records(ProviderName)[Convert.ToInt32(Row)];
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Log("AS_Execute");
            Add(ProviderName, new[] { CommandText });
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Console.WriteLine("ProgramLogin " + (pDataIN.Length > 0 ? pDataIN[0] : null));
            pDataOUT = null;
            pStError = null;
            if (pDataIN.Length < 2 || string.IsNullOrEmpty(pDataIN[0] as string) || string.IsNullOrEmpty(pDataIN[1] as string))
            {
                pStError = "User and password are required";
                return 1;
            }
            user = (string)pDataIN[0];
            pDataOUT = new object[] { user };
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Log("Generic");
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Log("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Log("ActualizarSalidas");
            lock (Salidas)
                Salidas.Add(pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Log("BuscarPathProgramaArreglo");
            string folder = Path.GetDirectoryName(typeof(AppServer).Assembly.Location);
            pDataOUT = pArrPrograma.Select(p => (object)Path.Combine(folder, p + ".exe")).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Log("GenerarRMT");
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Log("AsignaEmpresa");
            company = pDataIN[0];
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Log("EjecutarSQL");
            pDataOUT = null;
            pStError = null;
            if (string.IsNullOrEmpty(pDataIN[0] as string))
            {
                pStError = "The SQL statement is empty";
                return 1;
            }
            pDataOUT = new object[] { user, company, pDataIN[0] };
            return 0;
        }

        public int Procesar(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            Log("Procesar");
            lock (Processes)
            {
                int number = Processes.Count + 1;
                Processes[number] = pDataIn[0];
                pDataOut = new object[] { number };
            }
            pStError = null;
            return 0;
        }

        public int Progreso(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            Log("Progreso");
            int number = Convert.ToInt32(pDataIn[0]);
            pDataOut = null;
            pStError = null;
            lock (Processes)
            {
                if (!Processes.ContainsKey(number))
                {
                    pStError = "Process " + number + " is unknown";
                    return 1;
                }
            }
            pDataOut = new object[] { number, 100 };
            return 0;
        }
    }
}
