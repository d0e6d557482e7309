// Stand-in for the Kactus application server, which can't be had here: hosts IAppServerWcf
// at net.tcp://localhost:<port>/KAcPropuWCF with its answers computed from what it receives,
// tables in memory. Run: mono AppServer.exe <port> <user> <password>
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using KactusDiscovery;
using KAcPropuBD.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServerWcf : IAppServerWcf
    {
        static string g_usuario;
        static string g_clave;
        static Dictionary<string, List<object>> g_tablas = new Dictionary<string, List<object>>();
        static Dictionary<string, object> g_params = new Dictionary<string, object>();
        static List<object[]> g_procesos = new List<object[]>();

        string g_empresa = "";
        bool g_conectado;

        static void Main(string[] args)
        {
            g_usuario = args[1];
            g_clave = args[2];
            ServiceHost v_host = new ServiceHost(typeof(AppServerWcf));
            v_host.AddServiceEndpoint(typeof(IAppServerWcf), new NetTcpBinding(SecurityMode.Transport), "net.tcp://localhost:" + args[0] + "/KAcPropuWCF");
            TiposConocidos.Aplicar(v_host.Description.Endpoints[0].Contract);
            v_host.Open();
            Console.WriteLine("Escuchando en net.tcp://localhost:" + args[0] + "/KAcPropuWCF");
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
        }

        void Registrar(string p_operacion, object p_argumento)
        {
            object[] v_arreglo = p_argumento as object[];
            Console.WriteLine(p_operacion + " " + (v_arreglo != null ? string.Join(",", v_arreglo) : p_argumento));
            if (!g_conectado && p_operacion != "ProgramLogin")
            {
                throw new FaultException("Sesion sin ingreso: llame primero ProgramLogin");
            }
        }

        List<object> Tabla(string ProviderName)
        {
            lock (g_tablas)
            {
                string v_llave = g_empresa + "|" + ProviderName;
                if (!g_tablas.ContainsKey(v_llave))
                {
                    g_tablas[v_llave] = new List<object>();
                }
                return g_tablas[v_llave];
            }
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Registrar("AS_ApplyUpdates", ProviderName);
            Tabla(ProviderName).Add(Delta);
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Registrar("AS_GetRecords", ProviderName);
            List<object> v_tabla;
            lock (g_tablas)
            {
                g_tablas.TryGetValue(g_empresa + "|" + ProviderName, out v_tabla);
            }
            object[] v_registros = (v_tabla ?? new List<object>()).Take(Count >= 0 ? Count : int.MaxValue).ToArray();
            RecsOut = v_registros.Length;
            return v_registros;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Registrar("AS_DataRequest", ProviderName);
            return Data;
        }

        public object AS_GetProviderNames()
        {
            Registrar("AS_GetProviderNames", g_empresa);
            lock (g_tablas)
            {
                return g_tablas.Keys.Where(v_llave => v_llave.StartsWith(g_empresa + "|")).Select(v_llave => (object)v_llave.Substring(g_empresa.Length + 1)).ToArray();
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Registrar("AS_GetParams", ProviderName);
            object v_params;
            g_params.TryGetValue(g_empresa + "|" + ProviderName, out v_params);
            return v_params;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Registrar("AS_RowRequest", ProviderName);
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Registrar("AS_Execute", ProviderName);
            Tabla(ProviderName).Add(CommandText);
            g_params[g_empresa + "|" + ProviderName] = Params;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Registrar("ProgramLogin", pDataIN[0]);
            g_conectado = (string)pDataIN[0] == g_usuario && (string)pDataIN[1] == g_clave;
            pDataOUT = g_conectado ? new object[] { pDataIN[0] } : new object[0];
            pStError = g_conectado ? "" : "Usuario o clave incorrectos";
            return g_conectado ? 0 : 1;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Registrar("Generic", pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Registrar("BuscarFechaServidor", "");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Registrar("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Registrar("BuscarPathProgramaArreglo", pArrPrograma);
            pDataOUT = pArrPrograma.Select(v_programa => (object)(v_programa + "/" + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Registrar("GenerarRMT", pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Registrar("AsignaEmpresa", pDataIN);
            g_empresa = (string)pDataIN[0];
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Registrar("EjecutarSQL", pDataIN);
            pDataOUT = pDataIN;
            pStError = string.IsNullOrEmpty((string)pDataIN[0]) ? "Sentencia SQL vacia" : "";
            return pStError == "" ? 0 : 1;
        }

        public int Procesar(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            Registrar("Procesar", pDataIn);
            lock (g_procesos)
            {
                g_procesos.Add(pDataIn);
                pDataOut = new object[] { g_procesos.Count };
            }
            pStError = "";
            return 0;
        }

        public int Progreso(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            Registrar("Progreso", pDataIn);
            int v_numero = Convert.ToInt32(pDataIn[0]);
            bool v_existe = v_numero >= 1 && v_numero <= g_procesos.Count;
            pDataOut = v_existe ? new object[] { v_numero, 100 } : new object[0];
            pStError = v_existe ? "" : "Proceso " + v_numero + " desconocido";
            return v_existe ? 0 : 1;
        }
    }
}
