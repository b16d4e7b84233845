/*
 * Declares the two native entry points of AnlLicService.dll that the licensing class relies on:
 * running a remote command and computing a 16-bit CRC of a string. Both return 1 on success.
 * Callers format the CRC as four uppercase hex digits and read the command result pointer as ANSI
 * text.
 */
using System;
using System.Runtime.InteropServices;

namespace ActivationKeyCode
{
    /// <summary>
    /// Both imports use the cdecl calling convention, so the DLL must export them that way.
    /// </summary>
    public class AnlLicServiceWrapper
    {
        //--------------------------------------------------
        // Esegue un comando su di un dispositivo
        // \param csCommand                 Comando
        // \param csParam                   Parametri da passare
        // \param csResult                  Valore o errore di ritorno
        //
        // \return                          1 se successo, <> 1 se errore
        //--------------------------------------------------
        [DllImport("AnlLicService.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int AnlExecuteCommand(string csCommand, string csParam, ref IntPtr csResult);

        //--------------------------------------------------
        // Calcola il CRC di una stringa
        // \param csValue                   Stringa da esamina
        // \param cOut                      CRC della stringa
        //
        // \return                          1 se successo, <> 1 se errore
        //--------------------------------------------------
        [DllImport("AnlLicService.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int AnlCalcCrc(string csValue, ref ushort cOut);
    }
}
