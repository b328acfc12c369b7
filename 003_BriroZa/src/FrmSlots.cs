/*
 * Shows a dialog that lists the PKCS#11 tokens of a module loaded by path, finds the token holding
 * the certificate given in UserCert, logs in with a PIN and signs PreparedData with the matching
 * private key into SignedOutput. Load builds the slot list and combo box, and a timer plus combo
 * changes keep probing the chosen slot, rebuilding everything when the list is empty or out of
 * step. FindSlot is the shared matcher: it reads every certificate on a token and, on a thumbprint
 * match, records that object's label and ID, which the signing step then uses to pick the private
 * key. The caller sets UserCert, PreparedData and, if needed, SetCryptAlg before showing the form,
 * and reads SignedOutput after an OK result. Closing the form stops the timer and disposes the
 * library.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Security.Cryptography;
using Org.BouncyCastle.Tsp;
using System.Net;
using ICSharpCode.SharpZipLib.Zip;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using Org.BouncyCastle.X509.Store;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Utilities.Collections;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Asn1.Cms;

using Net.Pkcs11Interop.Common;
using Net.Pkcs11Interop.HighLevelAPI;


namespace BriroZa
{
    public  class FrmSlots : Form
    {
        /// <summary>
        /// Path of the PKCS#11 module; InitSlots loads from it again each time the library is
        /// re-created.
        /// </summary>
        private string sP11LibraryPath;
        /// <summary>
        /// Slots whose token info could be read at the last ListTokens; entry i matches combo item
        /// i, which SelectSlot checks before indexing.
        /// </summary>
        List<Slot> slotLST;
        /// <summary>
        /// The loaded module; ClearSlots disposes it and sets it null, so anything that uses it
        /// afterwards must first pass through InitSlots.
        /// </summary>
        Pkcs11 pkcs11;
        CryptAlgorithm CrAlg;
        /// <summary>
        /// Slot used for signing; set by FillSlots on a certificate match and by SelectSlot when
        /// the chosen token answers.
        /// </summary>
        public Slot selSlot;
        /// <summary>
        /// CKA_ID of the matching certificate object, copied by FindSlot; when set it narrows the
        /// private-key search ahead of selLabel. No code here clears it, so it holds the last
        /// match.
        /// </summary>
        public byte[] selId;
        public string selLabel;
        /// <summary>
        /// Input bytes passed unchanged to the token's sign call.
        /// </summary>
        public byte[] PreparedData;
        /// <summary>
        /// Signature bytes from the token, written only on the path that closes the dialog with OK.
        /// </summary>
        public byte[] SignedOutput;
        /// <summary>
        /// Certificate the token must hold; when null, any token is accepted and the sign button
        /// stays enabled.
        /// </summary>
        public X509Certificate2 UserCert;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label label1;
        public System.Windows.Forms.ComboBox cbSlots;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Timer timerLST;
        private System.Windows.Forms.Label lbStatus;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.Button button3;


        /// <summary>
        /// The module is loaded here, before the form is shown, with RSA as the default mechanism.
        /// </summary>
        public FrmSlots(string sP11)
        {
            InitializeComponent();

            sP11LibraryPath = sP11;
            CrAlg = CryptAlgorithm.RSA;
            InitSlots();
        }


        /// <summary>
        /// Only RSA and ECDSA lead to a sign call; call this before the user presses the sign
        /// button.
        /// </summary>
        public void SetCryptAlg(CryptAlgorithm calg)
        {
            CrAlg = calg;
        }
    
        private void InitSlots()
        {
            pkcs11 = new Pkcs11(sP11LibraryPath, true);
            selSlot = null;

        }

        /// <summary>
        /// ListTokens must run before FillSlots, which walks slotLST; the library is re-created
        /// first if a previous close disposed it.
        /// </summary>
        private void FrmSlots_Load(object sender, EventArgs e)
        {
            if (pkcs11.Disposed)
            {
                ClearSlots();
                InitSlots();
            }

            ListTokens();
            FillSlots(true);

            timerLST.Start();
        }

        private void ListTokens()
        {

            // GetSlotList(false) returns every slot, with or without a token; the loop keeps only
            // slots whose GetTokenInfo succeeds, so an empty reader or a failing device is dropped
            // silently.
            List<Slot> slotListAll = pkcs11.GetSlotList(false);
            slotLST = new List<Slot>();

            foreach (Slot sl in slotListAll)
            {
                try
                {
                    TokenInfo tk_info = sl.GetTokenInfo();
                }
                catch(Pkcs11Exception pkex)
                {
                    continue;
                }
                catch(Exception ex)
                {
                    continue;
                }

                slotLST.Add(sl);
            }

        }

        private void FillSlots(bool bSelect)
        {

            cbSlots.Items.Clear();

            bool bFound = false;
            foreach(Slot sl in slotLST)
            {
                // Each combo entry reads as slot description, a dash, then token label, in the
                // same order as slotLST.
                SlotInfo sl_info = sl.GetSlotInfo();
                TokenInfo tk_info = sl.GetTokenInfo();

                cbSlots.Items.Add(sl_info.SlotDescription + " - " + tk_info.Label);
            }

            bFound = false;
            int iSel = -1;
            // Picks the first slot whose token holds UserCert's certificate and makes it selSlot.
            for(int i=0; i<slotLST.Count; i++)
            {
                X509Certificate2 ceros;
                bFound = FindSlot(slotLST[i], out ceros);
                if (bFound)
                {
                    iSel = i;
                    this.selSlot = slotLST[i];
                    break;
                }
            }

            // Without UserCert there is nothing to match, so the first entry is chosen and signing
            // is allowed; with zero items the count check below skips the selection.
            if (UserCert == null)
            {
                iSel = 0;
                bFound = true;
            }

            if (bSelect && iSel >= 0)
            {
                if (cbSlots.Items.Count > iSel)
                {
                    // Setting SelectedIndex to a new value raises SelectedIndexChanged, so
                    // SelectSlot(false) runs before this method returns.
                    cbSlots.SelectedIndex = iSel;
                }
            }

            // The sign button is enabled only on a certificate match or when no UserCert is set.
            if (bFound == false)
            {
                button1.Enabled = false;
            }
            else
            {
                button1.Enabled = true;
            }
        }

        private void button1_Click(object sender, EventArgs e)
        {

            // Refreshes selSlot from the combo, which may differ from the slot FillSlots matched;
            // the check below then rejects a token lacking UserCert's certificate, and that
            // FindSlot call also refreshes selId and selLabel for this token.
            SelectSlot(true);

            if (this.selSlot != null && this.UserCert != null)
            {
                X509Certificate2 cerSel;
                if (!FindSlot(this.selSlot, out cerSel))
                {
                    MessageBox.Show("Certyfikat na karcie jest inny niż certyfikat do podpisu ustawiony w programie.");
                    return;
                }
            }

            if(this.selSlot != null)
            {
                TokenInfo tk_info = this.selSlot.GetTokenInfo();

                Session session = null;

                try
                {
                    session = this.selSlot.OpenSession(true);                    
                    if (session != null)
                    {
                        
                        string sPIN = null;
                        // A PIN stored in KeyAccess is used when non-empty; otherwise the user is
                        // prompted. Cancel or an empty entry closes the session and leaves the
                        // dialog open with no signature.
                        if (KeyAccess.sPIN == null || KeyAccess.sPIN.Length == 0)
                        {
                            sPIN = GetPIN();
                        }
                        else
                        {
                            sPIN = new NetworkCredential(string.Empty, KeyAccess.sPIN).Password;
                        }

                        if (string.IsNullOrEmpty(sPIN))
                        {
                            session.CloseSession();
                            return;
                        }

                        // The PIN is sent as ASCII bytes, so any non-ASCII character becomes a
                        // question mark.
                        session.Login(CKU.CKU_USER, Encoding.ASCII.GetBytes(sPIN));

                        List<ObjectAttribute> privateKeySearchTemplate = new List<ObjectAttribute>()
                        {
                            new ObjectAttribute(CKA.CKA_CLASS, CKO.CKO_PRIVATE_KEY),
                            new ObjectAttribute(CKA.CKA_SIGN, true)
                        };

                        // With neither ID nor label known, any key on the token allowed to sign
                        // qualifies, and the first one found is used.
                        if (selId != null)
                        {
                            privateKeySearchTemplate.Add(new ObjectAttribute(CKA.CKA_ID, selId));
                        }
                        else if(!string.IsNullOrEmpty(selLabel) )
                        {
                            privateKeySearchTemplate.Add(new ObjectAttribute(CKA.CKA_LABEL, selLabel));
                        }

                        List<ObjectHandle> foundPrivateKeys = session.FindAllObjects(privateKeySearchTemplate);

                        if (foundPrivateKeys != null)
                        {
                            if (foundPrivateKeys.Count > 0)
                            {
                                int iPrKEY = 0;
                                ObjectHandle priv_key = foundPrivateKeys[iPrKEY];
                                if (priv_key != null)
                                {

                                    if (CrAlg == CryptAlgorithm.RSA)
                                    {
                                        // CKM_RSA_PKCS makes the token add PKCS#1 v1.5 padding
                                        // without hashing, so PreparedData must already hold the
                                        // hashed and encoded value to sign.
                                        this.SignedOutput = session.Sign(new Mechanism(CKM.CKM_RSA_PKCS), priv_key, this.PreparedData);
                                    }
                                    else if (CrAlg == CryptAlgorithm.ECDSA)
                                    {
                                        // CKM_ECDSA signs the input as a ready hash; the result is
                                        // the raw r and s values joined, as PKCS#11 defines for
                                        // this mechanism.
                                        this.SignedOutput = session.Sign(new Mechanism(CKM.CKM_ECDSA), priv_key, this.PreparedData);
                                    }

                                    // Under Mono, setting DialogResult raises FormClosed at once, which
                                    // disposes the library: log out first, and skip the steps below.
                                    session.Logout();
                                    // If CrAlg is neither RSA nor ECDSA, no sign call is made,
                                    // SignedOutput keeps its earlier value and OK is still
                                    // returned.
                                    button1.DialogResult = System.Windows.Forms.DialogResult.OK;
                                    this.DialogResult = System.Windows.Forms.DialogResult.OK;
                                    this.Close();
                                    return;
                                }
                                else
                                {
                                    MessageBox.Show("Nie można uzyskać kontekstu klucza prywatnego.");
                                }
                            }
                            else
                            {
                                MessageBox.Show("Nie można odczytać klucza prywatnego z karty.");
                            }
                        }

                        // Reached only when no usable key was found; the session is logged out
                        // before being closed below.
                        session.Logout();
                    }
                }
                catch(Pkcs11Exception pkEx)
                {
                    // Login errors land here too, so a wrong or locked PIN shows a message and
                    // leaves the dialog open for another try; a key type mismatch is reported as
                    // the chosen algorithm being unsupported.
                    string sAlg = "RSA";
                    if (CrAlg == CryptAlgorithm.ECDSA)
                    {
                        sAlg = "ECDSA";
                    }
                    if (pkEx.RV == CKR.CKR_KEY_TYPE_INCONSISTENT)
                    {
                        MessageBox.Show("Algorytm " + sAlg + " nie jest obsługiwany przez providera.");
                    }
                    else if (pkEx.RV == CKR.CKR_PIN_INVALID)
                    {
                        MessageBox.Show("Podany kod PIN jest błędny.");
                    }
                    else if (pkEx.RV == CKR.CKR_PIN_LOCKED)
                    {
                        MessageBox.Show("Ten kod PIN jest zablokowany.");
                    }
                    else
                    {
                        MessageBox.Show("Błąd wykonania podpisu: " + pkEx.Message);
                    }
                }
                catch(Exception ex)
                {
                    MessageBox.Show("Błąd wykonania podpisu: " + ex.Message);
                }                

                // The close has its own try so that a token already removed cannot raise an error
                // after the message has been shown.
                try
                {
                    if (session != null)
                    {
                        this.selSlot.CloseSession(session);
                    }
                }
                catch
                {

                }
            }

        }

        /// <summary>
        /// Returns the typed text on OK and null on cancel; the caller treats null and empty alike.
        /// </summary>
        private string GetPIN()
        {
            PIN p = new PIN();
            if (p.ShowDialog() == DialogResult.OK)
            {
                return p.txPIN.Text;
            }
            return null;
        }
       
        /// <summary>
        /// Called by the timer and combo changes with bUI false, which keeps it silent, and by the
        /// buttons with bUI true, which shows message boxes.
        /// </summary>
        private void SelectSlot(bool bUI)
        {
            if (slotLST == null)
            {
                return;
            }

            int iSel = cbSlots.SelectedIndex;

            // An empty combo or list triggers a full reload: dispose, reload the module, list
            // tokens and refill.
            if (cbSlots.Items.Count <= 0 || slotLST.Count <= 0)
            {
                ClearSlots();
                InitSlots();
                ListTokens();
                FillSlots(true);

                iSel = cbSlots.SelectedIndex;
            }

            // Indexes slotLST only when both lists agree in size and a valid entry is selected;
            // any other state falls through to a full reload.
            if (cbSlots.Items.Count > 0 && slotLST.Count > 0 && cbSlots.Items.Count == slotLST.Count && iSel >= 0)
            {
                Slot sl = slotLST[iSel];

                try
                {
                    // GetTokenInfo serves as a presence probe; success marks the card present and
                    // makes this slot selSlot.
                    TokenInfo tk_info = sl.GetTokenInfo();

                    LabelCard(true);
                    this.selSlot = slotLST[iSel];
                }
                catch (Pkcs11Exception pkex)
                {
                    if (pkex.RV == CKR.CKR_TOKEN_NOT_PRESENT)
                    {
                        if (bUI)
                        {
                            MessageBox.Show("Brak karty w czytniku.");
                        }
                        LabelCard(false);

                    }
                    else if (pkex.RV == CKR.CKR_DEVICE_ERROR)
                    {
                        // A device error disposes the library and empties both lists; on the next
                        // timer tick the combo is empty, so the reload above runs and the reader
                        // is opened afresh.
                        LabelCard(false);
                        ClearSlots();
                    }
                    else
                    {
                        if (bUI)
                        {
                            MessageBox.Show("Błąd w dostępie do karty: " + pkex.Message);
                        }
                    }
                }
                catch (Exception ex)
                {
                    if (bUI)
                    {
                        MessageBox.Show("Błąd w dostępie do karty: " + ex.Message);
                    }
                }
            }
            else
            {
                ClearSlots();
                InitSlots();

                ListTokens();
                FillSlots(true);
                return;
            }



        }

        private void LabelCard(bool bPresent)
        {
            if (bPresent)
            {
                lbStatus.Text = "Karta znajduje się w czytniku.";
                lbStatus.ForeColor = System.Drawing.Color.Green;
            }
            else
            {
                lbStatus.Text = "Brak karty w czytniku.";
                lbStatus.ForeColor = System.Drawing.Color.Red;

            }

        }



        /// <summary>
        /// Fires every 2000 ms, as set in InitializeComponent, and polls silently, so the status
        /// label follows card insertion and removal.
        /// </summary>
        private void timerLST_Tick(object sender, EventArgs e)
        {
            SelectSlot(false);
        }

        private void FrmSlots_FormClosed(object sender, FormClosedEventArgs e)
        {
            // The timer stops before the library is disposed, so no later tick reaches a disposed
            // module.
            timerLST.Stop();

            ClearSlots();
        }

        /// <summary>
        /// UI and list are emptied before the module is disposed; the null check lets this run
        /// twice, for example after a device error and then on close.
        /// </summary>
        private void ClearSlots()
        {
            cbSlots.Items.Clear();
            slotLST.Clear();
            if(pkcs11 != null)
            {
                pkcs11.Dispose();
                pkcs11 = null;
            }
        }

        private void cbSlots_SelectedIndexChanged(object sender, EventArgs e)
        {
            SelectSlot(false);
        }

        /// <summary>
        /// Shows UserCert when the token matches or the card's certificate when no UserCert is set;
        /// on a mismatch it warns and shows the card's certificate instead.
        /// </summary>
        private void button2_Click(object sender, EventArgs e)
        {
            SelectSlot(true);

            if (this.selSlot != null)
            {
                X509Certificate2 ceros;
                bool bFound = FindSlot(this.selSlot, out ceros);

                if (this.UserCert == null)
                {
                    bFound = true;
                }

                if (bFound)
                {
                    if (this.UserCert != null)
                    {
                        X509Certificate2UI.DisplayCertificate(this.UserCert);
                    }
                    else if (ceros != null)
                    {
                        X509Certificate2UI.DisplayCertificate(ceros);
                    }
                }
                else
                {
                    MessageBox.Show("Certyfikat na karcie jest inny niż certyfikat do podpisu ustawiony w programie.");
                    if (ceros != null)
                    {
                        X509Certificate2UI.DisplayCertificate(ceros);
                    }
                }
            }
        }


        /// <summary>
        /// Opens a session without login, finds all token certificate objects and parses each
        /// CKA_VALUE as X.509; on a thumbprint match with UserCert it stores the object's label and
        /// ID. Any PKCS#11 or other error leaves the result false.
        /// </summary>
        private bool FindSlot(Slot sel, out X509Certificate2 ceros)
        {
            bool bFound = false;

            Session session = null;
            // ceros ends up as the last certificate that parsed, so with several certificates on a
            // token it is not necessarily the matching one.
            ceros = null;

            try
            {
                TokenInfo tk_info = sel.GetTokenInfo();                

                session = sel.OpenSession(true);  

                if (session != null)
                {
                    // Specify attributes that have to be matched by searched object
                    List<ObjectAttribute> publicKeySearchTemplate = new List<ObjectAttribute>()
				    {
                        new ObjectAttribute(CKA.CKA_CLASS, CKO.CKO_CERTIFICATE),
                        new ObjectAttribute(CKA.CKA_TOKEN, true),
				    };

                    // Find all objects that match search template
                    List<ObjectHandle> foundPublicKeys = session.FindAllObjects(publicKeySearchTemplate);

                    if (foundPublicKeys != null)
                    {
                        if (foundPublicKeys.Count > 0)
                        {
                            List<CKA> attrs = new List<CKA>();            
                            attrs.Add(CKA.CKA_VALUE);

                            for (int i = 0; i < foundPublicKeys.Count; i++)
                            {
                                ObjectHandle pub_key = foundPublicKeys[i];

                                List<ObjectAttribute> attributes = session.GetAttributeValue(pub_key, attrs);

                                foreach (ObjectAttribute attribute in attributes)
                                {
                                    if (attribute.Type == (ulong)CKA.CKA_VALUE)
                                    {
                                        byte[] certificateValue = attribute.GetValueAsByteArray();
                                        if (certificateValue != null)
                                        {
                                            try
                                            {
                                                // A value that fails to parse is skipped and ceros
                                                // keeps the previous certificate.
                                                ceros = new X509Certificate2(certificateValue);
                                            }
                                            catch
                                            {
                                                continue;
                                            }
                                            if (ceros != null)
                                            {
                                                try
                                                {
                                                    if (ceros.PublicKey != null)
                                                    {
                                                        // Thumbprint is the SHA-1 hash of the encoded
                                                        // certificate, so this compares exact certificates,
                                                        // not just subject or key.
                                                        if (this.UserCert != null && this.UserCert.Thumbprint == ceros.Thumbprint)
                                                        {
                                                            bFound = true;

                                                            List<CKA> attrs2 = new List<CKA>();
                                                            attrs2.Add(CKA.CKA_LABEL);
                                                            attrs2.Add(CKA.CKA_ID);

                                                            List<ObjectAttribute> attributes2 = session.GetAttributeValue(pub_key, attrs2);

                                                            foreach (ObjectAttribute attribute2 in attributes2)
                                                            {
                                                                if (attribute2.Type == (ulong)CKA.CKA_LABEL)
                                                                {
                                                                    this.selLabel = attribute2.GetValueAsString();

                                                                }
                                                                else if (attribute2.Type == (ulong)CKA.CKA_ID)
                                                                {
                                                                    this.selId = attribute2.GetValueAsByteArray();
                                                                }

                                                            }
                                                        }

                                                    }

                                                    // This break leaves only the attribute loop, which
                                                    // holds the single CKA_VALUE entry, so the outer
                                                    // loop still checks the remaining objects.
                                                    break;
                                                }
                                                catch
                                                {

                                                }


                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

            }
            catch (Pkcs11Exception pkEx)
            {
            }
            catch(Exception ex)
            {
                
            }

            // The session is closed even after a failed search, inside its own try so a removed
            // token cannot throw from here.
            try
            {
                if (session != null)
                {
                    sel.CloseSession(session);                    
                }
            }
            catch
            {

            }

            return bFound;;
        }

        private void lbStatus_Click(object sender, EventArgs e)
        {

        }



        /// <summary>
        /// Releases only the designer components; the PKCS#11 library is released by ClearSlots
        /// when the form closes.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: wires Load, FormClosed, the combo and button handlers, sets the
        /// two-second timer, and gives the cancel button a Cancel result that closes the dialog
        /// without code.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.label1 = new System.Windows.Forms.Label();
            this.cbSlots = new System.Windows.Forms.ComboBox();
            this.button1 = new System.Windows.Forms.Button();
            this.timerLST = new System.Windows.Forms.Timer(this.components);
            this.lbStatus = new System.Windows.Forms.Label();
            this.button2 = new System.Windows.Forms.Button();
            this.button3 = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.label1.Location = new System.Drawing.Point(9, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(138, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Lista dostępnych obszarów:";
            // 
            // cbSlots
            // 
            this.cbSlots.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbSlots.FormattingEnabled = true;
            this.cbSlots.Location = new System.Drawing.Point(12, 25);
            this.cbSlots.Name = "cbSlots";
            this.cbSlots.Size = new System.Drawing.Size(376, 21);
            this.cbSlots.TabIndex = 1;
            this.cbSlots.SelectedIndexChanged += new System.EventHandler(this.cbSlots_SelectedIndexChanged);
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(394, 24);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(87, 25);
            this.button1.TabIndex = 2;
            this.button1.Text = "Podpisz";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // timerLST
            // 
            this.timerLST.Interval = 2000;
            this.timerLST.Tick += new System.EventHandler(this.timerLST_Tick);
            // 
            // lbStatus
            // 
            this.lbStatus.AutoSize = true;
            this.lbStatus.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.lbStatus.ForeColor = System.Drawing.Color.Black;
            this.lbStatus.Location = new System.Drawing.Point(9, 52);
            this.lbStatus.Name = "lbStatus";
            this.lbStatus.Size = new System.Drawing.Size(203, 13);
            this.lbStatus.TabIndex = 3;
            this.lbStatus.Text = "Proszę włożyć kartę do czytnika...";
            this.lbStatus.Click += new System.EventHandler(this.lbStatus_Click);
            // 
            // button2
            // 
            this.button2.Location = new System.Drawing.Point(253, 52);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(135, 24);
            this.button2.TabIndex = 4;
            this.button2.Text = "Pokaż certyfikat";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // button3
            // 
            this.button3.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button3.Location = new System.Drawing.Point(394, 52);
            this.button3.Name = "button3";
            this.button3.Size = new System.Drawing.Size(87, 24);
            this.button3.TabIndex = 5;
            this.button3.Text = "Anuluj";
            this.button3.UseVisualStyleBackColor = true;
            // 
            // FrmSlots
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(493, 88);
            this.Controls.Add(this.button3);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.lbStatus);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.cbSlots);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "FrmSlots";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Wybór certyfikatu do podpisu";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FrmSlots_FormClosed);
            this.Load += new System.EventHandler(this.FrmSlots_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

    }

  

}
