/*
 * Borderless dialog that shows an error message over a stretched background image. The constructor
 * stores the text, and the Load handler copies it into the label, so the message appears only once
 * the form is shown.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ScalesTerminal
{
    public class ErrorShow : Form
    {
        private System.ComponentModel.IContainer components;
        private Button bClose;
        private Label lMessage;
        private string Message = "";

        public ErrorShow(string _message)
        {
            InitializeComponent();
            Message = _message;
        }

        private void bClose_Click(object sender, EventArgs e)
        {
            // Setting DialogResult to OK lets a ShowDialog caller read OK after Close.
            DialogResult = DialogResult.OK;
            Close();
        }

        private void ErrorShow_Load(object sender, EventArgs e)
        {
            lMessage.Text = Message;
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
            bClose = new Button();
            lMessage = new Label();
            SuspendLayout();
            // 
            // bClose
            // 
            bClose.BackColor = Color.Transparent;
            bClose.FlatAppearance.BorderSize = 0;
            bClose.FlatAppearance.MouseDownBackColor = Color.Transparent;
            bClose.FlatAppearance.MouseOverBackColor = Color.Transparent;
            bClose.FlatStyle = FlatStyle.Flat;
            bClose.Location = new Point(226, 149);
            bClose.Name = "bClose";
            bClose.Size = new Size(123, 47);
            bClose.TabIndex = 0;
            bClose.UseVisualStyleBackColor = false;
            bClose.Click += new EventHandler(bClose_Click);
            // 
            // lMessage
            // 
            lMessage.BackColor = Color.Transparent;
            lMessage.Font = new Font("Arial Narrow", 14.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(204)));
            lMessage.ForeColor = Color.White;
            lMessage.Location = new Point(30, 23);
            lMessage.Name = "lMessage";
            lMessage.Size = new Size(305, 123);
            lMessage.TabIndex = 1;
            lMessage.Text = "---";
            lMessage.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // ErrorShow
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            BackgroundImage = global::ScalesTerminal.Properties.Resources.DialogForm;
            BackgroundImageLayout = ImageLayout.Stretch;
            ClientSize = new Size(362, 204);
            Controls.Add(lMessage);
            Controls.Add(bClose);
            DoubleBuffered = true;
            FormBorderStyle = FormBorderStyle.None;
            Name = "ErrorShow";
            Text = "ErrorShow";
            TransparencyKey = Color.Yellow;            
            Load += new EventHandler(ErrorShow_Load);
            ResumeLayout(false);

        }
        #endregion
    }
}
