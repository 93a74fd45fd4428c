// Stand-in of the application server behind IAppServiceContract, a business server that can't be had
// here: each answer is computed from what the call receives, so that the library's code can run.
// Lists travel as one string joined by '\n', because Mono's WCF ignores [ServiceKnownType] and an
// object-typed value crosses only as a single value, never as an array.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KNmRdetaBD.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppService : IAppServiceContract
    {
        /// <summary>Each call received, as the line written to the console.</summary>
        public static readonly List<string> Calls = new List<string>();
        /// <summary>Named providers and their records, shared by all sessions so they outlive a reconnect.</summary>
        static readonly Dictionary<string, List<object>> Providers = new Dictionary<string, List<object>>();

        string user;

        public static ServiceHost Open(int port, string name)
        {
            ServiceHost host = new ServiceHost(typeof(AppService));
            host.AddServiceEndpoint(typeof(IAppServiceContract), new NetTcpBinding(SecurityMode.None),
                "net.tcp://localhost:" + port + "/" + name);
            host.Open();
            return host;
        }

        static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8523;
            string name = args.Length > 1 ? args[1] : "KNmRdeta";
            Open(port, name);
            Console.WriteLine("Escuchando en net.tcp://localhost:" + port + "/" + name);
            Thread.Sleep(Timeout.Infinite);
        }

        static string Show(object value)
        {
            object[] items = value as object[];
            return items == null ? Convert.ToString(value) : "[" + string.Join(", ", items.Select(Show)) + "]";
        }

        static void Record(string operation, params object[] args)
        {
            string line = operation + "(" + string.Join(", ", args.Select(Show)) + ")";
            lock (Calls) { Calls.Add(line); }
            Console.WriteLine(line);
        }

        /// <summary>Records the call and refuses it in a session that has not signed in.</summary>
        void Enter(string operation, params object[] args)
        {
            Record(operation, args);
            if (user == null) { throw new FaultException("La sesión no ha ingresado: llame primero a ProgramLogin"); }
        }

        static List<object> Provider(string name)
        {
            List<object> records;
            if (!Providers.TryGetValue(name, out records)) { throw new FaultException("El proveedor " + name + " no existe"); }
            return records;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Record("ProgramLogin", (object)pDataIN);
            string name = pDataIN.Length > 0 ? pDataIN[0] as string : null;
            string password = pDataIN.Length > 1 ? pDataIN[1] as string : null;
            if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(password))
            {
                pDataOUT = new object[0];
                pStError = "El usuario y la contraseña son obligatorios";
                return 1;
            }
            user = name;
            pDataOUT = new object[] { user, OperationContext.Current.SessionId };
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Enter("Generic", (object)pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Enter("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Enter("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Enter("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma.Concat(new object[] { pStParams, pStTipUsua, pStCodUsua }).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Enter("GenerarRMT", (object)pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Enter("AsignaEmpresa", (object)pDataIN);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Enter("EjecutarSQL", (object)pDataIN);
            if (pDataIN.Length == 0 || string.IsNullOrEmpty(pDataIN[0] as string))
            {
                pDataOUT = new object[0];
                pStError = "No se indicó ninguna sentencia";
                return 1;
            }
            pDataOUT = pDataIN;
            pStError = "";
            return 0;
        }

        public int Procesar(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            Enter("Procesar", (object)pDataIn);
            pDataOut = pDataIn;
            pStError = "";
            return 0;
        }

        public int Progreso(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            Enter("Progreso", (object)pDataIn);
            pDataOut = pDataIn;
            pStError = "";
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Enter("AS_ApplyUpdates", ProviderName, Delta, MaxErrors);
            lock (Providers)
            {
                if (!Providers.ContainsKey(ProviderName)) { Providers[ProviderName] = new List<object>(); }
                Providers[ProviderName].Add(Delta);
            }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Enter("AS_GetRecords", ProviderName, Count, Options, CommandText, Params);
            List<object> records = Provider(ProviderName);
            List<object> taken = Count == -1 ? records : records.Take(Count).ToList();
            RecsOut = taken.Count;
            return string.Join("\n", taken);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Enter("AS_DataRequest", ProviderName, Data);
            Provider(ProviderName);
            return string.Join("\n", Data);
        }

        public object AS_GetProviderNames()
        {
            Enter("AS_GetProviderNames");
            return string.Join("\n", Providers.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Enter("AS_GetParams", ProviderName);
            return Provider(ProviderName).Count;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Enter("AS_RowRequest", ProviderName, Row, RequestType);
            return Provider(ProviderName).FirstOrDefault(record => Equals(record, Row));
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Enter("AS_Execute", ProviderName, CommandText, Params);
            Provider(ProviderName);
        }
    }
}
