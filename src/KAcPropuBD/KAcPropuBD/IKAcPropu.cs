/*
 * Declares the COM-visible interface, fixed by its Guid, through which COM clients reach
 * KAcPropu's server selection, login and service operations. Array arguments are typed as plain
 * Object so variants can be passed; KAcPropu casts them to object[] before forwarding. The int
 * results carry the service's status codes.
 */
using System;
using System.Runtime.InteropServices;

namespace KAcPropuBD
{
    [Guid("BCB011D2-53FA-41E1-BBFB-E767360965CE"), ComVisible(true)]
    public interface IKAcPropu
    {
        void Set_Appserver(String pStServidor, String pStServicio);
        int ProgramLogin(Object p_data_in, out Object p_data_out, out string p_txtError);
        int Generic(Object pDataIN, out Object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(Object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out Object pDataOUT);
        int GenerarRMT(Object pDataIN);
        void AsignaEmpresa(Object pDataIN);
        int EjecutarSQL(Object pDataIN, out Object pDataOUT, out string pStError);
        int Procesar(object pDataIn, out object pDataOut, out string pStError);
        int Progreso(object pDataIn, out object pDataOut, out string pStError);
    }
}
