/*
 * COM-visible contract for the client wrapper's own operations. Array arguments are typed as
 * object, so COM callers can pass variants, and the implementing class casts them.
 */
using System;
using System.Runtime.InteropServices;


namespace KNmParssBD
{    
    [ComVisible(true)]
    [Guid("E601FD85-DE77-486F-AA67-2F407F08625A")]
    public interface IKNmParss
    {
        /// <summary>
        /// Must run before every other member, because it creates the channel that the rest call
        /// through.
        /// </summary>
        void Set_Appserver(string valueA, string valueB);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
        int Localizacion(object pDataIn, out object pDataOut, out string pStError);
    }
}
