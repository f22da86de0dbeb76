/*
 * Modal dialog that asks for a port number. ShowForm pre-fills the text box from the caller's
 * value. The OK handler closes the dialog with OK only once the text parses as an integer;
 * otherwise it warns and stays open.
 */
using System;
using System.Windows.Forms;

namespace DorraRen {
  public partial class PortForm : Form {
    private int portNoFromEd = -1;



    public PortForm() {
      InitializeComponent();
    }

    public bool ShowForm(System.Windows.Forms.Form parentForm, ref int portNo){
      edPortNo.Text = portNo.ToString();
      portNoFromEd = -1;

      if (ShowDialog(parentForm) != System.Windows.Forms.DialogResult.OK) return false;

      // Only reached after btnOk_Click parsed the text. Any integer passes, including zero or
      // negatives.
      portNo = portNoFromEd;
      return true;
    }

    private void btnOk_Click(object sender, EventArgs e) {
      string txt = edPortNo.Text;
      if (txt != null && txt.Length > 0) {
        if (int.TryParse(txt, out portNoFromEd)) {
          DialogResult = DialogResult.OK;
          Close();
          return;
        }
      }

      MessageBox.Show(this, "Vnesi neko celo število.", "Napaka", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
      return;
    }
  }
}
