/*
 * Offers two static checks: whether a registry key exists under HKEY_CURRENT_USER, and whether the
 * machine can reach the internet. Both return a plain bool. The internet check reports failure as
 * false instead of throwing.
 */
using System;
using System.IO;

namespace ActivationKeyCode
{
    public class AnlSupport
    {
        /// <summary>
        /// Opens the key with write access and returns true only if it exists. Any exception from
        /// the registry is rethrown.
        /// </summary>
        public static bool ExistKeysRegistro(string csKey)
        {
            try
            {
                //Estraggo la chiave di registro
                Microsoft.Win32.RegistryKey regKey = null;
                regKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(
                    csKey, true);
                if (regKey == null)
                {
                    //Chiave di registro non trovata
                    return false;
                }
                else
                {
                    regKey.Close();
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            return true;
        }

        //----------------------------------------------------------------------------
        // Verifica la connessione a internet attraverso la verifica di un indirizzo
        // di un sito sempre disponibile di Google
        //----------------------------------------------------------------------------
        public static bool CheckInternetConnection()
        {
            try
            {
                // Any exception, whether from name lookup, connection or HTTP status, yields
                // false. Success only needs the response stream to open from a fixed HTTP address;
                // its content is never read.
                using (System.Net.WebClient client = new System.Net.WebClient())
                {
                    using (System.IO.Stream stream = client.OpenRead("http://clients3.google.com/generate_204"))
                    {
                        return true;
                    }
                }
            }
            catch 
            {
                return false;
            }
        }//End::CheckInternetConnection
    }
}
