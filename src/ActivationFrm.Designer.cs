namespace ActivationKeyCode
{
    partial class ActivationFrm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ActivationFrm));
            this.m_cLblSerial = new System.Windows.Forms.Label();
            this.m_cTxtSeriale = new System.Windows.Forms.TextBox();
            this.m_ctxtCodRichiesta = new System.Windows.Forms.TextBox();
            this.m_cLblCodRichiesta = new System.Windows.Forms.Label();
            this.m_ctxtCodAttiv = new System.Windows.Forms.TextBox();
            this.m_cLblCodAttivazione = new System.Windows.Forms.Label();
            this.m_cBtnAttInternet = new System.Windows.Forms.Button();
            this.m_cTrasfLic = new System.Windows.Forms.Button();
            this.m_cBtnAttivManual = new System.Windows.Forms.Button();
            this.m_cBtnClose = new System.Windows.Forms.Button();
            this.m_cPnlRicManuale = new System.Windows.Forms.Panel();
            this.m_cLblHeader = new System.Windows.Forms.Label();
            this.panel2 = new System.Windows.Forms.Panel();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.m_cBtnDemo = new System.Windows.Forms.Button();
            this.m_cLblScad = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.m_cLKMyPage = new System.Windows.Forms.LinkLabel();
            this.label4 = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.m_cLblHeaderAttivazione = new System.Windows.Forms.Label();
            this.m_cLblProgramName = new System.Windows.Forms.Label();
            this.m_cPnlRicManuale.SuspendLayout();
            this.panel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_cLblSerial
            // 
            resources.ApplyResources(this.m_cLblSerial, "m_cLblSerial");
            this.m_cLblSerial.Name = "m_cLblSerial";
            // 
            // m_cTxtSeriale
            // 
            resources.ApplyResources(this.m_cTxtSeriale, "m_cTxtSeriale");
            this.m_cTxtSeriale.Name = "m_cTxtSeriale";
            // 
            // m_ctxtCodRichiesta
            // 
            resources.ApplyResources(this.m_ctxtCodRichiesta, "m_ctxtCodRichiesta");
            this.m_ctxtCodRichiesta.Name = "m_ctxtCodRichiesta";
            // 
            // m_cLblCodRichiesta
            // 
            resources.ApplyResources(this.m_cLblCodRichiesta, "m_cLblCodRichiesta");
            this.m_cLblCodRichiesta.Name = "m_cLblCodRichiesta";
            // 
            // m_ctxtCodAttiv
            // 
            resources.ApplyResources(this.m_ctxtCodAttiv, "m_ctxtCodAttiv");
            this.m_ctxtCodAttiv.Name = "m_ctxtCodAttiv";
            // 
            // m_cLblCodAttivazione
            // 
            resources.ApplyResources(this.m_cLblCodAttivazione, "m_cLblCodAttivazione");
            this.m_cLblCodAttivazione.Name = "m_cLblCodAttivazione";
            // 
            // m_cBtnAttInternet
            // 
            resources.ApplyResources(this.m_cBtnAttInternet, "m_cBtnAttInternet");
            this.m_cBtnAttInternet.BackColor = System.Drawing.Color.DarkOrange;
            this.m_cBtnAttInternet.ForeColor = System.Drawing.Color.White;
            this.m_cBtnAttInternet.Name = "m_cBtnAttInternet";
            this.m_cBtnAttInternet.UseVisualStyleBackColor = false;
            this.m_cBtnAttInternet.Click += new System.EventHandler(this.m_cBtnAttInternet_Click);
            // 
            // m_cTrasfLic
            // 
            resources.ApplyResources(this.m_cTrasfLic, "m_cTrasfLic");
            this.m_cTrasfLic.BackColor = System.Drawing.Color.FromArgb(129, 129, 129);
            this.m_cTrasfLic.ForeColor = System.Drawing.Color.White;
            this.m_cTrasfLic.Name = "m_cTrasfLic";
            this.m_cTrasfLic.UseVisualStyleBackColor = false;
            this.m_cTrasfLic.Click += new System.EventHandler(this.m_cTrasfLic_Click);
            // 
            // m_cBtnAttivManual
            // 
            resources.ApplyResources(this.m_cBtnAttivManual, "m_cBtnAttivManual");
            this.m_cBtnAttivManual.BackColor = System.Drawing.Color.DarkOrange;
            this.m_cBtnAttivManual.ForeColor = System.Drawing.Color.White;
            this.m_cBtnAttivManual.Name = "m_cBtnAttivManual";
            this.m_cBtnAttivManual.UseVisualStyleBackColor = false;
            this.m_cBtnAttivManual.Click += new System.EventHandler(this.m_cBtnAttivManual_Click);
            // 
            // m_cBtnClose
            // 
            resources.ApplyResources(this.m_cBtnClose, "m_cBtnClose");
            this.m_cBtnClose.BackColor = System.Drawing.Color.FromArgb(242, 48, 5);
            this.m_cBtnClose.ForeColor = System.Drawing.Color.White;
            this.m_cBtnClose.Name = "m_cBtnClose";
            this.m_cBtnClose.UseVisualStyleBackColor = false;
            this.m_cBtnClose.Click += new System.EventHandler(this.m_cBtnClose_Click);
            // 
            // m_cPnlRicManuale
            // 
            resources.ApplyResources(this.m_cPnlRicManuale, "m_cPnlRicManuale");
            this.m_cPnlRicManuale.BackColor = System.Drawing.Color.Transparent;
            this.m_cPnlRicManuale.Controls.Add(this.m_ctxtCodRichiesta);
            this.m_cPnlRicManuale.Controls.Add(this.m_cLblCodRichiesta);
            this.m_cPnlRicManuale.Controls.Add(this.m_cLblCodAttivazione);
            this.m_cPnlRicManuale.Controls.Add(this.m_ctxtCodAttiv);
            this.m_cPnlRicManuale.Name = "m_cPnlRicManuale";
            // 
            // m_cLblHeader
            // 
            resources.ApplyResources(this.m_cLblHeader, "m_cLblHeader");
            this.m_cLblHeader.ForeColor = System.Drawing.SystemColors.ControlText;
            this.m_cLblHeader.Name = "m_cLblHeader";
            // 
            // panel2
            // 
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel2.Controls.Add(this.pictureBox1);
            this.panel2.Controls.Add(this.m_cBtnDemo);
            this.panel2.Controls.Add(this.m_cLblScad);
            this.panel2.Controls.Add(this.label5);
            this.panel2.Controls.Add(this.m_cTrasfLic);
            this.panel2.Controls.Add(this.m_cBtnAttivManual);
            this.panel2.Controls.Add(this.m_cBtnClose);
            this.panel2.Controls.Add(this.m_cLKMyPage);
            this.panel2.Controls.Add(this.label4);
            this.panel2.Controls.Add(this.m_cLblHeader);
            this.panel2.Controls.Add(this.m_cPnlRicManuale);
            this.panel2.Controls.Add(this.m_cTxtSeriale);
            this.panel2.Controls.Add(this.m_cLblSerial);
            this.panel2.Controls.Add(this.m_cBtnAttInternet);
            this.panel2.Name = "panel2";
            // 
            // pictureBox1
            // 
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.BackColor = System.Drawing.Color.Transparent;
            this.pictureBox1.BackgroundImage = global::ActivationKeyCode.Properties.Resources.ICO_INFO;
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            // 
            // m_cBtnDemo
            // 
            resources.ApplyResources(this.m_cBtnDemo, "m_cBtnDemo");
            this.m_cBtnDemo.BackColor = System.Drawing.Color.FromArgb(52, 152, 219);
            this.m_cBtnDemo.ForeColor = System.Drawing.Color.White;
            this.m_cBtnDemo.Name = "m_cBtnDemo";
            this.m_cBtnDemo.UseVisualStyleBackColor = false;
            this.m_cBtnDemo.Click += new System.EventHandler(this.m_cBtnDemo_Click);
            // 
            // m_cLblScad
            // 
            resources.ApplyResources(this.m_cLblScad, "m_cLblScad");
            this.m_cLblScad.ForeColor = System.Drawing.Color.DarkRed;
            this.m_cLblScad.Name = "m_cLblScad";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // m_cLKMyPage
            // 
            resources.ApplyResources(this.m_cLKMyPage, "m_cLKMyPage");
            this.m_cLKMyPage.Name = "m_cLKMyPage";
            this.m_cLKMyPage.TabStop = true;
            this.m_cLKMyPage.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.m_cLKMyPage_LinkClicked_1);
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.BackColor = System.Drawing.Color.WhiteSmoke;
            this.panel1.BackgroundImage = global::ActivationKeyCode.Properties.Resources.TOP_image;
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel1.Controls.Add(this.m_cLblHeaderAttivazione);
            this.panel1.Controls.Add(this.m_cLblProgramName);
            this.panel1.Name = "panel1";
            // 
            // m_cLblHeaderAttivazione
            // 
            resources.ApplyResources(this.m_cLblHeaderAttivazione, "m_cLblHeaderAttivazione");
            this.m_cLblHeaderAttivazione.BackColor = System.Drawing.Color.Transparent;
            this.m_cLblHeaderAttivazione.ForeColor = System.Drawing.SystemColors.ControlText;
            this.m_cLblHeaderAttivazione.Name = "m_cLblHeaderAttivazione";
            // 
            // m_cLblProgramName
            // 
            resources.ApplyResources(this.m_cLblProgramName, "m_cLblProgramName");
            this.m_cLblProgramName.BackColor = System.Drawing.Color.Transparent;
            this.m_cLblProgramName.ForeColor = System.Drawing.Color.Black;
            this.m_cLblProgramName.Name = "m_cLblProgramName";
            // 
            // ActivationFrm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ControlBox = false;
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ActivationFrm";
            this.Load += new System.EventHandler(this.ActivationFrm_Load);
            this.m_cPnlRicManuale.ResumeLayout(false);
            this.m_cPnlRicManuale.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label m_cLblProgramName;
        private System.Windows.Forms.Label m_cLblSerial;
        private System.Windows.Forms.TextBox m_cTxtSeriale;
        private System.Windows.Forms.TextBox m_ctxtCodRichiesta;
        private System.Windows.Forms.Label m_cLblCodRichiesta;
        private System.Windows.Forms.TextBox m_ctxtCodAttiv;
        private System.Windows.Forms.Label m_cLblCodAttivazione;
        private System.Windows.Forms.Button m_cBtnAttInternet;
        private System.Windows.Forms.Button m_cTrasfLic;
        private System.Windows.Forms.Button m_cBtnAttivManual;
        private System.Windows.Forms.Button m_cBtnClose;
        private System.Windows.Forms.Panel m_cPnlRicManuale;
        private System.Windows.Forms.Label m_cLblHeader;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.LinkLabel m_cLKMyPage;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label m_cLblScad;
        private System.Windows.Forms.Button m_cBtnDemo;
        private System.Windows.Forms.Label m_cLblHeaderAttivazione;
        private System.Windows.Forms.PictureBox pictureBox1;
    }
}
