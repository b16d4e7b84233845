/*
 * Runs a Windows Forms license activation dialog. The user enters a serial, then starts internet
 * activation, demo activation, manual activation by exchanging codes, or a license transfer; each
 * goes through AnlLicServiceSupp and stores QSerial and QOut values under HKEY_CURRENT_USER. The
 * internet and demo buttons both pass a command string to OnRequestActivation, which checks the
 * serial with MapService and then calls RequestWithSerial or, for an unknown or empty serial when
 * demo without serial is allowed, RequestDemoWithoutSerial. A successful activation writes the
 * program key, passes CheckDateActivation, sets m_bValid and closes the form, and BValid gives
 * that outcome to the caller. On load the form fills in the serial from the registry and shows a
 * licensed or demo-expiry label.
 */
using ActivationKeyCode.Event;
using ActivationKeyCode.Lang;
using LicUtility;
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;

namespace ActivationKeyCode
{
    public partial class ActivationFrm : Form
    {
        /// <summary>
        /// Raised from the finally block of RequestWithSerial, carrying m_bValid, so subscribers
        /// are told even when that method failed or threw.
        /// </summary>
        public event SoftwareActivationEventArgs.SoftwareActivationEventHandler OnSoftwareActivationCompleted;
        /// <summary>
        /// Raised from the finally block of m_cTrasfLic_Click with the transfer result, including
        /// the false result of an early return for an empty serial.
        /// </summary>
        public event TransferActivationEventArgs.TransferActivationEventHandler OnTransferActivationCompleted;

        #region MY PROPERTIES

        /// <summary>
        /// When true, RequestWithSerial and RequestDemoWithoutSerial don't show the message
        /// returned by a failed OnRequestCodeCalc; they only reveal the manual activation button.
        /// </summary>
        public bool SilentServiceResult
        {
            get { return m_bSilentServiceResult; }
            set { m_bSilentServiceResult = value; }
        }
        /// <summary>
        /// Decides whether the internet button checks AnlSentinelKey when it picks its command
        /// code. The value is also passed to every AnlLicServiceSupp this form creates.
        /// </summary>
        public bool CheckSentinelKey
        {
            get { return m_bCheckSentinelKey; }
            set { m_bCheckSentinelKey = value; }
        }
        /// <summary>
        /// Registry path under HKEY_CURRENT_USER that is passed as the first-install argument to
        /// the AnlLicServiceSupp date, expiry and enabled checks.
        /// </summary>
        public String RegFirstInstall
        {
            get { return m_csRegFirstInstall; }
            set { m_csRegFirstInstall = value; }
        }
        /// <summary>
        /// Registry path under HKEY_CURRENT_USER of the per-program key. Successful activations
        /// write QSerial and QOut into it, and ActivationFrm_Load reads QOut from it.
        /// </summary>
        public String RegProgram
        {
            get { return m_csRegProgram; }
            set { m_csRegProgram = value; }
        }
        public String ProgramName
        {
            get { return m_csProgramName; }
            set { m_csProgramName = value; }
        }
        /// <summary>
        /// Product code passed to each AnlLicServiceSupp constructor.
        /// </summary>
        public String CodProd
        {
            get { return m_csCodProd; }
            set { m_csCodProd = value; }
        }
        /// <summary>
        /// Outcome flag for the caller. It is cleared at the start of each request and by the close
        /// button, and set to true after a successful activation.
        /// </summary>
        public bool BValid
        {
            get { return m_bValid; }
            set { m_bValid = value; }
        }
        /// <summary>
        /// Holds the command code last chosen by the internet button. Nothing else in this class
        /// assigns it.
        /// </summary>
        public String Cmd
        {
            get { return m_csCmd; }
            set { m_csCmd = value; }
        }
        #endregion
        #region MY VAR
        bool m_bCheckSentinelKey = false;
        bool m_bSilentServiceResult = false;
        string m_csRegProgram = string.Empty;
        string m_csRegFirstInstall = string.Empty;
        string m_csCodProd = string.Empty;
        string m_csProgramName = string.Empty;
        bool m_bValid;
        /// <summary>
        /// Set only by the constructor. OnRequestActivation reads it to send the demo command down
        /// the serial-less path.
        /// </summary>
        bool m_bAllowDemoWithoutSerial = false;
        string m_csCmd = string.Empty;
        #endregion

