// Stand-in for the application server, which can't be had here: a plain WCF host of the session
// contract whose answers are computed from what each call sends. It runs no SQL; there is no database.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Description;
using KNmParssBD.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession)]
    public class AppService : IKNmParssWCF
    {
        // Per provider name, the values AS_ApplyUpdates sent, in order; shared by all sessions.
        static readonly Dictionary<string, List<object>> providers = new Dictionary<string, List<object>>();
        string user;
        object company;

        /// <summary>
        /// Hosts the service at net.tcp://127.0.0.1:port/IKNmParssWCF, one instance per session.
        /// </summary>
        public static ServiceHost Start(int port)
        {
            ServiceHost host = new ServiceHost(typeof(AppService));
            host.AddServiceEndpoint(typeof(IKNmParssWCF), new NetTcpBinding(SecurityMode.None),
                "net.tcp://127.0.0.1:" + port + "/IKNmParssWCF");
            host.Description.Behaviors.Find<ServiceDebugBehavior>().IncludeExceptionDetailInFaults = true;
            host.Open();
            return host;
        }

        static void Main(string[] args)
        {
            Start(int.Parse(args[0]));
            Console.WriteLine("AppServer listening on port " + args[0]);
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
        }

        void Log(string operation, params object[] args)
        {
            Console.WriteLine("{0} user={1} {2}", operation, user, Text(args));
        }

        static string Text(object value)
        {
            object[] items = value as object[];
            return items == null ? Convert.ToString(value) : "[" + string.Join(", ", items.Select(Text)) + "]";
        }

        List<object> Provider(string name)
        {
            lock (providers)
            {
                List<object> values;
                if (!providers.TryGetValue(name, out values))
                {
                    throw new FaultException("Unknown provider: " + name);
                }
                return values.ToList();
            }
        }

        // What was sent, with the session's user and company in front.
        object[] Echo(params object[] sent)
        {
            return new object[] { user, company }.Concat(sent).ToArray();
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Log("AS_ApplyUpdates", ProviderName, Delta, MaxErrors);
            lock (providers)
            {
                if (!providers.ContainsKey(ProviderName))
                {
                    providers[ProviderName] = new List<object>();
                }
                providers[ProviderName].Add(Delta);
            }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Log("AS_GetRecords", ProviderName, Count, Options, CommandText, Params);
            List<object> values = Provider(ProviderName);
            if (Count > 0)
            {
                values = values.Take(Count).ToList();
            }
            RecsOut = values.Count;
            return Text(values.ToArray());
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Log("AS_DataRequest", ProviderName, Data);
            Provider(ProviderName);
            return Text(Data);
        }

        public object AS_GetProviderNames()
        {
            Log("AS_GetProviderNames");
            lock (providers)
            {
                return string.Join(",", providers.Keys);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Log("AS_GetParams", ProviderName, OwnerData);
            OwnerData = user;
            return Text(Provider(ProviderName).ToArray());
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Log("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
            Provider(ProviderName);
            OwnerData = user;
            return Text(Row);
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Log("AS_Execute", ProviderName, CommandText, Params, OwnerData);
            Provider(ProviderName);
            Params = CommandText + " " + Text(Params);
            OwnerData = user;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Log("ProgramLogin", pDataIN);
            string name = Convert.ToString(pDataIN[0]);
            pDataOUT = null;
            pStError = "";
            if (name == "")
            {
                pStError = "No user given";
                return 1;
            }
            user = name;
            pDataOUT = new object[] { user, OperationContext.Current.SessionId };
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Log("Generic", pDataIN);
            pDataOUT = Echo(pDataIN);
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Log("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Log("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Log("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = Echo(pArrPrograma.Concat(new object[] { pStParams, pStTipUsua, pStCodUsua }).ToArray());
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Log("GenerarRMT", pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Log("AsignaEmpresa", pDataIN);
            company = pDataIN[0];
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Log("EjecutarSQL", pDataIN);
            return Answer(pDataIN, out pDataOUT, out pStError, "No statement given");
        }

        public int Localizacion(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            Log("Localizacion", pDataIn);
            return Answer(pDataIn, out pDataOut, out pStError, "No location given");
        }

        int Answer(object[] sent, out object[] dataOut, out string error, string emptyError)
        {
            dataOut = Echo(sent);
            error = "";
            if (Convert.ToString(sent[0]) == "")
            {
                error = emptyError;
                return 1;
            }
            return 0;
        }
    }
}
