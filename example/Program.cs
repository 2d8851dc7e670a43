// Plays the client program's part: Example.exe HOST:PORT PATH USER PASSWORD
using System;
using KNmIlatiBD;


namespace Example
{
    /// <summary>
    /// Passes each command-line argument straight through, so the program needs all four arguments.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            KNmIlati cliente = new KNmIlati();
            cliente.Set_Appserver(args[0], args[1]);
            object datos;
            string error;
            int resultado = cliente.ProgramLogin(new object[] { args[2], args[3] }, out datos, out error);
            Console.WriteLine("ProgramLogin: " + resultado + " " + string.Join(",", (object[])datos) + " " + error);
            Console.WriteLine("BuscarFechaServidor: " + cliente.BuscarFechaServidor());
            // The company set here is kept for the session and comes back as the first element of
            // the Generic output on the next line.
            cliente.AsignaEmpresa(new object[] { "Empresa 1" });
            cliente.Generic(new object[] { "nomina" }, out datos);
            Console.WriteLine("Generic: " + string.Join(",", (object[])datos));
            Console.WriteLine("AS_GetProviderNames: " + cliente.AS_GetProviderNames());
            int registros;
            // DBNull.Value is passed as the parameter list; the tests check that such input is
            // accepted.
            object parametros = DBNull.Value;
            object propietario = null;
            // A count of -1 asks for every row of the provider, and registros receives how many
            // came back.
            object filas = cliente.AS_GetRecords("Empleados", -1, out registros, 0, null, ref parametros, ref propietario);
            Console.WriteLine("AS_GetRecords: " + registros + " " + string.Join(",", (object[])filas));
            cliente.Dispose();
        }
    }
}
