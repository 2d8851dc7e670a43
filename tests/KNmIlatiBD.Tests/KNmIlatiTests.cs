/*
 * Exercises KNmIlati's calls against the AppServer stub, which ServidorPrueba hosts inside this
 * process, and checks both the returned values and how failures surface. Most tests get a client
 * from Conectar, which already sets the address and logs in, so the stub's per-session login check
 * passes. The stub keeps rows, company and processes in memory per session, so each expected value
 * is traced from its starting data and the earlier calls in the same test. Failures are expected
 * as COMException, and the restart tests separate calls that reconnect from calls that report
 * inactivity.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using KNmIlatiBD;
using Xunit;


namespace KNmIlatiBD.Tests
{
    public class KNmIlatiTests
    {
        /// <summary>
        /// Only the end of the message is compared, so any prefix before this text is allowed.
        /// </summary>
        private const string Inactividad = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        [Fact]
        public void ProgramLogin_DevuelveResultadoDatosYError()
        {
            // A fresh client is built here instead of using Conectar, because Conectar has already
            // logged in.
            using (ServidorPrueba servidor = new ServidorPrueba())
            {
                KNmIlati cliente = new KNmIlati();
                cliente.Set_Appserver("localhost:" + servidor.Puerto, "KNmIlati");
                object datos;
                string error;
                Assert.Equal(1, cliente.ProgramLogin(new object[] { "luis", "clave" }, out datos, out error));
                Assert.Equal(new object[] { "luis" }, (object[])datos);
                Assert.Equal("", error);
                // An empty user name makes the stub answer 0 with an error text instead of raising
                // a fault.
                Assert.Equal(0, cliente.ProgramLogin(new object[] { "", "clave" }, out datos, out error));
                Assert.Equal("Usuario requerido", error);
            }
        }

        [Fact]
        public void LlamadasDelProveedor_LeenYCambianSusFilas()
        {
            using (ServidorPrueba servidor = new ServidorPrueba())
            {
                // The client is used through Midas.IAppServer. The Empleados rows start as Ana,
                // Luis, Marta.
                Midas.IAppServer cliente = servidor.Conectar();
                object propietario = null;
                int cuenta;
                Assert.Equal("Empleados,Cargos", cliente.AS_GetProviderNames());
                object parametros = new object[] { 1 };
                // A count of 2 takes the first two rows, and RecsOut reports 2.
                Assert.Equal(new object[] { "Ana", "Luis" }, (object[])cliente.AS_GetRecords("Empleados", 2, out cuenta, 0, "", ref parametros, ref propietario));
                Assert.Equal(2, cuenta);
                // The stub appends Pedro and Ana, making five rows, and returns null. DBNull.Value
                // is therefore what the client is expected to give in place of null.
                Assert.Equal(DBNull.Value, cliente.AS_ApplyUpdates("Empleados", new object[] { "Pedro", "Ana" }, 0, out cuenta, ref propietario));
                Assert.Equal(0, cuenta);
                // In the stub, AS_GetParams answers the row count: Ana, Luis, Marta, Pedro, Ana is
                // 5.
                Assert.Equal(5, cliente.AS_GetParams("Empleados", ref propietario));
                // Rows are zero-based, so row 3 is the fourth row, Pedro.
                Assert.Equal("Pedro", cliente.AS_RowRequest("Empleados", 3, 0, ref propietario));
                // Luis and Pedro are among the rows and Zoe is not, which gives 2.
                Assert.Equal(2, cliente.AS_DataRequest("Empleados", new object[] { "Luis", "Pedro", "Zoe" }));
                parametros = null;
                // The stub removes every row equal to the command text. Both Ana rows go, so
                // Params becomes 2 and three rows remain.
                cliente.AS_Execute("Empleados", "Ana", ref parametros, ref propietario);
                Assert.Equal(2, parametros);
                Assert.Equal(3, cliente.AS_GetParams("Empleados", ref propietario));
                // The client gives up after one second while the server is still logging the call,
                // so a COMException is expected. A single AS_ApplyUpdates line in the log shows
                // the call was not sent again.
                string registro = ServidorPrueba.Demorar((KNmIlati)cliente, "AS_ApplyUpdates", () => Assert.Throws<COMException>(() => cliente.AS_ApplyUpdates("Empleados", new object[] { "Zoe" }, 0, out cuenta, ref propietario)));
                Assert.Single(Regex.Matches(registro, "AS_ApplyUpdates"));
            }
        }

        [Fact]
        public void Generic_DevuelveLaEmpresaYLosDatos()
        {
            using (ServidorPrueba servidor = new ServidorPrueba())
            {
                object datos;
                // No company has been set in this session, so the stub's initial empty string
                // comes first, followed by the input.
                Assert.Equal(1, servidor.Conectar().Generic(new object[] { "nomina", 7 }, out datos));
                Assert.Equal(new object[] { "", "nomina", 7 }, (object[])datos);
            }
        }

        [Fact]
        public void BuscarFechaServidor_DevuelveLaFechaDelServidor()
        {
            using (ServidorPrueba servidor = new ServidorPrueba())
            {
                KNmIlati cliente = servidor.Conectar();
                // The server shares this process's clock; one second either side allows for the
                // time the call takes.
                DateTime antes = DateTime.Now;
                DateTime fecha = cliente.BuscarFechaServidor();
                Assert.InRange(fecha, antes.AddSeconds(-1), DateTime.Now.AddSeconds(1));
            }
        }

        [Fact]
        public void ActualizarSalidas_LlegaAlServidor()
        {
            using (ServidorPrueba servidor = new ServidorPrueba())
            {
                KNmIlati cliente = servidor.Conectar();
                // The server logs each operation to this process's console, so capturing
                // Console.Out shows whether the call arrived. The finally block puts the original
                // writer back even if the call throws.
                TextWriter consola = Console.Out;
                StringWriter salida = new StringWriter();
                Console.SetOut(salida);
                try
                {
                    cliente.ActualizarSalidas("NOM017");
                }
                finally
                {
                    Console.SetOut(consola);
                }
                Assert.Contains("ActualizarSalidas NOM017", salida.ToString());
            }
        }

        [Fact]
        public void BuscarPathProgramaArreglo_DevuelveUnPathPorPrograma()
        {
            using (ServidorPrueba servidor = new ServidorPrueba())
            {
                object datos;
                servidor.Conectar().BuscarPathProgramaArreglo(new object[] { "NOM017", "CON002" }, "", "A", "ana", out datos);
                // Each program name is joined to the folder that ServidorPrueba gave the server,
                // in input order.
                Assert.Equal(new object[] { Path.Combine(ServidorPrueba.Carpeta, "NOM017"), Path.Combine(ServidorPrueba.Carpeta, "CON002") }, (object[])datos);
            }
        }

        [Fact]
        public void GenerarRMT_DevuelveElNumeroDeDatos()
        {
            using (ServidorPrueba servidor = new ServidorPrueba())
            {
                Assert.Equal(3, servidor.Conectar().GenerarRMT(new object[] { "a", "b", "c" }));
            }
        }

        [Fact]
        public void AsignaEmpresa_FijaLaEmpresaDeLaSesion()
        {
            using (ServidorPrueba servidor = new ServidorPrueba())
            {
                KNmIlati cliente = servidor.Conectar();
                cliente.AsignaEmpresa(new object[] { "Empresa 4" });
                object datos;
                cliente.Generic(new object[] { "x" }, out datos);
                Assert.Equal(new object[] { "Empresa 4", "x" }, (object[])datos);
            }
        }

        [Fact]
        public void EjecutarSQL_DevuelveLaSentencia()
        {
            using (ServidorPrueba servidor = new ServidorPrueba())
            {
                KNmIlati cliente = servidor.Conectar();
                object datos;
                string error;
                Assert.Equal(1, cliente.EjecutarSQL(new object[] { "UPDATE t SET a = 1" }, out datos, out error));
                Assert.Equal(new object[] { "UPDATE t SET a = 1" }, (object[])datos);
                Assert.Equal("", error);
                // This uses the same timeout set-up as the provider test. The late call must fail
                // and be logged once, so EjecutarSQL is not resent on timeout, even though it
                // reconnects after a restart.
                string registro = ServidorPrueba.Demorar(cliente, "EjecutarSQL", () => Assert.Throws<COMException>(() => cliente.EjecutarSQL(new object[] { "DELETE FROM t" }, out datos, out error)));
                Assert.Single(Regex.Matches(registro, "EjecutarSQL"));
            }
        }

        [Fact]
        public void Procesar_YProgreso_AvanzanUnPasoPorLlamada()
        {
            using (ServidorPrueba servidor = new ServidorPrueba())
            {
                KNmIlati cliente = servidor.Conectar();
                object datos;
                string error;
                // Procesar registers a process of two steps and returns its one-based id in a
                // one-element array, which is passed straight to Progreso.
                Assert.Equal(1, cliente.Procesar(new object[] { "cierre", 2 }, out datos, out error));
                object[] id = (object[])datos;
                // Each Progreso call advances one step: 1 of 2, then 2 of 2. The stub caps the
                // step at the total.
                cliente.Progreso(id, out datos, out error);
                Assert.Equal(new object[] { 1, 2 }, (object[])datos);
                Assert.Equal(1, cliente.Progreso(id, out datos, out error));
                Assert.Equal(new object[] { 2, 2 }, (object[])datos);
            }
        }

        [Fact]
        public void LlamadaConReintento_TrasReinicio_ReconectaYResponde()
        {
            using (ServidorPrueba servidor = new ServidorPrueba())
            {
                KNmIlati cliente = servidor.Conectar();
                // Reopening the host drops the session, and the new session has no login. For the
                // call below to return 1, the client must reconnect and log in again before
                // sending it.
                servidor.Reiniciar();
                object datos;
                string error;
                Assert.Equal(1, cliente.EjecutarSQL(new object[] { "DELETE FROM t" }, out datos, out error));
                Assert.Equal(new object[] { "DELETE FROM t" }, (object[])datos);
                servidor.Reiniciar();
                object propietario = null;
                int cuenta;
                Assert.Equal(DBNull.Value, cliente.AS_ApplyUpdates("Cargos", new object[] { "Jefe" }, 0, out cuenta, ref propietario));
            }
        }

        [Fact]
        public void FallaDelServicio_LlegaComoCOMExceptionConSuTexto()
        {
            using (ServidorPrueba servidor = new ServidorPrueba())
            {
                object propietario = null;
                // Ventas is not a provider, so the stub's fault text must arrive unchanged as the
                // exception message.
                COMException error = Assert.Throws<COMException>(() => servidor.Conectar().AS_GetParams("Ventas", ref propietario));
                Assert.Equal("Proveedor desconocido: Ventas", error.Message);
            }
        }

        [Fact]
        public void LlamadaAntesDeSetAppserver_FallaComoCOMException()
        {
            KNmIlati cliente = new KNmIlati();
            // With no address set, the call is expected to fail as a COMException.
            Assert.Throws<COMException>(() => cliente.BuscarFechaServidor());
        }

        [Fact]
        public void EntradasDBNull_SeAceptan()
        {
            using (ServidorPrueba servidor = new ServidorPrueba())
            {
                KNmIlati cliente = servidor.Conectar();
                object datos;
                // The expected output, the empty company plus one empty string, means the server
                // received an array holding a single empty string.
                cliente.Generic(DBNull.Value, out datos);
                Assert.Equal(new object[] { "", "" }, (object[])datos);
                object parametros = DBNull.Value;
                object propietario = null;
                int cuenta;
                // A count of -1 takes all rows, and Cargos has two.
                cliente.AS_GetRecords("Cargos", -1, out cuenta, 0, null, ref parametros, ref propietario);
                Assert.Equal(2, cuenta);
                Assert.Equal(0, cliente.AS_DataRequest("Cargos", DBNull.Value));
            }
        }

        [Fact]
        public void LlamadaSinReintento_TrasReinicio_DaElTextoDeInactividad()
        {
            using (ServidorPrueba servidor = new ServidorPrueba())
            {
                KNmIlati cliente = servidor.Conectar();
                // Generic, unlike EjecutarSQL and AS_ApplyUpdates, is expected to fail after a
                // restart, with the inactivity text at the end of its message.
                servidor.Reiniciar();
                object datos;
                COMException error = Assert.Throws<COMException>(() => cliente.Generic(new object[] { "x" }, out datos));
                Assert.EndsWith(Inactividad, error.Message);
            }
        }

        [Fact]
        public void Dispose_CierraElCanal()
        {
            using (ServidorPrueba servidor = new ServidorPrueba())
            {
                KNmIlati cliente = servidor.Conectar();
                // After Dispose a later call is expected to fail as a COMException.
                cliente.Dispose();
                Assert.Throws<COMException>(() => cliente.GenerarRMT(new object[] { "a" }));
            }
        }
    }
}
