/*
 * Declares the COM-visible contract for a client object that is pointed at a service host and
 * port, logs in, and forwards data, SQL, processing and progress requests. Object parameters let
 * COM callers pass variant arrays, which the implementation casts to object arrays.
 */
using System;
using System.Runtime.InteropServices;

namespace KNmDpredBD
{
    /// <summary>
    /// The fixed Guid keeps the interface identifier stable for COM clients across builds.
    /// </summary>
    [ComVisible(true)
    , Guid("DC557117-35DE-421B-8204-5C18CE588C14")
    ]

    public interface IKNmDpred
    {

        void Set_Appserver(string host, string port);
        int ProgramLogin(Object p_data_in, out Object p_data_out, out String p_txtError);
        int Generic(Object pDataIN, out Object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(Object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out Object pDataOUT);
        int GenerarRMT(Object pDataIN);
        void AsignaEmpresa(Object pDataIN);
        int EjecutarSQL(Object pDataIN, out Object pDataOUT, out String pStError);
        int Procesar(Object pDataIn, out Object pDataOut, out String pStError);
        int Progreso(Object pDataIn, out Object pDataOut, out String pStError);
    }
}
