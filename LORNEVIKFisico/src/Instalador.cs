/*
 * Collects four install settings in a fixed-size dialog and exposes them through public properties
 * only after OK validates them. The caller reads rollback to learn whether those values can be
 * used.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace LORNEVIKFisico
{
    /// <summary>
    /// Install dialog shown by ProjectInstaller before the service is registered: asks for the
    /// portal address, the meter id, the sending interval (minutes) and the proxy. Closing it
    /// without OK leaves rollback true, so the install is rolled back.
    /// </summary>
    public class Instalador : Form
    {
        #region Propriedades
        public string URLPortal { get; set; }
        public int idBilhetador { get; set; }
        public int intervalo { get; set; }
        public string Proxy { get; set; }
        public bool rollback { get; set; }
        #endregion

        private TextBox txtURLPortal;
        private TextBox txtBilhetador;
        private TextBox txtIntervalo;
        private TextBox txtProxy;
        private Button btnOK;
        private Button btnCancelar;

        public Instalador()
        {
            rollback = true;
            InitializeComponent();
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            int id, minutos;
            // The portal address must not be blank, and the id and interval must parse as int
            // after trimming. For example, an interval of "15 " is read as 15, while "15m" fails.
            // Zero and negative numbers also pass. Proxy may be left empty. On failure the dialog
            // stays open and nothing is stored.
            if (string.IsNullOrEmpty(txtURLPortal.Text.Trim()) || !int.TryParse(txtBilhetador.Text.Trim(), out id) || !int.TryParse(txtIntervalo.Text.Trim(), out minutos))
            {
                MessageBox.Show("Informe o endereço do portal, o id do bilhetador e o intervalo (números).", "LORNEVIKFisico");
                return;
            }
            URLPortal = txtURLPortal.Text.Trim();
            idBilhetador = id;
            intervalo = minutos;
            Proxy = txtProxy.Text.Trim();
            // Cleared only after every property is set, so a caller that sees rollback false has a
            // complete set of values.
            rollback = false;
            this.Close();
        }

        private void btnCancelar_Click(object sender, EventArgs e)
        {
            // Escape also lands here, because btnCancelar is the form's CancelButton.
            rollback = true;
            this.Close();
        }

        private void InitializeComponent()
        {
            this.txtURLPortal = new TextBox();
            this.txtBilhetador = new TextBox();
            this.txtIntervalo = new TextBox();
            this.txtProxy = new TextBox();
            this.btnOK = new Button();
            this.btnCancelar = new Button();

            string[] rotulos = { "Endereço do portal:", "Id do bilhetador:", "Intervalo de envio (minutos):", "Proxy:" };
            TextBox[] campos = { txtURLPortal, txtBilhetador, txtIntervalo, txtProxy };
            for (int i = 0; i < campos.Length; i++)
            {
                Label lbl = new Label();
                lbl.Text = rotulos[i];
                lbl.Location = new Point(12, 18 + i * 32);
                lbl.Size = new Size(180, 20);
                campos[i].Location = new Point(195, 15 + i * 32);
                campos[i].Size = new Size(230, 20);
                this.Controls.Add(lbl);
                this.Controls.Add(campos[i]);
            }

            this.btnOK.Text = "OK";
            this.btnOK.Location = new Point(269, 148);
            this.btnOK.Size = new Size(75, 25);
            this.btnOK.Click += new EventHandler(this.btnOK_Click);

            this.btnCancelar.Text = "Cancelar";
            this.btnCancelar.Location = new Point(350, 148);
            this.btnCancelar.Size = new Size(75, 25);
            this.btnCancelar.Click += new EventHandler(this.btnCancelar_Click);

            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancelar);
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancelar;
            this.ClientSize = new Size(440, 188);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Instalação do LORNEVIKFisico";
        }
    }
}