        #region METODO COSTRUTTORE

        /// <summary>
        /// Controls must exist before their texts and visibility are set, so InitializeComponent
        /// runs before UI_SetLanguage and the demo button logic. The demo button is shown only when
        /// bEnableDemo is true and AnlLicServiceSupp.IsEnabled reports false for the two registry
        /// paths. The manual request panel and manual button always start hidden.
        /// </summary>
        public ActivationFrm(string csCodProd, string csProgramName, string csRegFirstInstall, string csRegKeyProgram, bool bEnableDemo, bool bAllowDemoWithoutSerial, bool bCheckSentinelKey)
        {

            m_bCheckSentinelKey = bCheckSentinelKey;
            m_csCodProd = csCodProd;
            m_csProgramName = csProgramName;
            m_csRegProgram = csRegKeyProgram;
            m_csRegFirstInstall = csRegFirstInstall;
            m_bAllowDemoWithoutSerial = bAllowDemoWithoutSerial;
            
            InitializeComponent();
            UI_SetLanguage();
            SetLabelProgramName(csProgramName);
            m_cBtnDemo.Visible = false;

            if (bEnableDemo && !new AnlLicServiceSupp(m_csCodProd, bCheckSentinelKey).IsEnabled(csRegFirstInstall, csRegKeyProgram))
            {
                m_cBtnDemo.Visible = true;
            }
            SetVisibilityRichManual(false);
        }

        /// <summary>
        /// Public so a caller can change the header label after construction; the constructor sets
        /// it from csProgramName.
        /// </summary>
        public void SetLabelProgramName(string csProgramName)
        {
            m_cLblProgramName.Text = csProgramName;
        }
        /// <summary>
        /// Builds fresh CultureInfo objects from the current culture's name and assigns them to
        /// both thread cultures. It then fills every button and label text from Lang.Lang.
        /// </summary>
        private void UI_SetLanguage()
        {
            try
            {
                Thread.CurrentThread.CurrentCulture = new CultureInfo(CultureInfo.CurrentCulture.Name);
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(CultureInfo.CurrentCulture.Name);

                
                m_cLblHeader.Text = Lang.Lang.LBL_HEADER;
                m_cLblSerial.Text = Lang.Lang.LBL_SERIAL;
                m_cBtnAttInternet.Text = Lang.Lang.LBL_INTERNET_ACTIVATION;
                m_cLblCodRichiesta.Text = Lang.Lang.LBL_REQUEST_CODE;
                m_cLblCodAttivazione.Text = Lang.Lang.LBL_ACTIVATION_CODE;
                label4.Text = Lang.Lang.LBL_CONNECT_TO;
                label5.Text = Lang.Lang.LBL_GET_CODE;
                m_cTrasfLic.Text = Lang.Lang.LBL_TRANSFER_LICENSE;
                m_cBtnAttivManual.Text = Lang.Lang.LBL_MANUAL_ACTIVATION;
                m_cBtnClose.Text = Lang.Lang.LBL_EXIT;
                m_cBtnDemo.Text = Lang.Lang.LBL_ACT_DEMO;
                m_cLblHeaderAttivazione.Text = Lang.Lang.String1;

            }
            catch (Exception ex)
            {
                // Any failure while applying texts is rethrown, so it escapes from the
                // constructor.
                throw ex;
            }
        }
        private void m_cLKMyPage_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                Process.Start(m_cLKMyPage.Text);

            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        /// <summary>
        /// m_bValid is cleared before closing, so a caller reading BValid after this button sees
        /// false even if an earlier attempt had set it.
        /// </summary>
        private void m_cBtnClose_Click(object sender, EventArgs e)
        {
            m_bValid = false;
            Close();
        }
        /// <summary>
        /// Checks whether a subkey of HKEY_CURRENT_USER exists by opening it writable and closing
        /// it at once. A null result means the key is absent. A key that exists but cannot be
        /// opened for writing makes OpenSubKey throw, and the exception is rethrown instead of
        /// returning false.
        /// </summary>
        public bool ExistKeysRegistro(String csKey)
        {
            try
            {
                RegistryKey pKeyProgram = null;
                pKeyProgram = Registry.CurrentUser.OpenSubKey(csKey, true);

                if (pKeyProgram == null)
                {
                    return false;
                }
                else
                {
                    pKeyProgram.Close();
                }

            }

            catch (Exception ex)
            {

                throw ex;
            }

            return true;
        }

