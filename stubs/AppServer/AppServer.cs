// Stand-in for the application server behind IKNmPrdefWCF, which can't be had here. It answers
// each call plainly from its input and from what the same session sent before; it is no real
// MIDAS provider and runs no SQL.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Text;
using System.Threading;
using KNmPrdefBD.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession)]
    public class AppServerWCF : IKNmPrdefWCF
    {
        private string usuario;
        private string empresa = "";
        private readonly List<string> proveedores = new List<string>();

        static void Main(string[] args)
        {
            Abrir(args[0]);
            Console.WriteLine("AppServer en net.tcp://localhost:" + args[0] + "/IKNmPrdefWCF");
            Thread.Sleep(Timeout.Infinite);
        }

        public static ServiceHost Abrir(string port)
        {
            var host = new ServiceHost(typeof(AppServerWCF));
            host.AddServiceEndpoint(typeof(IKNmPrdefWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + port + "/IKNmPrdefWCF");
            host.Open();
            return host;
        }

        // Every operation but ProgramLogin needs a logged-in session.
        private void Sesion(string ProviderName = null)
        {
            if (usuario == null)
            {
                throw new FaultException("Sesión sin login");
            }
            if (ProviderName != null && !proveedores.Contains(ProviderName))
            {
                proveedores.Add(ProviderName);
            }
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            var user = Convert.ToString(pDataIN[0]);
            if (user == "")
            {
                pDataOUT = new object[0];
                pStError = "Usuario vacío: acceso denegado";
                return 1;
            }
            usuario = user;
            pDataOUT = new object[] { usuario, DateTime.Now.ToString("yyyy-MM-dd") };
            pStError = "";
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Sesion(ProviderName);
            Console.WriteLine("AS_ApplyUpdates " + ProviderName + " por " + usuario);
            // Each byte of the delta is a change; a zero byte is one the stand-in refuses.
            var d = (byte[])Delta;
            ErrorCount = d.Count(b => b == 0);
            OwnerData = d.Length;
            return ErrorCount == 0 ? null : Delta;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Sesion(ProviderName);
            RecsOut = Params.Length;
            return Encoding.UTF8.GetBytes(ProviderName + "|" + CommandText + "|" + string.Join(",", Params) + "|" + empresa);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Sesion(ProviderName);
            return ProviderName + ":" + string.Join(",", Data);
        }

        public object AS_GetProviderNames()
        {
            Sesion();
            return string.Join(",", proveedores);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Sesion(ProviderName);
            OwnerData = usuario;
            return ProviderName + ":" + empresa;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Sesion(ProviderName);
            OwnerData = RequestType;
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Sesion(ProviderName);
            Params = CommandText + "(" + Params + ")";
            OwnerData = usuario;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Sesion();
            pDataOUT = pDataIN.Reverse().ToArray();
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Sesion();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Sesion();
            Console.WriteLine("ActualizarSalidas " + pStCodProg + " por " + usuario);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Sesion();
            pDataOUT = pArrPrograma.Select(p => (object)(pStTipUsua + "/" + pStCodUsua + "/" + p + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Sesion();
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Sesion();
            empresa = Convert.ToString(pDataIN[0]);
            Console.WriteLine("AsignaEmpresa " + empresa + " para " + usuario);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Sesion();
            Console.WriteLine("EjecutarSQL " + pDataIN[0] + " por " + usuario);
            // The first item is the statement, the rest its values; an empty statement is an error.
            pDataOUT = pDataIN.Skip(1).Select(v => (object)(empresa + ":" + v)).ToArray();
            pStError = Convert.ToString(pDataIN[0]) == "" ? "Sentencia vacía" : "";
            return pDataOUT.Length;
        }
    }
}
