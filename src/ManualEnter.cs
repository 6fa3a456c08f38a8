using System.Windows.Forms;

namespace ServiceProgramming
{
    /// <summary>
    /// Dialog that asks the operator to type a value; OK and Cancel close it.
    /// </summary>
    class ManualEnter : Form
    {
        private Label prompt;
        private MaskedTextBox input;

        #region Constructor
        /// <summary>
        /// Lays out the prompt, the input box and the OK and Cancel buttons.
        /// </summary>
        public ManualEnter()
        {
            prompt = new Label();
            prompt.SetBounds(12, 12, 360, 40);

            input = new MaskedTextBox();
            input.SetBounds(12, 56, 360, 20);

            Button ok = new Button();
            ok.Text = "OK";
            ok.DialogResult = DialogResult.OK;
            ok.SetBounds(216, 90, 75, 25);

            Button cancel = new Button();
            cancel.Text = "Cancel";
            cancel.DialogResult = DialogResult.Cancel;
            cancel.SetBounds(297, 90, 75, 25);

            ClientSize = new System.Drawing.Size(384, 127);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            AcceptButton = ok;
            CancelButton = cancel;
            Controls.AddRange(new Control[] { prompt, input, ok, cancel });
        }
        #endregion

        /// <summary>
        /// The prompt shown above the input box.
        /// </summary>
        public Label label1
        {
            get { return prompt; }
        }

        /// <summary>
        /// The input box.
        /// </summary>
        public MaskedTextBox mtbInput
        {
            get { return input; }
        }

        /// <summary>
        /// The text typed.
        /// </summary>
        public string sEnteredValue
        {
            get { return input.Text; }
        }
    }
}