        #endregion
        #region METODI PRIVATI
        /// <summary>
        /// Shared entry for the internet and demo buttons. A serial counts as valid only when
        /// MapService.GetClienteBySeriale returns a client for it; a lookup exception shows an
        /// error and reveals the manual button.
        /// </summary>
        public void OnRequestActivation(string csCommand)
        {
            try
            {
                m_bValid = false;
                #region VERIFICO ESISTENZA SERIALE
                // Trimmed, so a serial made only of spaces is treated as empty and skips the
                // lookup.
                String serial = m_cTxtSeriale.Text.Trim();

                bool bSerialeEsistentePerQueltaApplicazione = false;

                if (!String.IsNullOrEmpty(serial))
                {
                    try
                    {
                        Cliente pCliente = MapService.GetClienteBySeriale(serial);
                        //Se il seriale è presente allora proseguo con l'attivazione di internet
                        if (pCliente != null)
                        {
                            bSerialeEsistentePerQueltaApplicazione = true;
                        }
                    }
                    catch (System.Exception)
                    {
                        MessageBox.Show(Lang.Lang.String2);
                        m_cTxtSeriale.Focus();
                        m_cBtnAttivManual.Visible = true;
                        return;
                    }
                }
                if (!bSerialeEsistentePerQueltaApplicazione)
                {


                    #region SE SONO IN DEMO SENZA SERIALE
                    // Only the demo code 5000 is redirected. For example, a demo click with an
                    // empty box and this flag set turns 5000 into 9000 and goes to
                    // RequestDemoWithoutSerial. The internet codes 1000 and 8000 with an unknown
                    // serial fall through to the incorrect-serial message.
                    if (m_bAllowDemoWithoutSerial)
                    {
                        if (csCommand == "5000")
                        {
                            csCommand = "9000";
                            RequestDemoWithoutSerial(csCommand);
                            return;
                        }
                    }
                    #endregion

                    MessageBox.Show(Lang.Lang.LBL_INCORRECT_SERIAL);
                    m_cTxtSeriale.Focus();
                    m_cBtnAttivManual.Visible = true;
                    return;
                }
                #endregion

                // The serial is always non-empty here, because an empty one never sets the
                // existence flag and returns above.
                if (!string.IsNullOrEmpty(serial))
                {
                    RequestWithSerial(serial, csCommand);
                }

                m_bValid = true;

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Activates without a user serial by using a generated per-user identifier stored under
        /// the CustomerGUID subkey. The identifier is created once and reused on later calls. After
        /// that it follows the same server request, registry write and date check as
        /// RequestWithSerial, but it raises no completion event.
        /// </summary>
        private void RequestDemoWithoutSerial(string csCommand)
        {
            RegistryKey pKeyCurrentVersion = null;
            RegistryKey pKeyProgram = null;
            RegistryKey pKeyCustomerGUID = null;
            string serial = string.Empty;
            try
            {
                #region VERIFICO SE ELISTE CHIAVE REGISTRY PER RECUPERARE SERIAL

                if (!ExistKeysRegistro(@"SOFTWARE\Melbelix Group\Serial\CurrentVersion\CustomerGUID"))
                {
                    #region CREO SERIALE COME GUID
                    // A new GUID's 36-character text with its four hyphens replaced by underscores
                    // becomes the identifier sent as the serial.
                    serial = Guid.NewGuid().ToString().Replace('-', '_');
                    #endregion
                    #region SCRIVO IN REGISTRY
                    pKeyCustomerGUID = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Melbelix Group\Serial\CurrentVersion\CustomerGUID");
                    pKeyCustomerGUID.SetValue("GUID", serial);
                    #endregion
                }
                else
                {
                    pKeyCustomerGUID = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Melbelix Group\Serial\CurrentVersion\CustomerGUID", false);
                    // The subkey may exist without a GUID value. The cast then yields null, which
                    // the empty check below catches.
                    serial = pKeyCustomerGUID.GetValue("GUID") as string;
                }
                #endregion

                if (string.IsNullOrEmpty(serial))
                {
                    MessageBox.Show(Lang.Lang.String3);
                    return;
                }
                AnlLicServiceSupp rLic = new AnlLicServiceSupp(m_csCodProd, m_bCheckSentinelKey);
                #region APRO CHIAIVE REGISTRY POI CHIAMO MIO SERVIZIO PER CALCOLO CODICE SU WEBSERVICE LICENZA E SALVO VALORE NELLA RISPETTIVA CHIAVE 
                if (!ExistKeysRegistro(@"SOFTWARE\Melbelix Group\Serial\CurrentVersion"))
                {
                    pKeyCurrentVersion = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Melbelix Group\Serial\CurrentVersion");
                }
                else
                {
                    pKeyCurrentVersion = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Melbelix Group\Serial\CurrentVersion", true);
                }
                #endregion
                #region CHIAMO IL WEBSERVICE
                string csSerialeLicCorrente = string.Empty;
                #region RECUPERO IL CODICE CALCOLATO
                string csCodiceLicenza = rLic.LicCalcCode(serial);
                #endregion
                // On success, csSerialeLicCorrente holds the value stored as QOut. On failure, the
                // same string is what gets shown to the user.
                if (rLic.OnRequestCodeCalc(csCodiceLicenza, serial, csCommand, ref csSerialeLicCorrente))
                {
                    #region APRO CHIAIVE REGISTRY E SALVO SERIALE E CODICE CALCOLATO E POI RICHIAMO CHK DATE
                    if (!ExistKeysRegistro(m_csRegProgram))
                    {
                        pKeyProgram = Registry.CurrentUser.CreateSubKey(m_csRegProgram);
                    }
                    else
                    {
                        pKeyProgram = Registry.CurrentUser.OpenSubKey(m_csRegProgram, true);
                    }

                    #region SALVO IL CODICE CLIENTE E SERIALE CLIENTE NEL REGISTRY
                    // Both values are written before CheckDateActivation, which is given the same
                    // program registry path.
                    pKeyProgram.SetValue("QSerial", serial);
                    pKeyProgram.SetValue("QOut", csSerialeLicCorrente);
                    #endregion

                    if (!CheckDateActivation())
                    {
                        MessageBox.Show(Lang.Lang.LBL_INVALID_CODE);
                        m_cBtnAttivManual.Visible = true;
                        return;
                    }

                    MessageBox.Show(Lang.Lang.LBL_SUCCESS_ACTIVE);

                    m_bValid = true;
                    Close();
                    #endregion
                }
                else
                {
                    #region MOSTRO IL MESSAGGIO DI ERRORE MA SOLO SE NON MI TROVO IN SILENT SERVICE
                    if (!m_bSilentServiceResult)
                    {
                        MessageBox.Show(csSerialeLicCorrente);
                    }
                    #endregion
                    m_cBtnAttivManual.Visible = true;
                }
                #endregion
                return;
            }
            catch (Exception ex)
            {
                // Any exception reveals both the manual request panel and the manual button, so
                // the user can switch to code exchange.
                MessageBox.Show(Lang.Lang.String4 + "\r\n" + ex.Message);
                SetVisibilityRichManual(true);
                return;
            }
            finally
            {
                // All three keys are closed here whatever path was taken; each may still be null
                // if the failure happened before it was opened.
                if (pKeyCurrentVersion != null)
                {
                    pKeyCurrentVersion.Close();
                }

                if (pKeyProgram != null)
                {
                    pKeyProgram.Close();
                }
                if (pKeyCustomerGUID != null)
                {
                    pKeyCustomerGUID.Close();
                }
            }
        }

        /// <summary>
        /// Runs the online activation for a serial already confirmed by OnRequestActivation.
        /// LicCalcCode produces a code from the serial, OnRequestCodeCalc sends it with the
        /// command, and on success the program key gets QSerial and QOut before the date check
        /// decides the outcome.
        /// </summary>
        private void RequestWithSerial(string csSeriale, string csCommand)
        {
            if (string.IsNullOrEmpty(csSeriale))
            {
                MessageBox.Show(Lang.Lang.LBL_INSERT_SERIAL);
                m_cTxtSeriale.Focus();
                return;
            }
            RegistryKey pKeyCurrentVersion = null;
            RegistryKey pKeyProgram = null;
            try
            {
                AnlLicServiceSupp rLic = new AnlLicServiceSupp(m_csCodProd, m_bCheckSentinelKey);
                #region APRO CHIAIVE REGISTRY POI CHIAMO MIO SERVIZIO PER CALCOLO CODICE SU WEBSERVICE LICENZA E SALVO VALORE NELLA RISPETTIVA CHIAVE 
                if (!this.ExistKeysRegistro(@"SOFTWARE\Melbelix Group\Serial\CurrentVersion"))
                {
                    pKeyCurrentVersion = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Melbelix Group\Serial\CurrentVersion");
                }
                else
                {
                    pKeyCurrentVersion = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Melbelix Group\Serial\CurrentVersion", true);
                }
                // The serial is stored under CurrentVersion before the server call, so
                // ActivationFrm_Load can show it again even if activation fails.
                pKeyCurrentVersion.SetValue("QSerial", csSeriale);
                #endregion
                #region CHIAMO IL WEBSERVICE
                string csSerialeLicCorrente = string.Empty;
                #region RECUPERO IL CODICE CALCOLATO
                string csCodiceLicenza = rLic.LicCalcCode(csSeriale);
                #endregion
                if (rLic.OnRequestCodeCalc(csCodiceLicenza, csSeriale, csCommand, ref csSerialeLicCorrente))
                {
                    #region APRO CHIAIVE REGISTRY E SALVO SERIALE E CODICE CALCOLATO E POI RICHIAMO CHK DATE
                    if (!ExistKeysRegistro(m_csRegProgram))
                    {
                        pKeyProgram = Registry.CurrentUser.CreateSubKey(m_csRegProgram);
                    }
                    else
                    {
                        pKeyProgram = Registry.CurrentUser.OpenSubKey(m_csRegProgram, true);
                    }

                    #region SALVO IL CODICE CLIENTE E SERIALE CLIENTE NEL REGISTRY
                    pKeyProgram.SetValue("QSerial", csSeriale);
                    pKeyProgram.SetValue("QOut", csSerialeLicCorrente);
                    #endregion

                    // A server success can still be refused here when the install dates or expiry
                    // checks fail. m_bValid then stays false and the form stays open.
                    if (!CheckDateActivation())
                    {
                        MessageBox.Show(Lang.Lang.LBL_INVALID_CODE);
                        m_cBtnAttivManual.Visible = true;
                        return;
                    }

                    MessageBox.Show(Lang.Lang.LBL_SUCCESS_ACTIVE);

                    // The only place in this method that sets m_bValid to true, so the event below
                    // reports true only after the date check passed.
                    m_bValid = true;
                    Close();
                    #endregion
                }
                else
                {
                    #region MOSTRO IL MESSAGGIO DI ERRORE MA SOLO SE NON MI TROVO IN SILENT SERVICE
                    if (!m_bSilentServiceResult)
                    {
                        MessageBox.Show(csSerialeLicCorrente);
                    }
                    #endregion
                    m_cBtnAttivManual.Visible = true;
                }
                #endregion
                return;
            }
            catch (Exception ex)
            {
                MessageBox.Show(Lang.Lang.String4 + "\r\n" + ex.Message);
                SetVisibilityRichManual(true);
                return;
            }
            finally
            {
                if (pKeyCurrentVersion != null)
                {
                    pKeyCurrentVersion.Close();
                }

                if (pKeyProgram != null)
                {
                    pKeyProgram.Close();
                }

                // Runs after any return or exception, and after Close on success, so subscribers
                // always receive the final m_bValid.
                if (OnSoftwareActivationCompleted != null)
                {
                    OnSoftwareActivationCompleted(this, new SoftwareActivationEventArgs(m_bValid));
                }
            }
        }
        #endregion

        #region CLICK SU BOTTONI
        /// <summary>
        /// Chooses command 8000 when Sentinel checking is on and AnlSentinelKey.ExistKey returns 0,
        /// and 1000 otherwise. An empty box is refused before the request; text made only of spaces
        /// passes this untrimmed check and is then rejected as an incorrect serial.
        /// </summary>
        public void m_cBtnAttInternet_Click(object sender, EventArgs e)
        {
            try
            {
                string csCommand;

                if (CheckSentinelKey && AnlSentinelKey.ExistKey() == 0)
                {
                    csCommand = "8000";
                }
                else
                {
                    csCommand = "1000";
                }

                Cmd = csCommand;

                if (string.IsNullOrEmpty(m_cTxtSeriale.Text))
                {
                    MessageBox.Show("Inserire il seriale");
                    return;
                }

                OnRequestActivation(csCommand);
            }
            catch (Exception)
            {

                throw;
            }
        }

        /// <summary>
        /// Always sends 5000. When the serial is not found and demo without serial is allowed,
        /// OnRequestActivation turns it into 9000.
        /// </summary>
        private void m_cBtnDemo_Click(object sender, EventArgs e)
        {
            string csCommand = "5000";
            OnRequestActivation(csCommand);
        }

        /// <summary>
        /// Runs the two license checks in order and stops at the first failure: install dates
        /// first, then expiry. Both are handed the first-install and program registry paths, so
        /// callers write QSerial and QOut before calling it. Exceptions are rethrown to the
        /// caller's own handler.
        /// </summary>
        private bool CheckDateActivation()
        {
            try
            {
                AnlLicServiceSupp rLic = new AnlLicServiceSupp(m_csCodProd, m_bCheckSentinelKey);
                #region SE CHKDATE RILEVA DATE NON CORRETTE ALLORA ESCO DAL CODICE
                if (!rLic.ChkDateInstall(m_csRegFirstInstall, m_csRegProgram))
                {
                    return false;
                }
                #endregion

                #region LEGGO IL CUSTOMER RECORD E VERIFICO SE è SCADUTO E LETTURA FUNZIONALITA'
                if (rLic.IsLicScaduta(m_csRegFirstInstall, m_csRegProgram))
                {
                    return false;
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }

            #endregion
            return true;
        }
        #endregion

        /// <summary>
        /// Keeps the manual request panel and the manual activation button in step. Other code
        /// shows the button alone without the panel.
        /// </summary>
        private void SetVisibilityRichManual(bool bVis)
        {
            m_cPnlRicManuale.Visible = bVis;
            m_cBtnAttivManual.Visible = bVis;
        }

        /// <summary>
        /// Fills in the serial box. Because ActivationFrm_Load only reads the stored serial when
        /// the box is blank, a value set here before the form loads is kept.
        /// </summary>
        public void SetTxtSerial(String csSerial)
        {
            m_cTxtSeriale.Text = csSerial;
        }

        /// <summary>
        /// Fills in the serial from CurrentVersion QSerial only when the box is blank. It then
        /// builds the expiry label from the program key's QOut.
        /// </summary>
        private void ActivationFrm_Load(object sender, EventArgs e)
        {
            RegistryKey pKeyCurrentVersion = null;
            try
            {
                #region SE ESISTE IL SERIALE NEL REGISTRY LO VISUALIZZO
                if (this.ExistKeysRegistro(@"SOFTWARE\Melbelix Group\Serial\CurrentVersion")
                    && string.IsNullOrEmpty(m_cTxtSeriale.Text.Trim()))
                {
                    pKeyCurrentVersion = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Melbelix Group\Serial\CurrentVersion");
                    m_cTxtSeriale.Text = Convert.ToString(pKeyCurrentVersion.GetValue("QSerial", string.Empty));
                }
                #endregion
                #region SE ESISTE LA LICENZA SALVATA PER IL PROGRAMMA LE VISUALIZZO
                // Stays empty, which clears the label, unless QOut is non-blank, its expiry can be
                // read and the license is enabled.
                string csLabScad = string.Empty;
                if (this.ExistKeysRegistro(m_csRegProgram))
                {
                    pKeyCurrentVersion = Registry.CurrentUser.OpenSubKey(m_csRegProgram, false);
                    AnlLicServiceSupp rLic = new AnlLicServiceSupp(m_csCodProd, m_bCheckSentinelKey);
                    long lDate = -1;
                    string csQOut = string.Empty;

                    if (pKeyCurrentVersion.GetValue("QOut") != null)
                    {
                        csQOut = pKeyCurrentVersion.GetValue("QOut", string.Empty).ToString();
                    }

                    if (!string.IsNullOrEmpty(csQOut.Trim()))
                    {
                        if (rLic.GetDataScadFromCodice(pKeyCurrentVersion.GetValue("QOut", string.Empty).ToString(), out lDate))
                        {
                            if (rLic.IsEnabled(m_csRegFirstInstall, m_csRegProgram))
                            {
                                // An expiry value of 0 means a full license. Any other value is
                                // read as an OLE Automation day count and shown as a demo end date
                                // in the current culture's short format.
                                if (lDate == 0)
                                {
                                    csLabScad = Lang.Lang.LBL_LICENSED_PROD;
                                }
                                else
                                {
                                    csLabScad = Lang.Lang.LBL_VALID_DEMO + " " + DateTime.FromOADate(lDate).ToShortDateString();
                                }
                            }
                        }
                    }
                }
                m_cLblScad.Text = csLabScad;
                #endregion
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (pKeyCurrentVersion != null)
                {
                    pKeyCurrentVersion.Close();
                }
            }
        }

        /// <summary>
        /// Two-step manual activation. With the activation code box empty, it shows the request
        /// panel and fills in the request code for the user to exchange. With an activation code
        /// typed, it checks that code through OnProcessCodeCalcAttMan and, on success, stores it
        /// and runs the date check.
        /// </summary>
        private void m_cBtnAttivManual_Click(object sender, EventArgs e)
        {
            RegistryKey pKeyCurrentVersion = null;
            RegistryKey pKeyProgram = null;
            try
            {
                m_bValid = false;
                string csSerialeLicCorrente = string.Empty;
                // Only trailing spaces are removed here, unlike the full Trim in
                // OnRequestActivation.
                string serial = m_cTxtSeriale.Text.TrimEnd();
                if (string.IsNullOrEmpty(serial))
                {
                    MessageBox.Show(Lang.Lang.LBL_INSERT_SERIAL);
                    m_cTxtSeriale.Focus();
                    return;
                }

                #region APRO CHIAIVE REGISTRY POI CHIAMO MIO SERVIZIO PER CALCOLO CODICE SU WEBSERVICE LICENZA E SALVO VALORE NELLA RISPETTIVA CHIAVE 
                if (!this.ExistKeysRegistro(@"SOFTWARE\Melbelix Group\Serial\CurrentVersion"))
                {
                    pKeyCurrentVersion = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Melbelix Group\Serial\CurrentVersion");
                }
                else
                {
                    pKeyCurrentVersion = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Melbelix Group\Serial\CurrentVersion", true);
                }
                pKeyCurrentVersion.SetValue("QSerial", serial);
                #endregion

                string csCodiceLicenza = m_ctxtCodAttiv.Text;
                AnlLicServiceSupp rLic = new AnlLicServiceSupp(m_csCodProd, m_bCheckSentinelKey);
                #region CHIAMO IL WEBSERVICE
                if (!String.IsNullOrEmpty(csCodiceLicenza))
                {
                    if (rLic.OnProcessCodeCalcAttMan(serial, csCodiceLicenza, ref csSerialeLicCorrente))
                    {
                        #region APRO CHIAIVE REGISTRY E SALVO SERIALE E CODICE CALCOLATO E POI RICHIAMO CHK DATE
                        if (!ExistKeysRegistro(m_csRegProgram))
                        {
                            pKeyProgram = Registry.CurrentUser.CreateSubKey(m_csRegProgram);
                        }
                        else
                        {
                            pKeyProgram = Registry.CurrentUser.OpenSubKey(m_csRegProgram, true);
                        }
                        pKeyProgram.SetValue("QSerial", serial);
                        // Unlike the online paths, QOut receives the code the user typed, not the
                        // string filled in by the service call.
                        pKeyProgram.SetValue("QOut", csCodiceLicenza);

                        if (!CheckDateActivation())
                        {
                            MessageBox.Show(Lang.Lang.LBL_INVALID_CODE);
                            m_cBtnAttivManual.Visible = true;
                            return;
                        }

                        MessageBox.Show(Lang.Lang.LBL_SUCCESS_ACTIVE);
                        m_bValid = true;
                        Close();
                        #endregion
                    }
                    else
                    {
                        // On a rejected code the message from OnProcessCodeCalcAttMan is shown and
                        // the panel is left as it is.
                        MessageBox.Show(csSerialeLicCorrente);
                        return;
                    }
                }
                #region ALTRIMENTI LO VISUALIZZO IN MODO DA OTTENERE IL CODICE CALCOLATO PER LA LICENZA
                SetVisibilityRichManual(true);

                // The button text changes to the activate label, so the next click with a filled
                // activation code takes the branch above.
                m_cBtnAttivManual.Text = Lang.Lang.LBL_ACTIVATE;
                string csCodiceLicenzaCalc = rLic.LicCalcCode(serial);
                // Pipes become hyphens for display. For example, a computed code "AB|CD" is shown
                // as "AB-CD".
                csCodiceLicenzaCalc = csCodiceLicenzaCalc.Replace("|", "-");
                m_ctxtCodRichiesta.Text = csCodiceLicenzaCalc;
                return;
                #endregion

                #endregion
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return;
            }
            finally
            {
                if (pKeyCurrentVersion != null)
                {
                    pKeyCurrentVersion.Close();
                }
                if (pKeyProgram != null)
                {
                    pKeyProgram.Close();
                }
            }
        }

        /// <summary>
        /// Releases the license for the entered serial through OnTransferCodeCalc. On success it
        /// rewrites the program key, and it always ends by raising OnTransferActivationCompleted.
        /// </summary>
        private void m_cTrasfLic_Click(object sender, EventArgs e)
        {
            bool bTransferOk = false;
            try
            {
                m_bValid = false;
                #region CHIAMO IL WEBSERVICE
                AnlLicServiceSupp rLic = new AnlLicServiceSupp(m_csCodProd, m_bCheckSentinelKey);
                string csSerialeLicCorrente = string.Empty;
                string serial = m_cTxtSeriale.Text.TrimEnd();
                if (string.IsNullOrEmpty(serial))
                {
                    MessageBox.Show(Lang.Lang.LBL_INSERT_SERIAL);
                    m_cTxtSeriale.Focus();
                    return;
                }
                string csMsgErrore = string.Empty;
                bTransferOk = rLic.OnTransferCodeCalc(serial, ref csMsgErrore);
                if (bTransferOk)
                {
                    RegistryKey pKeyProgram = null;
                    if (!ExistKeysRegistro(m_csRegProgram))
                    {
                        pKeyProgram = Registry.CurrentUser.CreateSubKey(m_csRegProgram);
                    }
                    else
                    {
                        pKeyProgram = Registry.CurrentUser.OpenSubKey(m_csRegProgram, true);
                    }
                    #region SALVO IL CODICE CLIENTE E SERIALE CLIENTE NEL REGISTRY
                    //PER FARE SI CHE IL SISTEMA TORNI IN DEMO SE NON HO UN PROGRAMMA SALVATO SALVO SOLO SALVO INIZIO DEMO MA NON PASSWORD/SERIE
                    string csSerie = " ";
                    // QSerial becomes a single space and QOut the still-empty
                    // csSerialeLicCorrente. With QOut blank, ActivationFrm_Load then shows no
                    // expiry or license label for this program.
                    pKeyProgram.SetValue("QSerial", csSerie);
                    pKeyProgram.SetValue("QOut", csSerialeLicCorrente);


                    #endregion
                    MessageBox.Show(Lang.Lang.LBL_TRANSFER_OK);
                }
                else
                {
                    MessageBox.Show(csMsgErrore);
                }
                return;
                #endregion
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return;
            }
            finally
            {
                if (OnTransferActivationCompleted != null)
                {
                    OnTransferActivationCompleted(this, new TransferActivationEventArgs(bTransferOk));
                }
            }
        }

        /// <summary>
        /// The designer wires this handler to the link label. It starts a process using the label's
        /// own text as the target, and any failure is rethrown.
        /// </summary>
        private void m_cLKMyPage_LinkClicked_1(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                Process.Start(m_cLKMyPage.Text);

            }
            catch (Exception ex)
            {
                throw ex;
            }

        }
    }
}
