/*
 * Declares the COM interface, with a fixed GUID, for login, generic and SQL calls, server date,
 * processing and progress. Parameters are typed object so COM variants pass through, and the
 * implementing class casts them to arrays.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KactusDiscovery;


namespace KNmIlatiBD
{
    [Guid("201613AB-0AA2-46DE-B886-2CEFC3F941B7"), ComVisible(true)]
    public interface IKNmIlati
    {
        /// <summary>
        /// Set_Appserver must run before the other members, because it creates the channel they all
        /// use.
        /// </summary>
        void Set_Appserver(string valueA, string valueB);
        int ProgramLogin(object p_data_in, out object p_data_out, out String p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        System.DateTime BuscarFechaServidor();
        void ActualizarSalidas(String pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
        int Procesar(object pDataIn, out object pDataOut, out String pStError);
        int Progreso(object pDataIn, out object pDataOut, out string pStError);
    }
}
