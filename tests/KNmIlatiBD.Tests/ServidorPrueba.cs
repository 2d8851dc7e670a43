using System;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using AppServer;


namespace KNmIlatiBD.Tests
{
    /// <summary>
    /// Hosts the stand-in application server on a free loopback port for one test.
    /// </summary>
    class ServidorPrueba : IDisposable
    {
        public const string Carpeta = "/programas";
        public int Puerto;
        private ServiceHost host;

        public ServidorPrueba()
        {
            TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            Puerto = ((IPEndPoint)libre.LocalEndpoint).Port;
            libre.Stop();
            host = Servidor.Abrir(Puerto, "KNmIlati", Carpeta);
        }

        public void Reiniciar()
        {
            host.Abort();
            host = Servidor.Abrir(Puerto, "KNmIlati", Carpeta);
        }

        public KNmIlati Conectar()
        {
            KNmIlati cliente = new KNmIlati();
            cliente.Set_Appserver("localhost:" + Puerto, "KNmIlati");
            object datos;
            string error;
            cliente.ProgramLogin(new object[] { "ana", "clave" }, out datos, out error);
            return cliente;
        }

        public void Dispose()
        {
            host.Abort();
        }
    }
}
