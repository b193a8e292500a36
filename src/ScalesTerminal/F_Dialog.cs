/*
 * Borderless dialog with one text label whose text is stored before the form loads. Load makes
 * yellow pixels transparent, sets isLoad and copies the stored text into the label, and
 * FormClosing clears isLoad.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ScalesTerminal
{
    public class F_Dialog : Form
    {
        public bool isLoad;
        private System.ComponentModel.IContainer components;
        private Label lText;
        private string m_text = "";

        public F_Dialog()
        {
            InitializeComponent();
        }
        public F_Dialog(string _text)
        {
            InitializeComponent();
            m_text = _text;
        }

        private void F_Dialog_Load(object sender, EventArgs e)
        {
            AllowTransparency = true;
            BackColor = Color.Yellow;
            TransparencyKey = BackColor;
            isLoad = true;
            lText.Text = m_text;
        }

        /// <summary>
        /// Stores the text and returns true only while isLoad is false; once Load has run, the call
        /// changes nothing and returns false, because the label is filled only in Load.
        /// </summary>
        public bool SetText(string _text)
        {
            if (!isLoad)
            {
                m_text = _text;
            }
            return !isLoad;
        }

        private void F_Dialog_KeyPress(object sender, KeyPressEventArgs e)
        {            
        }

        private void F_Dialog_MouseClick(object sender, MouseEventArgs e)
        {            
        }

        private void F_Dialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Clearing isLoad lets SetText store text again before the form is shown next.
            isLoad = false;
        }

        #region desiner 
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        private void InitializeComponent()
        {
            lText = new Label();
            SuspendLayout();
            // 
            // lText
            // 
            lText.Font = new Font("Arial Narrow", 24F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(204)));            
            lText.Location = new Point(22, 25);
            lText.Name = "lText";
            lText.Size = new Size(259, 90);
            lText.TabIndex = 0;
            lText.Text = "-";            
            lText.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // F_Dialog
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            BackgroundImage = global::ScalesTerminal.Properties.Resources.Dialog;
            BackgroundImageLayout = ImageLayout.Zoom;
            ClientSize = new Size(303, 144);
            ControlBox = false;            
            Controls.Add(lText);            
            DoubleBuffered = true;
            FormBorderStyle = FormBorderStyle.None;
            Name = "F_Dialog";
            FormClosing += new FormClosingEventHandler(F_Dialog_FormClosing);
            Load += new EventHandler(F_Dialog_Load);
            KeyPress += new KeyPressEventHandler(F_Dialog_KeyPress);
            MouseClick += new MouseEventHandler(F_Dialog_MouseClick);
            ResumeLayout(false);
        }
        #endregion
    }
}
