/*
 * Declares the COM-visible contract that KNmRNomc implements: gateway operations whose
 * array-shaped arguments travel as object so they cross the COM boundary as variants.
 */
using System;
using System.Runtime.InteropServices;

namespace KNmRNomcBD
{
    [ComVisible(true)]
    [Guid("C26D7117-58CE-4501-9F69-2C3D21D4E67B")]
    public interface IGatewayClient
    {
        void Set_Appserver(string host, string port);
        /// <summary>
        /// Returns the login status code and passes back the server's output data and error text.
        /// </summary>
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(String pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }
}
