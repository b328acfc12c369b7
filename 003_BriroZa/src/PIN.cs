/*
 * Modal PIN prompt with a masked text box and OK and Anuluj buttons whose DialogResult closes the
 * form; Enter and Esc trigger those buttons.
 */
using System;
using System.Windows.Forms;

namespace BriroZa
{
    /// <summary>
    /// Okno pobrania numeru PIN karty. Wywołujący czyta txPIN po ShowDialog() == DialogResult.OK.
    /// </summary>
    public class PIN : Form
    {
        public System.Windows.Forms.TextBox txPIN;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button btOK;
        private System.Windows.Forms.Button btAnuluj;

        public PIN()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.txPIN = new System.Windows.Forms.TextBox();
            this.btOK = new System.Windows.Forms.Button();
            this.btAnuluj = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(9, 9);
            this.label1.Name = "label1";
            this.label1.Text = "Proszę podać PIN:";
            // 
            // txPIN
            // 
            this.txPIN.Location = new System.Drawing.Point(12, 25);
            this.txPIN.Name = "txPIN";
            this.txPIN.Size = new System.Drawing.Size(200, 20);
            this.txPIN.TabIndex = 0;
            this.txPIN.UseSystemPasswordChar = true;
            // 
            // btOK
            // 
            this.btOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btOK.Location = new System.Drawing.Point(56, 54);
            this.btOK.Name = "btOK";
            this.btOK.Size = new System.Drawing.Size(75, 24);
            this.btOK.TabIndex = 1;
            this.btOK.Text = "OK";
            // 
            // btAnuluj
            // 
            this.btAnuluj.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btAnuluj.Location = new System.Drawing.Point(137, 54);
            this.btAnuluj.Name = "btAnuluj";
            this.btAnuluj.Size = new System.Drawing.Size(75, 24);
            this.btAnuluj.TabIndex = 2;
            this.btAnuluj.Text = "Anuluj";
            // 
            // PIN
            // 
            this.AcceptButton = this.btOK;
            this.CancelButton = this.btAnuluj;
            this.ClientSize = new System.Drawing.Size(224, 88);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.txPIN);
            this.Controls.Add(this.btOK);
            this.Controls.Add(this.btAnuluj);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PIN";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "PIN";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
