// Stand-in for the Kactus application server: hosts the contract IKSoInterWCF on net.tcp and answers from what it receives.
using System;
using System.Linq;
using System.ServiceModel;
using KSoInterBD.ServiceReference;

namespace KSoInterWCF
{
    /// <summary>
    /// Servidor de aplicaciones Kactus (una instancia por sesion)
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KSoInterWCF : IKSoInterWCF
    {
        private static string g_usuario, g_clave;
        private static string[] g_proveedores;
        private string l_usuario;
        private string l_empresa = "";

        public static void Main(string[] args)
        {
            Abrir(int.Parse(args[0]), args[1], args[2], args.Skip(3).ToArray());
            Console.WriteLine("KSoInterWCF escuchando en net.tcp://localhost:" + args[0] + "/");
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
        }

        /// <summary>
        /// Abre el servidor en net.tcp://localhost:pPuerto/
        /// </summary>
        public static ServiceHost Abrir(int pPuerto, string pUsuario, string pClave, string[] pProveedores)
        {
            g_usuario = pUsuario;
            g_clave = pClave;
            g_proveedores = pProveedores;
            ServiceHost l_host = new ServiceHost(typeof(KSoInterWCF));
            l_host.AddServiceEndpoint(typeof(IKSoInterWCF), new NetTcpBinding(SecurityMode.Transport), "net.tcp://localhost:" + pPuerto + "/");
            l_host.Open();
            return l_host;
        }

        /// <summary>
        /// Imprime la llamada y verifica la sesion y el proveedor
        /// </summary>
        private string Llamada(string pOperacion, string pProveedor, params object[] pArgs)
        {
            string l_linea = pOperacion;
            foreach (object l_arg in pArgs)
                l_linea += " " + (l_arg is object[] ? string.Join(",", (object[])l_arg) : Convert.ToString(l_arg));
            Console.WriteLine(l_linea);
            if (l_usuario == null)
                throw new FaultException("Sesion no iniciada");
            if (pProveedor != null && !g_proveedores.Contains(pProveedor))
                throw new FaultException("Proveedor desconocido: " + pProveedor);
            return l_linea;
        }

        private object[] ConEmpresa(params object[] pItems)
        {
            return new object[] { l_empresa }.Concat(pItems).ToArray();
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Llamada("AS_ApplyUpdates", ProviderName, ProviderName, Delta, MaxErrors, OwnerData);
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            RecsOut = Params.Length;
            return Llamada("AS_GetRecords", ProviderName, ProviderName, Count, Options, CommandText, Params, OwnerData);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            return Llamada("AS_DataRequest", ProviderName, ProviderName, Data);
        }

        public object AS_GetProviderNames()
        {
            Llamada("AS_GetProviderNames", null);
            return string.Join(",", g_proveedores);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            return Llamada("AS_GetParams", ProviderName, ProviderName, OwnerData);
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            return Llamada("AS_RowRequest", ProviderName, ProviderName, Row, RequestType, OwnerData);
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Params = Llamada("AS_Execute", ProviderName, ProviderName, CommandText, Params, OwnerData);
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Console.WriteLine("ProgramLogin " + string.Join(",", pDataIN));
            if (pDataIN.Length > 1 && g_usuario.Equals(pDataIN[0]) && g_clave.Equals(pDataIN[1]))
            {
                l_usuario = g_usuario;
                pDataOUT = new object[] { l_usuario };
                pStError = "";
                return 0;
            }
            pDataOUT = new object[0];
            pStError = "Usuario o clave incorrectos";
            return 1;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Llamada("Generic", null, pDataIN);
            pDataOUT = ConEmpresa(pDataIN);
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Llamada("BuscarFechaServidor", null);
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Llamada("ActualizarSalidas", null, pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Llamada("BuscarPathProgramaArreglo", null, pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = ConEmpresa(pArrPrograma.Concat(new object[] { pStParams, pStTipUsua, pStCodUsua }).ToArray());
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Llamada("GenerarRMT", null, pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Llamada("AsignaEmpresa", null, pDataIN);
            l_empresa = Convert.ToString(pDataIN[0]);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Llamada("EjecutarSQL", null, pDataIN);
            pDataOUT = ConEmpresa(pDataIN);
            pStError = "";
            return pDataIN.Length;
        }
    }
}
