// Stand-in for the application server behind ServiceReference.IKNmIlatiWCF, which cannot be had
// here. It keeps everything in memory and computes each answer from the call's input.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using KactusDiscovery;
using KNmIlatiBD.ServiceReference;


namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class Servidor : IKNmIlatiWCF
    {
        public static string Carpeta = "";

        private string usuario;
        private object empresa = "";
        private Dictionary<string, List<object>> proveedores = new Dictionary<string, List<object>>
        {
            { "Empleados", new List<object> { "Ana", "Luis", "Marta" } },
            { "Cargos", new List<object> { "Analista", "Gerente" } }
        };
        private List<int[]> procesos = new List<int[]>();

        public static ServiceHost Abrir(int puerto, string path, string carpeta)
        {
            Carpeta = carpeta;
            ServiceHost host = new ServiceHost(typeof(Servidor));
            KnownTypesBehavior.Aplicar(host.AddServiceEndpoint(typeof(IKNmIlatiWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + puerto + "/" + path));
            host.Open();
            return host;
        }

        static void Main(string[] args)
        {
            ServiceHost host = Abrir(int.Parse(args[0]), args[1], args[2]);
            Console.WriteLine("net.tcp://localhost:" + args[0] + "/" + args[1]);
            Console.In.ReadToEnd();
            host.Close();
        }

        private void Verificar(string operacion, object dato)
        {
            Console.WriteLine(operacion + " " + dato);
            if (usuario == null)
            {
                throw new FaultException("Sesion sin ingreso: " + operacion);
            }
        }

        private List<object> Filas(string operacion, string ProviderName)
        {
            Verificar(operacion, ProviderName);
            if (!proveedores.ContainsKey(ProviderName))
            {
                throw new FaultException("Proveedor desconocido: " + ProviderName);
            }
            return proveedores[ProviderName];
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Filas("AS_ApplyUpdates", ProviderName).AddRange((object[])Delta);
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            List<object> filas = Filas("AS_GetRecords", ProviderName);
            object[] datos = filas.Take(Count == -1 ? filas.Count : Count).ToArray();
            RecsOut = datos.Length;
            return datos;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            List<object> filas = Filas("AS_DataRequest", ProviderName);
            return Data.Count(dato => filas.Contains(dato));
        }

        public object AS_GetProviderNames()
        {
            Verificar("AS_GetProviderNames", "");
            return string.Join(",", proveedores.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            return Filas("AS_GetParams", ProviderName).Count;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            return Filas("AS_RowRequest", ProviderName)[(int)Row];
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Params = Filas("AS_Execute", ProviderName).RemoveAll(fila => fila.Equals(CommandText));
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Console.WriteLine("ProgramLogin " + pDataIN[0]);
            if (string.IsNullOrEmpty((string)pDataIN[0]))
            {
                pDataOUT = new object[0];
                pStError = "Usuario requerido";
                return 0;
            }
            usuario = (string)pDataIN[0];
            pDataOUT = new object[] { usuario };
            pStError = "";
            return 1;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Verificar("Generic", pDataIN.Length);
            pDataOUT = new object[] { empresa }.Concat(pDataIN).ToArray();
            return 1;
        }

        public DateTime BuscarFechaServidor()
        {
            Verificar("BuscarFechaServidor", "");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Verificar("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Verificar("BuscarPathProgramaArreglo", pArrPrograma.Length);
            pDataOUT = pArrPrograma.Select(programa => (object)Path.Combine(Carpeta, (string)programa)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Verificar("GenerarRMT", pDataIN.Length);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Verificar("AsignaEmpresa", pDataIN[0]);
            empresa = pDataIN[0];
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Verificar("EjecutarSQL", pDataIN[0]);
            pDataOUT = new object[] { pDataIN[0] };
            pStError = string.IsNullOrEmpty((string)pDataIN[0]) ? "Sentencia vacia" : "";
            return pStError == "" ? 1 : 0;
        }

        public int Procesar(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            Verificar("Procesar", pDataIn[0]);
            procesos.Add(new int[] { 0, Convert.ToInt32(pDataIn[1]) });
            pDataOut = new object[] { procesos.Count };
            pStError = "";
            return 1;
        }

        public int Progreso(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            Verificar("Progreso", pDataIn[0]);
            int id = Convert.ToInt32(pDataIn[0]);
            if (id < 1 || id > procesos.Count)
            {
                pDataOut = new object[0];
                pStError = "Proceso desconocido: " + id;
                return 0;
            }
            int[] proceso = procesos[id - 1];
            proceso[0] = Math.Min(proceso[0] + 1, proceso[1]);
            pDataOut = new object[] { proceso[0], proceso[1] };
            pStError = "";
            return 1;
        }
    }
}
