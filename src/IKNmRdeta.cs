/*
 * Declares the COM-visible contract that desktop callers bind to: a setup call that picks the
 * server, a login call, and the business operations that KNmRdeta forwards to the service with
 * variant-typed data.
 */
using System;

namespace KNmRdetaBD
{
    using System.Runtime.InteropServices;

    [ComVisible(true)]
    [Guid("5D5B311E-0B6D-4FF0-98AD-E2DB3E011358")]
    public interface IKNmRdeta
    {
        /// <summary>
        /// Must run before any other member, because it creates the channel that the other members
        /// call through.
        /// </summary>
        void Set_Appserver(string serverAddress, string serviceName);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out Object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
        int Procesar(object pDataIn, out object pDataOut, out string pStError);
        int Progreso(object pDataIn, out object pDataOut, out string pStError);
    }
}
