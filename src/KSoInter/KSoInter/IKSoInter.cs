/*
 * Declares the COM-visible contract that KSoInter implements alongside IAppServer. COM clients use
 * it to set the server address, log in, and call the remaining service operations with
 * variant-typed arguments.
 */
using System;
using System.Runtime.InteropServices;
using Midas;

namespace KSoInterBD
{
    /// <summary>
    /// Clase Interface
    /// </summary>
    [ComVisibleAttribute(true), Guid("C97508D2-60BE-497E-8B21-5FE4B8ED8AC7")]
    public interface IKSoInter
    {
        /// <summary>
        /// In KSoInter this creates the channel that every other member calls through, so it has to
        /// run first.
        /// </summary>
        void Set_Appserver(string pStServidor, string pStPuerto);
        Int32 ProgramLogin(Object p_data_in, out Object p_data_out, out String p_txtError);
        Int32 Generic(Object pDataIN, out Object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(String pStCodProg);
        void BuscarPathProgramaArreglo(Object pArrPrograma, String pStParams, String pStTipUsua, String pStCodUsua, out Object pDataOUT);
        Int32 GenerarRMT(Object pDataIN);
        void AsignaEmpresa(Object pDataIN);
        Int32 EjecutarSQL(Object pDataIN, out Object pDataOUT, out String pStError);
    }
}
