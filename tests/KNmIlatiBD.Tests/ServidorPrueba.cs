using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.ServiceModel;
using System.Threading;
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

        /// <summary>
        /// Runs the call while the client waits one second for a reply and the server takes two
        /// to log the operation, so the server runs the call after the client has given up on it.
        /// Returns the server's log.
        /// </summary>
        public static string Demorar(KNmIlati cliente, string operacion, Action llamada)
        {
            object canal = typeof(KNmIlati).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(cliente);
            ((IContextChannel)canal).OperationTimeout = TimeSpan.FromSeconds(1);
            TextWriter consola = Console.Out;
            ConsolaLenta salida = new ConsolaLenta(operacion);
            Console.SetOut(salida);
            try
            {
                llamada();
            }
            finally
            {
                Console.SetOut(consola);
            }
            return salida.ToString();
        }

        public void Dispose()
        {
            host.Abort();
        }
    }

    /// <summary>
    /// The server's console during Demorar: the operation's first line takes two seconds.
    /// </summary>
    class ConsolaLenta : StringWriter
    {
        private string operacion;

        public ConsolaLenta(string operacion)
        {
            this.operacion = operacion;
        }

        public override void WriteLine(string valor)
        {
            if (valor.StartsWith(operacion) && !ToString().Contains(operacion))
            {
                Thread.Sleep(2000);
            }
            base.WriteLine(valor);
        }
    }
}
