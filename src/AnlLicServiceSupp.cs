/*
 * Checks a product license locally. It builds an activation string bound to the machine from a
 * user serial, the C: volume serial and the product code, or from a hardware key id. It verifies
 * typed or stored codes by comparing 16-bit CRCs computed in AnlLicService.dll. It tracks expiry
 * and clock rollback through day numbers kept under HKEY_CURRENT_USER. IsEnabled chains the
 * checks: ChkDateInstall, then IsLicScaduta, then OnProcessCodeCalc on the stored serial and code.
 * Those methods share state in the first-install key, where ValueB is the last day seen and ValueC
 * is a cTypeActivate state.
 */
using System;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ActivationKeyCode
{
    /// <summary>
    /// Each instance is bound to the one product code given to the constructor. CheckSentinelKey
    /// switches activation strings to the hardware-key form when a key is present.
    /// </summary>
    public class AnlLicServiceSupp
    {
        // Separatore
        public const string SEPARATOR_CHAR = "-";

        // Scadenza Illimitata
        public enum cTypeScad
        {
            /// <summary>
            /// An expiry field of 0 in an activation code means no expiry. IsLicScaduta,
            /// ChkDateInstall and IsDemo test that value directly.
            /// </summary>
            Illimitato = 0
        } ;

        // Costanti di activazione
        public enum cTypeActivate
        {
            /// <summary>
            /// These values are stored as ValueC in the first-install key. ChkDateInstall refuses
            /// on Blocca (1) and accepts Illimitato1 (-1) without date checks. It runs the rollback
            /// check for FirstAvvio (0) and Temporanea (2). A missing ValueC is read as 1.
            /// </summary>
            Blocca = 1,
            Illimitato1 = -1,
            FirstAvvio = 0,
            Temporanea = 2
        } ;

        /// <summary>
        /// When this is true and LicUtility.AnlSentinelKey.ExistKey() returns 0, activation strings
        /// use the B form with the key id. In that case the fallback in IsHardwareKeyActive also
        /// compares the cached hardware-key values first.
        /// </summary>
        private bool m_bCheckSentinelKey;
        public bool CheckSentinelKey { get => m_bCheckSentinelKey; set => m_bCheckSentinelKey = value; }

        /// <summary>
        /// This is the exact number of hyphen-separated fields GetDataScadFromCodice accepts. It
        /// matches the layout the verification methods split: one CRC of the local activation
        /// string, seven data fields, and one CRC of those data fields.
        /// </summary>
        public int MAX_LEN_CODSPLIT = 9;
        /// <summary>
        /// This is the index of the field that holds the CRC of the data fields, counted after the
        /// leading CRC is removed. In a nine-field code it is the last field.
        /// </summary>
        const int CUR_FIELD = 7;

        /// <summary>
        /// Only the volume serial is used. It is received into a 64-bit variable that starts at 0,
        /// and both name buffers are sized to the 256 passed as their lengths.
        /// </summary>
        [DllImport("kernel32.dll")]
        private static extern bool GetVolumeInformation(string lpRootPathName,
            System.Text.StringBuilder lpVolumeNameBuffer, int nVolumeNameSize,
            ref long lpVolumeSerialNumber, ref int lpMaximumComponentLength,
            ref int lpFileSystemFlags, System.Text.StringBuilder lpFileSystemNameBuffer,
            int nFileSystemNameSize);
        
        /// <summary>
        /// This product code is appended as the last field of every activation string and is passed
        /// to the hardware-key checks.
        /// </summary>
        private string m_csCodeProduct;

        public AnlLicServiceSupp(string csCodProd, bool bCheckSentinelKey = false)
        {
            m_csCodeProduct = csCodProd;
            CheckSentinelKey = bCheckSentinelKey;
        }

        //-------------------------------------------------
        // Funzioni private
        //-------------------------------------------------
        private int LIC_XOR(System.Int16 n1, System.Int16 n2)
        {
            try
            {
                int res;
                // Both 16-bit arguments are sign-extended to int before the XOR. For values from 0
                // to 32767, such as the characters in AnSimpleCrypt, the result equals the plain
                // XOR of the low bits.
                res = n1 ^ n2;
                return res;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        //-------------------------------------------------
        // Calcolo del nodulo tra due interi
        //
        //-------------------------------------------------
        //-------------------------------------------------
        private int An_mod(int n1, int n2)
        {
            try
            {
                int dwCalc;
                // Computes the remainder of a truncating division, the same as n1 % n2 for int.
                // For example, An_mod(23, 10) gives 23 - 2*10 = 3. A negative n1 gives a result of
                // 0 or below, and an n2 of 0 throws DivideByZeroException.
                dwCalc = n1 / n2;
                return (n1 - dwCalc * n2);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        //-------------------------------------------------
        // Criptazione di Testo
        //
        //-------------------------------------------------
        private void AnSimpleCrypt(ref string PlainText, ref string CipherText, string KeyValue, int MAGIC1, int MAGIC2)
        {
            try
            {
                // A zero magic picks the defaults 20 and 10. MAGIC2 later divides the character
                // position, so the default also keeps that division from failing.
                if (MAGIC1 == 0)
                {
                    MAGIC1 = 20;
                }

                if (MAGIC2 == 0)
                {
                    MAGIC2 = 10;
                }

                int idxKey;
                int Magic;
                string AppoString = string.Empty;
                int idxCipher,
                    lenKey;
                int i, j, kC;
                string sInput;
                bool bCrypt; //se True = cripta; False = decripta

                // Key characters are copied into a fixed table of 255 slots, so a KeyValue longer
                // than 255 characters throws IndexOutOfRangeException.
                int[] AnlKey = new int[255];

                // The direction follows which input is filled. A non-empty PlainText is encrypted
                // into CipherText; otherwise CipherText is decrypted into PlainText. The other
                // reference is left unchanged.
                if (PlainText.Length > 0)
                {
                    bCrypt = true;
                    sInput = PlainText;
                }
                else
                {
                    bCrypt = false;
                    sInput = CipherText;
                }
                //Risolviamo il grattacapo di C++ = metodo Magic sul primo Byte
                Magic = MAGIC1;
                idxKey = 0;
                lenKey = KeyValue.Length;
                //Prepariamo il KeyValue
                for (i = 0; i < KeyValue.Length; i++)
                {
                    AnlKey[i] = KeyValue[i];
                }

                for (i = 0; i < sInput.Length; i++)
                {
                    // Each output character is input ^ key[i mod keyLength] ^ Magic ^ ((i /
                    // MAGIC2) mod 255). With MAGIC2 = 10, positions 0 to 9 mix in 0 and positions
                    // 10 to 19 mix in 1. Convert.ToInt16 throws OverflowException for a character
                    // above 32767.
                    idxCipher = sInput[i];
                    j = LIC_XOR(Convert.ToInt16(idxCipher), Convert.ToInt16(AnlKey[idxKey]));
                    j = LIC_XOR(Convert.ToInt16(j), Convert.ToInt16(Magic));
                    kC = LIC_XOR(Convert.ToInt16(j), Convert.ToInt16(An_mod(i / MAGIC2, 255)));
                    AppoString += ((char)kC).ToString();

                    // In both directions Magic becomes the plain character: the input when
                    // encrypting, the output when decrypting. That keeps the chain symmetric, so
                    // decrypting with the same key and magics gives back the plain text. Only the
                    // first character uses MAGIC1.
                    if (bCrypt)
                    {
                        Magic = idxCipher;
                    }
                    else
                    {
                        Magic = kC;
                    }
                    idxKey++;
                    // The key index wraps to 0 after the last key character, so the key repeats
                    // over longer input.
                    if (idxKey == lenKey)
                    {
                        idxKey = 0;
                    }
                }
                if (bCrypt)
                {
                    CipherText = AppoString;
                }
                else
                {
                    PlainText = AppoString;
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        //------------------------------------------------
        // Legge il numero seriale del volume
        //
        //------------------------------------------------
        private long GetSerialNumber(string strDrive)
        {
            try
            {
                System.Text.StringBuilder volname = new System.Text.StringBuilder(256);
                System.Text.StringBuilder sysname = new System.Text.StringBuilder(256);

                long serNum = 0;
                int maxLen = 0;
                int sysFlags = 0;

                // If the call fails, the serial becomes UInt32.MaxValue (4294967295). The
                // activation string then still gets a fixed numeric field instead of an error.
                if (!GetVolumeInformation(strDrive, volname, 256, ref serNum, ref maxLen, ref sysFlags, sysname, 256))
                {
                    serNum = Convert.ToInt64(UInt32.MaxValue);
                }

                return Math.Abs(serNum);
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        
        // Load Rom Serial Number 
        private string QT_GetSerial()
        {
            try
            {
                // The volume serial of the C: drive root is the machine binding in the A form of
                // the activation string. Its decimal text is never negative after Math.Abs, so it
                // holds no hyphen.
                string dskLetter = "C:\\";
                return Convert.ToString(GetSerialNumber(dskLetter));
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        //--------------------------------------------
        // Calcola il codice di attivazione incupto
        // \param csSerial Seriale
        //
        // \return Codice Calcolato
        //--------------------------------------------
        public string LicCalcCodeMan(string csSerial)
        {
            try
            {
                string csCodAttiv = string.Empty;
                string strSerial = QT_GetSerial();
                strSerial = strSerial.Replace(SEPARATOR_CHAR, "");

                // Calcola il codice
                csCodAttiv = "A509R|" + csSerial + "|" + strSerial + "|" + m_csCodeProduct;
                // When a hardware key is present, the key id replaces the volume serial, giving
                // B509R|serial|keyId|productCode. If GetKeyId returns 0, an empty string is
                // returned instead of a code.
                if (CheckSentinelKey && LicUtility.AnlSentinelKey.ExistKey() == 0)
                {
                    string csSerialKey = string.Empty;
                    IntPtr pIntPtr = IntPtr.Zero;
                    if (LicUtility.AnlSentinelKey.GetKeyId(ref pIntPtr) == 0)
                    {
                        return string.Empty;
                    }
                    else
                    {
                        // The key id is read as an ANSI string from the pointer that GetKeyId
                        // filled in.
                        csSerialKey = Marshal.PtrToStringAnsi(pIntPtr);
                        csCodAttiv = "B509R|" + csSerial + "|" + csSerialKey + "|" + m_csCodeProduct;
                    }
                }
                return csCodAttiv;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        //--------------------------------------------
        // Calcola il codice di attivazione
        // \param csSerial Seriale
        //
        // \return Codice Calcolato
        //--------------------------------------------
        public string LicCalcCode(string csSerial)
        {
            try
            {
                string csCodAttiv = string.Empty;
                string strSerial = QT_GetSerial();
                strSerial = strSerial.Replace(SEPARATOR_CHAR, "");

                // Calcola il codice
                csCodAttiv = "A509R|" + csSerial + "|" + strSerial + "|" + m_csCodeProduct;
                if (CheckSentinelKey && LicUtility.AnlSentinelKey.ExistKey() == 0)
                {
                    string csSerialKey = string.Empty;
                    IntPtr pIntPtr = IntPtr.Zero;
                    if (LicUtility.AnlSentinelKey.GetKeyId(ref pIntPtr) == 0)
                    {
                        return string.Empty;
                    }
                    else
                    {
                        csSerialKey = Marshal.PtrToStringAnsi(pIntPtr);
                        strSerial = QT_GetSerial();
                        strSerial = strSerial.Replace(SEPARATOR_CHAR, "");
                        csCodAttiv = "B509R|" + csSerial + "|" + strSerial + "|" + csSerialKey + "|" + m_csCodeProduct;
                    }
                }
                return csCodAttiv;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        //--------------------------------------------
        // Parse Error Status
        //
        //--------------------------------------------
        private void ParseErrorStatus(string csError, ref string csOutMsg)
        {
            try
            { 
                // Empty text, or text without a hyphen, cannot hold a status field, so a generic
                // connectivity message is given instead.
                if (string.IsNullOrEmpty(csError))
                {
                    csOutMsg = "Errore non definito. Assicurarsi di essere collegati ad internet";
                    return;
                }
                if (!csError.Contains(SEPARATOR_CHAR))
                {
                    csOutMsg = "Errore non definito. Assicurarsi di essere collegati ad internet";
                    return;
                }

                string csErrorCode = String.Empty;
                // The numeric status is the third hyphen-separated field. OnRequestCodeCalc
                // prefixes ERROR-, so a reply E-12 becomes ERROR-E-12 and field 2 is 12. With
                // fewer than three fields csErrorCode stays empty, and Convert.ToInt32 throws
                // FormatException, as it also does for text that is not a number.
                AfxExtractSubString(ref csErrorCode, csError, 2, '-');
                switch (Convert.ToInt32(csErrorCode))
                {
                    case (int)LicUtility.LicService.eStatus.NO_ERROR:
                        csOutMsg = Lang.Lang.LBL_ACTIVATION_COMPLETED;
                        break;
                    case (int)LicUtility.LicService.eStatus.ACTIVATION_NOT_FOUND:
                        csOutMsg = Lang.Lang.LBL_ACTIVATION_NOT_FOUND;
                        break;
                    case (int)LicUtility.LicService.eStatus.NO_ONLINE:
                        csOutMsg = Lang.Lang.LBL_IMPOSSIBLE_GET;
                        break;
                    case (int)LicUtility.LicService.eStatus.PARAMETERS_INCORRECT:
                        csOutMsg = Lang.Lang.LBL_INCORRECT_PARAM;
                        break;
                    case (int)LicUtility.LicService.eStatus.NO_AVAILABLE:
                        csOutMsg = Lang.Lang.LBL_NO_AVAILABLE;
                        break;
                    case (int)LicUtility.LicService.eStatus.ERROR_CALC_LICENSE:
                        csOutMsg = Lang.Lang.LBL_ERROR_CALC_LICENSE;
                        break;
                    case (int)LicUtility.LicService.eStatus.ERROR_SAVE_LICENSE:
                        csOutMsg = Lang.Lang.LBL_ERROR_SAVE_LICENSE;
                        break;
                    case (int)LicUtility.LicService.eStatus.ERROR_SAVE_FIELDS:
                        csOutMsg = Lang.Lang.LBL_ERROR_SAVE_FIELDS;
                        break;
                    case ((int)LicUtility.LicService.eStatus.PRODUCT_AVAILABLE):
                        csOutMsg = Lang.Lang.LBL_PRODUCT_AVAILABLE;
                        break;
                    case ((int)LicUtility.LicService.eStatus.NO_TRANSFER):
                        csOutMsg = Lang.Lang.LBL_NO_TRANSFER;
                        break;
                    case ((int)LicUtility.LicService.eStatus.IMPOSSIBLE_VERIFY):
                        csOutMsg = Lang.Lang.LBL_IMPOSSIBLE_VERIFY;
                        break;
                    case ((int)LicUtility.LicService.eStatus.IMPOSSIBLE_DEACTIVATE):
                        csOutMsg = Lang.Lang.LBL_IMPOSSIBLE_DEATIVATE;
                        break;
                    case ((int)LicUtility.LicService.eStatus.INVALID_LIC_CODE):
                        csOutMsg = Lang.Lang.LBL_INVALID_LIC_CODE;
                        break;
                    case ((int)LicUtility.LicService.eStatus.ALREADY_DEACTIVATED):
                        csOutMsg = Lang.Lang.LBL_IMPOSSIBLE_DEATIVATE;
                        break;
                    case ((int)LicUtility.LicService.eStatus.ALREADY_ACTIVATED):
                        csOutMsg = Lang.Lang.LBL_ALREADY_ACTIVATED;
                        break;
                    case ((int)LicUtility.LicService.eStatus.INVALID_PARAMETER):
                        csOutMsg = Lang.Lang.LBL_INVALID_PARAM;
                        break;
                    case ((int)LicUtility.LicService.eStatus.EXISTENT_DEMO):
                        csOutMsg = Lang.Lang.LBL_EXISTENT_DEMO;
                        break;
                    // An unknown code leaves csOutMsg as the caller set it, which in both callers
                    // is the raw error text.
                    default:
                        break;
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        private bool AfxExtractSubString(ref string csTemp, string csValue, int nPos, char cChar)
        {
            try
            {
                // Returns false and leaves csTemp unchanged when there are fewer than nPos + 1
                // fields; for example, a-b with nPos 2 gives false. Empty fields count, so a--b
                // has an empty field 1.
                string[] arrResult = csValue.Split(cChar);
                if (arrResult.Length <= nPos)
                {
                    return false;
                }
                csTemp = arrResult[nPos];
            }
            catch (Exception e)
            {
                throw e;
            }
            return true;
        }

        //------------------------------------------------
        // Processa il codice passato
        // \param csSeriale Seriale
        // \param csResult Codice di attivazione che si intende processare
        // \param csMsgOut Messaggio di risposta
        // \param csResult    Codice di attivazione
        //
        //------------------------------------------------
        public bool OnProcessCodeCalc(string csSerial, string csResult, ref string csMsgOut)
        {
            try
            {
                //Verifico se il seriale è null
                csSerial = csSerial.TrimEnd();
                // Only trailing whitespace is trimmed. An empty serial returns false without
                // setting csMsgOut, and a null serial throws NullReferenceException from TrimEnd,
                // which the catch rethrows.
                if (string.IsNullOrEmpty(csSerial))
                {
                    return false;
                }

                bool bRes = false;
                string csCodAttiv = string.Empty;
                string strCrcCode = string.Empty;
                string csTemp = string.Empty;
                string strCrcMyCode = string.Empty;

                // This is the expected activation string for this machine. Its CRC must equal the
                // leading field of csResult.
                csCodAttiv = LicCalcCode(csSerial);

                //Calcolo il CRC del codice attivazione Melbelix se non vale per il codice uomo
                ushort wCrc = 0;
                //Verifico se il CRC è corretto
                AfxExtractSubString(ref strCrcMyCode, csResult, 0, '-');
                // The code is split as myCrc-d0-...-d6-dataCrc. The leading field goes with its
                // hyphen, then field 7 of the remainder goes with the hyphen before it. For
                // 1A2B-d0-d1-d2-d3-d4-d5-d6-9C3D this leaves strCrcMyCode 1A2B, strCrcCode 9C3D
                // and csResult d0-d1-d2-d3-d4-d5-d6.
                csResult = csResult.Replace(strCrcMyCode + "-", "");
                AfxExtractSubString(ref strCrcCode, csResult, CUR_FIELD, '-');
                csResult = csResult.Replace("-" + strCrcCode, "");

                // The first check requires the data fields to hash to the trailing CRC, formatted
                // as four uppercase hex digits. So 0x9C3D must appear as 9C3D, and 9c3d fails. A
                // missing trailing field leaves strCrcCode empty, which is rejected.
                if (AnlLicServiceWrapper.AnlCalcCrc(csResult, ref wCrc) == 1)
                {
                    if (string.Format("{0:X4}", wCrc) == strCrcCode &&
                        !string.IsNullOrEmpty(strCrcCode))
                    {
                        csMsgOut = csResult;
                        bRes = true;
                    }
                }

                //Verifico se la prosecuzione del metodo va eseguita
                if (bRes == false)
                {
                    csMsgOut = Lang.Lang.LBL_INPUT_INVALID_CODE;
                    return false;
                }

                // The second check binds the code to this machine: the CRC of the string from
                // LicCalcCode must equal the leading field. wCrc is reused, and on a match
                // csMsgOut holds the data fields without either CRC.
                if (AnlLicServiceWrapper.AnlCalcCrc(csCodAttiv, ref wCrc) == 1)
                {
                    csTemp = string.Empty;
                    if (string.Format("{0:X4}", wCrc) == strCrcMyCode &&
                        !string.IsNullOrEmpty(strCrcMyCode))
                    {
                        csMsgOut = csResult;
                        bRes = true;
                    }
                    else
                    {
                        bRes = false;
                    }
                }

                if (bRes == false)
                {
                    csMsgOut = Lang.Lang.LBL_INPUT_INVALID_CODE;
                    return false;
                }
                return bRes;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        //------------------------------------------------
        // Processa il codice passato
        // \param csSeriale Seriale
        // \param csResult Codice di attivazione che si intende processare
        // \param csMsgOut Messaggio di risposta
        // \param csResult    Codice di attivazione
        //
        //------------------------------------------------
        public bool OnProcessCodeCalcAttMan(string csSerial, string csResult, ref string csMsgOut)
        {
            try
            {
                //Verifico se il seriale è null
                csSerial = csSerial.TrimEnd();
                if (string.IsNullOrEmpty(csSerial))
                {
                    return false;
                }

                bool bRes = false;
                string csCodAttiv = string.Empty;
                string strCrcCode = string.Empty;
                string csTemp = string.Empty;
                string strCrcMyCode = string.Empty;

                // This method matches OnProcessCodeCalc except that the expected string comes from
                // LicCalcCodeMan. Its hardware-key form leaves out the volume serial, so with a
                // key present this check does not depend on the C: volume.
                csCodAttiv = LicCalcCodeMan(csSerial);

                //Calcolo il CRC del codice attivazione Melbelix se non vale per il codice uomo
                ushort wCrc = 0;
                //Verifico se il CRC è corretto
                AfxExtractSubString(ref strCrcMyCode, csResult, 0, '-');
                csResult = csResult.Replace(strCrcMyCode + "-", "");
                AfxExtractSubString(ref strCrcCode, csResult, CUR_FIELD, '-');
                csResult = csResult.Replace("-" + strCrcCode, "");

                if (AnlLicServiceWrapper.AnlCalcCrc(csResult, ref wCrc) == 1)
                {
                    if (string.Format("{0:X4}", wCrc) == strCrcCode &&
                        !string.IsNullOrEmpty(strCrcCode))
                    {
                        csMsgOut = csResult;
                        bRes = true;
                    }
                }

                //Verifico se la prosecuzione del metodo va eseguita
                if (bRes == false)
                {
                    csMsgOut = Lang.Lang.LBL_INPUT_INVALID_CODE;
                    return false;
                }

                if (AnlLicServiceWrapper.AnlCalcCrc(csCodAttiv, ref wCrc) == 1)
                {
                    csTemp = string.Empty;
                    if (string.Format("{0:X4}", wCrc) == strCrcMyCode &&
                        !string.IsNullOrEmpty(strCrcMyCode))
                    {
                        csMsgOut = csResult;
                        bRes = true;
                    }
                    else
                    {
                        bRes = false;
                    }
                }

                if (bRes == false)
                {
                    csMsgOut = Lang.Lang.LBL_INPUT_INVALID_CODE;
                    return false;
                }
                return bRes;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        //------------------------------------------------
        // Processa il codice passato
        // \param csParam Parametri richiesti
        // \param csSerial Seriale
        // \param csResult Codice di attivazione che si intende processare
        // \param csMsgOut Messaggio di risposta
        // \param csResult    Codice di attivazione
        //
        //------------------------------------------------
        public bool OnRequestCodeCalc(string csParam, string csSerial,
            string csCommand, ref string csMsgOut)
        {
            try
            {
                //Verifico se il seriale è null
                csSerial = csSerial.TrimEnd();
                if (string.IsNullOrEmpty(csSerial))
                {
                    return false;
                }
                bool bRes = false;

                string csCodAttiv = string.Empty;
                string csResult = string.Empty;
                string csTemp = string.Empty;
                string csCrcCode = string.Empty;
                string strCrcMyCode = string.Empty;
                // csCommand is both the command sent to the remote service and the string whose
                // CRC is computed in the last step.
                csCodAttiv = csCommand;
                ushort wCrc = 0;
                long bStatus = 0;
                
                // ExecuteCommand returns 0 on success. Any other result prefixes the reply with
                // ERROR- so that ParseErrorStatus finds the status in field 2.
                if (new LicUtility.LicRemoteService().ExecuteCommand(csCodAttiv, csParam, ref csResult) != 0)
                {
                    bStatus = 0;
                    csResult = "ERROR-" + csResult; 

                }
                else
                {
                    bStatus = 1;
                }

                string csResultTemp = csResult;
                // A successful reply is split and CRC-checked the same way as a typed code in
                // OnProcessCodeCalc. On a match csMsgOut gets the whole reply, with both CRC
                // fields.
                if (bStatus == 1)
                {
                    //Estralle il CRC del setting
                    csResult = csResultTemp;
                    AfxExtractSubString(ref strCrcMyCode, csResult, 0, '-');
                    csResult = csResult.Replace(strCrcMyCode + "-", "");
                    AfxExtractSubString(ref csCrcCode, csResult, CUR_FIELD, '-');
                    csResult = csResult.Replace("-" + csCrcCode, "");
                    bStatus = AnlLicServiceWrapper.AnlCalcCrc(csResult, ref wCrc);
                    if (bStatus == 1)
                    {
                        if (string.Format("{0:X4}", wCrc) == csCrcCode &&
                            !string.IsNullOrEmpty(csCrcCode))
                        {
                            csMsgOut = csResultTemp;
                            bRes = true;
                        }
                    }
                }
                else
                {
                    // The raw reply is preset, so the default case of ParseErrorStatus leaves it
                    // visible to the caller.
                    csMsgOut = csResultTemp;
                    //L'errore deve essere elaborato
                    ParseErrorStatus(csResultTemp, ref csMsgOut);
                    return false;
                }
                if (bRes == false)
                {
                    csMsgOut = "Codice non valido";
                    return false;
                }
                //Calcolo il CRC del codice attivazione Melbelix se non vale per il codice uomo
                bStatus = AnlLicServiceWrapper.AnlCalcCrc(csCodAttiv, ref wCrc);
                if (bStatus == 1)
                {
                    csTemp = string.Empty;
                    if (string.Format("0:X4", wCrc) == csCrcCode &&
                        !string.IsNullOrEmpty(csCrcCode))
                    {
                        bRes = true;
                    }
                }
                else
                {
                    csMsgOut = Lang.Lang.LBL_INPUT_INVALID_CODE;
                    return false;
                }
                return bRes;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        //-------------------------------------------------
        // Precessat il ritrasferimento della licenza
        // \param csSeriale Seriale
        // \param csMsgOut Messaggio di errore
        //
        // \return esito dell'operazione
        //-------------------------------------------------
        public bool OnTransferCodeCalc(string csSerial, ref string csMsgOut)
        {
            try
            {
                csSerial = csSerial.TrimEnd();
                if (string.IsNullOrEmpty(csSerial))
                {
                    return false;
                }
                bool bRes = false;

                string csCodAttiv = string.Empty;
                string csCrcCodeMy = string.Empty;
                ushort wCrc = 0;

                // This is the command identifier passed to AnlExecuteCommand for the transfer
                // request.
                string csCurMethod = "4000";

                csCodAttiv = LicCalcCode(csSerial);
                IntPtr resultPtr = IntPtr.Zero;

                // The service receives the local activation string with its CRC appended as one
                // more pipe field, for example A509R|ABC123|305419896|P01|1A2B. If the CRC cannot
                // be computed, the method throws an exception whose message ends in -3.
                if (AnlLicServiceWrapper.AnlCalcCrc(csCodAttiv, ref wCrc) == 1)
                {
                    // The CRC is formatted as four uppercase hex digits, the same form the
                    // verification methods compare against.
                    csCrcCodeMy = string.Format("{0:X4}", wCrc);
                }
                else
                {
                    throw new Exception(Lang.Lang.LBL_ACTIVATION_IMPOSSIBLE + "-3");
                }
                csCodAttiv = csCodAttiv + "|" + csCrcCodeMy;

                // AnlExecuteCommand returns 1 on success, and csMsgOut is then left unchanged.
                // Otherwise the reply pointer is read as ANSI text, preset into csMsgOut, and
                // mapped to a status message.
                if (AnlLicServiceWrapper.AnlExecuteCommand(csCurMethod, csCodAttiv, ref resultPtr) == 1)
                {
                    bRes = true;
                }
                else
                {
                    csMsgOut = Marshal.PtrToStringAnsi(resultPtr);
                    ParseErrorStatus(Marshal.PtrToStringAnsi(resultPtr), ref csMsgOut);
                    bRes = false;
                }
                return bRes;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Returns false only when the key under HKEY_CURRENT_USER is missing; missing values come
        /// back as empty strings. The activation code is read from QOut, the same value
        /// ChkDateInstall and IsLicScaduta read by its literal name.
        /// </summary>
        public bool ReadProgramRegistryKey(string csRegProgram, out string csSeriale,
            out string csCodAttivazione)
        {
            // Imposto di default tutte le stringhe
            csSeriale = string.Empty;
            csCodAttivazione = string.Empty;
            try
            {
                Microsoft.Win32.RegistryKey hKeyProgram;
                // Se la chiave non esiste restituisco false
                hKeyProgram = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(csRegProgram, false);
                if (hKeyProgram == null)
                {
                    return false;
                }

                csSeriale = Convert.ToString(hKeyProgram.GetValue(
                                AnlCommonDef.KEY_CODE_SERIAL, string.Empty));
                csCodAttivazione = Convert.ToString(hKeyProgram.GetValue(
                                AnlCommonDef.KEY_QOUT, string.Empty));
            }
            catch (Exception e)
            {
                throw e;
            }
            return true;
        }

        /// <summary>
        /// Reads the cached hardware-key triple that WriteLocalRegisytryHardKey writes. A missing
        /// key or missing values are handled the same way as in ReadProgramRegistryKey.
        /// </summary>
        public bool ReadProgramRegistryHardKey(string csRegProgram, out string csSeriale
            , out string csCodeProduct, out string csIdHrdKey)
        {
            // Imposto di default tutte le stringhe
            csSeriale = string.Empty;
            csCodeProduct = string.Empty;
            csIdHrdKey = string.Empty;
            try
            {
                Microsoft.Win32.RegistryKey hKeyProgram;
                // Se la chiave non esiste restituisco false
                hKeyProgram = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(csRegProgram, false);
                if (hKeyProgram == null)
                {
                    return false;
                }
                csSeriale = Convert.ToString(hKeyProgram.GetValue(
                                AnlCommonDef.KEY_CODE_SERIAL, string.Empty));
                csCodeProduct = Convert.ToString(hKeyProgram.GetValue(
                                AnlCommonDef.KEY_PRODUCT_CODE_FOR_HRD_KEY, string.Empty));
                csIdHrdKey = Convert.ToString(hKeyProgram.GetValue(
                                AnlCommonDef.KEY_HRD_KEY, string.Empty));
            }
            catch (Exception e)
            {
                throw e;
            }
            return true;
        }

        /// <summary>
        /// Writes today's OLE Automation day number to ValueB and the state to ValueC of an
        /// existing first-install key. If the key is missing it writes nothing and returns false.
        /// DateTime.Today has no time part, so the stored value is a whole day count.
        /// </summary>
        private bool SetValueRegChkDate(string csRegFirstInstall, cTypeActivate cValue)
        {
            try
            {
                //Estraggo la chiave di registro
                Microsoft.Win32.RegistryKey regKey = null;
                regKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(csRegFirstInstall,
                    true);
                if (regKey == null)
                {
                    return false;
                }

                long dwResult;
                dwResult = Convert.ToInt64(DateTime.Today.ToOADate());
                regKey.SetValue("ValueB",dwResult);
                regKey.SetValue("ValueC", Convert.ToInt64(cValue));
                regKey.Close();
            }
            catch (Exception e)
            {
                throw e;
            }
            return true;
        }
        // Legge il registro dei valori di controllo
        private bool InitKeysRegFirstInstall(string csRegFirstInstall)
        {
            try
            {
                Microsoft.Win32.RegistryKey regKey = null;
                regKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(
                            csRegFirstInstall, true);
                // Only a missing key is set up, and an existing key is left as it is, so ValueA
                // keeps the first-install day. A new key gets ValueA and ValueB set to today.
                // SetValueRegChkDate then writes ValueB again and sets ValueC to FirstAvvio (0),
                // in place of the default 1 that ChkDateInstall would read.
                if (regKey == null)
                {
                    regKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(csRegFirstInstall);
                    long dwResult;
                    dwResult = Convert.ToInt64(DateTime.Today.ToOADate());
                    
                    regKey.SetValue("ValueA", dwResult);
                    regKey.SetValue("ValueB", dwResult);
                    if (!SetValueRegChkDate(csRegFirstInstall, cTypeActivate.FirstAvvio))
                    {
                        return false;
                    }
                    regKey.Close();
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            return true;
        }

        /// <summary>
        /// Splits a stored code on hyphens and requires exactly MAX_LEN_CODSPLIT (9) fields. Field
        /// 3 is read as the expiry, compared elsewhere with OLE Automation day numbers, where 0
        /// means unlimited. Any parse failure returns false with nDataScad set to 0.
        /// </summary>
        public bool GetDataScadFromCodice(string csLic, out long nDataScad)
        {
            nDataScad = 0;
            if (string.IsNullOrEmpty(csLic))
            {
                return false;
            }
            try
            {
                string[] s = csLic.Split(Convert.ToChar(SEPARATOR_CHAR));
                if (s.Length != MAX_LEN_CODSPLIT)
                {
                    return false;
                }
                nDataScad = Convert.ToInt64(s[3]);
            }
            catch { return false; }
            return true;
        }

        //--------------------------------------------
        // Ritorna se un prodotto è demo o full
        // \param  csRegProgram.c_str(),bDemo
        //
        // \return true se è demo false se full
        //--------------------------------------------
        public bool IsDemo(string csRegProgram, string csRegFirstInstall)
        {
            try
            {
                string csCodAttiv = string.Empty;
                string csSeriale = string.Empty;
                // A missing program key, or a code that is not nine numeric-expiry fields, throws
                // instead of returning a result.
                if (!ReadProgramRegistryKey(csRegProgram, out csSeriale, out csCodAttiv))
                {
                    throw new Exception("Error read activation code");
                }
                long nDataScad = -1;
                if (!GetDataScadFromCodice(csCodAttiv, out nDataScad))
                {
                    throw new Exception("Error read activation date");
                }

                // Any nonzero expiry counts as demo, even one already passed; only 0 means full.
                bool nReturn = true;
                if (nDataScad == 0)
                {
                    nReturn = false;
                }
                return nReturn;
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        //--------------------------------------------
        // Controlla la data di installazione
        //
        //--------------------------------------------
        public bool ChkDateInstall(string csRegFirstInstall, string csRegProgram)
        {
            Microsoft.Win32.RegistryKey hKey = null;
            long dwLastDate = 0; long dwCurrVal = 0;
            try
            {
                // Creates the first-install key on first use, so the state checks below find it
                // even on a fresh install.
                if (!InitKeysRegFirstInstall(csRegFirstInstall)) return false;

                //Controllo la validità del codice seriale inserito
                hKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(csRegProgram);
                string csCodeOut = null;
                // An empty stored code fails the check, and so does a missing program key.
                if (hKey != null)
                {
                    csCodeOut = (string)hKey.GetValue("QOut", string.Empty);
                    if (string.IsNullOrEmpty(csCodeOut.Trim()))
                    {
                        return false;
                    }
                    hKey.Close();
                }

                //Verifichiamo se la chiave esiste
                if (hKey == null)
                {
                    return false;
                }
                long nGetDataScad = 0;
                //Valutiamo la scadenza
                if (!GetDataScadFromCodice(csCodeOut, out nGetDataScad))
                {
                    return true;
                }
                if (nGetDataScad == 0)//Illimitato
                {
                    return true;
                }
                hKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(csRegFirstInstall, true);
                if (hKey == null)
                {
                    return false;
                }

                long dwAccesses, dwBlocked;
                dwAccesses = Convert.ToInt64(hKey.GetValue("ValueA", 0));
                dwLastDate = Convert.ToInt64(hKey.GetValue("ValueB", 0));
                // A missing ValueC reads as 1 (Blocca), so a key without a state refuses the
                // license.
                dwBlocked = Convert.ToInt64(hKey.GetValue("ValueC", 1));
                if (dwBlocked == (int)cTypeActivate.Blocca)
                {
                    return false;
                }
                if (dwBlocked == (int)cTypeActivate.Illimitato1)
                {
                    return true;
                }
                if (dwBlocked == (int)cTypeActivate.FirstAvvio ||
                    dwBlocked == (int)cTypeActivate.Temporanea)
                {
                    //Ottenere informazioni sull'ora corrente
                    long result = Convert.ToInt64(DateTime.Today.ToOADate());
                    dwCurrVal = result;
                    //File per la gestione dei blocchi... disabilitata la possibilità di andare
                    //indietro con il pc nel tempo
                    if (dwCurrVal < dwLastDate)
                    {
                        SetValueRegChkDate(csRegFirstInstall, cTypeActivate.Blocca);
                        return false;
                    }
                    hKey.SetValue("ValueB", dwCurrVal);
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            return true;
        }

        //--------------------------------------------
        // Controlla se la licenza è scaduta
        // \param csRegFirstInstall    Chiave di registro prima installaz
        // \param csRegProgram         Chiave programma
        //
        //--------------------------------------------
        public bool IsLicScaduta(string csRegFirstInstall, string csRegProgram)
        {
            string csCodAttiv = string.Empty;
            try
            {
                Microsoft.Win32.RegistryKey regKey = null;
                //Verifichiamo se la data di scadenza c'è
                regKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(csRegProgram);
                // Returns true when the license is expired or unusable: a missing key, an empty
                // QOut, or a code that GetDataScadFromCodice rejects.
                if (regKey != null)
                {
                    csCodAttiv = (string)regKey.GetValue("QOut", string.Empty);
                    if (string.IsNullOrEmpty(csCodAttiv.Trim()))
                    {
                        return true;
                    }
                    regKey.Close();
                }
                if (regKey == null)
                {
                    return true;
                }
                long nDataScad = 0;
                if (!GetDataScadFromCodice(csCodAttiv, out nDataScad))
                {
                    return true;
                }
                // An unlimited code records Illimitato1 (-1), so ChkDateInstall skips later date
                // checks. If that write fails because the first-install key is missing, the
                // license counts as expired.
                if (nDataScad == 0)
                {
                    if (!SetValueRegChkDate(csRegFirstInstall, cTypeActivate.Illimitato1))
                    {
                        return true;
                    }
                    return false;
                }
                // DateTime.Now includes the time of day, so a code expires at the start of its
                // expiry day: with expiry 45000, the value 45000.25 is already expired. This
                // branch records Temporanea (2), which keeps the rollback check active.
                if (DateTime.Now.ToOADate() >= nDataScad)
                {
                    SetValueRegChkDate(csRegFirstInstall, cTypeActivate.Temporanea);
                    return true;
                }
                // A license that has not expired records Temporanea and returns false, unless the
                // write fails, which counts as expired.
                if (!SetValueRegChkDate(csRegFirstInstall, cTypeActivate.Temporanea))
                {
                    return true;
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            return false;
        }
        
        //-------------------------------------------------
        // Ritorna se il prodotto è attivato
        // \param csRegFirstInstall Chiave di prima installazione
        // \param csRegProgram      Chiave del programma
        //
        //-------------------------------------------------
        public bool IsEnabled(string csRegFirstInstall, string csRegProgram)
        {
            //INTERAZIONE: COntrollo la data di installazione
            if (!ChkDateInstall(csRegFirstInstall, csRegProgram))
            {
                return false; //esci
            }
            //INTERAZIONE: Controllo se la data di scadenza è passata
            if (IsLicScaduta(csRegFirstInstall, csRegProgram))
            {
                return false; //esci
            }
            // The order matters. ChkDateInstall creates the first-install key that IsLicScaduta
            // writes to, and both run before the CRC check. So a code that matches the machine is
            // still refused after a rollback or an expiry.
            string csCode = string.Empty; 
            string csSerial;
            //Controlliamo se esiste una chiave seriale... (check rimosso abb. a e.)
            if (!ReadProgramRegistryKey(csRegProgram, out csSerial, out csCode))
            {
                return false; //esci
            }

            //Eseguiamo il controllo sulla validità del codice di attivazione
            string csMsgOut = string.Empty;
            // The stored serial and code must pass the same two CRC checks as a freshly typed
            // code; the message is discarded.
            if (OnProcessCodeCalc(csSerial, csCode, ref csMsgOut))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Reperisce il seriale da registro se non trovato ritorna una stringa vuota
        /// </summary>
        /// <returns>Seriale</returns>
        public string GetSerialByRegistro()
        {
            Microsoft.Win32.RegistryKey hKeyProgram = null;
            try
            {
                // Se la chiave non esiste restituisco una stringa vuota
                hKeyProgram = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(
                    AnlCommonDef.ANLIC_KEY, false);
                // Reads QSerial from the fixed ANLIC_KEY path rather than from a key passed in.
                // The finally block closes the key on every path.
                if (hKeyProgram == null)
                {
                    return string.Empty;
                }

                return Convert.ToString(hKeyProgram.GetValue(
                    AnlCommonDef.KEY_CODE_SERIAL, string.Empty));
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                if (hKeyProgram != null)
                {
                    hKeyProgram.Close();
                }
            }
        }

        public bool IsHardwareKeyActive(string csRegFirstInstall, string csRegProgram)
        {
            string csIdHrdKey = string.Empty;
            string csHrdKey = string.Empty;
            string csSerial = string.Empty;
            try
            {
                // Both explicit throws, and any exception from the hardware-key calls, lead to the
                // catch below. It falls back to the cached values and then to the full IsEnabled
                // check.
                if (!LicUtility.AnlSentinelKey.RetrieveIdHrdKey(ref csHrdKey, ref csIdHrdKey))
                {
                    throw new Exception("Custom Error: RetrieveIdHrdKey");
                }

                csSerial = GetSerialByRegistro();
                if (string.IsNullOrEmpty(csSerial))
                {
                    throw new Exception(Lang.Lang.LBL_INCORRECT_SERIAL);
                }

                bool blnHardwareKeyActive = LicUtility.AnlSentinelKey.IsHardwareKeyActive(
                    csSerial, m_csCodeProduct, csHrdKey);

                // A successful check caches the serial, the product code and the key id, so
                // IsEnabledLocalHrdKey can accept them later.
                if (blnHardwareKeyActive)
                {
                    WriteLocalRegisytryHardKey(csRegProgram, csSerial, m_csCodeProduct, csHrdKey);
                }

                return blnHardwareKeyActive;
            }
            catch
            {
                bool blnIsValidActivationRegistry = false;
                // The cached values are tried only when hardware-key checking is on and a key is
                // present. csSerial and csHrdKey hold whatever was obtained before the failure and
                // may still be empty.
                if (CheckSentinelKey && LicUtility.AnlSentinelKey.ExistKey() == 0)
                    blnIsValidActivationRegistry = IsEnabledLocalHrdKey(csSerial, csRegProgram, m_csCodeProduct, csHrdKey);
                
                // The full IsEnabled check is the last step, so a machine activated by code still
                // passes when the hardware-key path fails.
                if(blnIsValidActivationRegistry == false)
                    blnIsValidActivationRegistry = IsEnabled(csRegFirstInstall, csRegProgram);

                return blnIsValidActivationRegistry;
            }
        }

        /// <summary>
        /// Creates the program key when it is absent, overwrites the three cached values, and
        /// closes the key in finally on every path.
        /// </summary>
        private void WriteLocalRegisytryHardKey(string csRegProgram, string csSerial, string csCodeProduct, string csHrdKey)
        {
            Microsoft.Win32.RegistryKey hKeyProgram = null;
            try
            {
                hKeyProgram = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(csRegProgram, true);
                if (hKeyProgram == null)
                {
                    hKeyProgram = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(csRegProgram);
                }
                hKeyProgram.SetValue(AnlCommonDef.KEY_CODE_SERIAL, csSerial);
                hKeyProgram.SetValue(AnlCommonDef.KEY_PRODUCT_CODE_FOR_HRD_KEY, csCodeProduct);
                hKeyProgram.SetValue(AnlCommonDef.KEY_HRD_KEY, csHrdKey);
                return;

            }
            catch
            {
                throw;
            }
            finally
            {
                if (hKeyProgram != null)
                {
                    hKeyProgram.Close();
                }
            }
        }

        public bool IsEnabledLocalHrdKey(string csSerial, string csRegProgram, string csCodeProduct, string csHrdKey)
        {
            string csSerialOut, csCodeProductOut, csHrdKeyOut;
            if (!ReadProgramRegistryHardKey(csRegProgram, out csSerialOut, out csCodeProductOut, out csHrdKeyOut))
            {
                return false;
            }
            // All three values must match exactly, compared ordinally and case-sensitively. A
            // missing key returns false.
            if (csSerial == csSerialOut && csCodeProductOut == csCodeProduct && csHrdKeyOut == csHrdKey)
            {
                return true;
            }
            return false;
        }
    }
}
