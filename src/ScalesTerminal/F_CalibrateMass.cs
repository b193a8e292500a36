/*
 * Collects the reference weight's mass as text for calibration. Each edit of the box is passed to
 * F_SettinhsCalibrate.UpdateTextBoxForFloat, and OK stores the text in the public Mass field,
 * which the caller reads after ShowDialog returns.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ScalesTerminal
{
    /// <summary>
    /// Ввод массы эталонного груза для юстировки, кг
    /// </summary>
    public class F_CalibrateMass : Form
    {
        private System.ComponentModel.IContainer components;
        private Label lText;
        private TextBox tMass;
        private Button bOK;
        public string Mass = "";

        public F_CalibrateMass()
        {
            InitializeComponent();
        }

        private void tMass_TextChanged(object sender, EventArgs e)
        {
            F_SettinhsCalibrate.UpdateTextBoxForFloat(tMass, true);
        }

        private void bOK_Click(object sender, EventArgs e)
        {
            // Enter also lands here, since bOK is the AcceptButton. The text is stored unparsed,
            // and Mass stays empty if the form closes any other way.
            Mass = tMass.Text;
            DialogResult = DialogResult.OK;
            Close();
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
            tMass = new TextBox();
            bOK = new Button();
            SuspendLayout();
            // 
            // lText
            // 
            lText.BackColor = Color.Transparent;
            lText.Font = new Font("Arial Narrow", 14.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(204)));
            lText.ForeColor = Color.White;
            lText.Location = new Point(30, 15);
            lText.Name = "lText";
            lText.Size = new Size(305, 70);
            lText.Text = "Установите эталонный груз и введите его массу, кг:";
            lText.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // tMass
            // 
            tMass.BorderStyle = BorderStyle.None;
            tMass.Font = new Font("Arial Narrow", 18F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(204)));
            tMass.Location = new Point(106, 95);
            tMass.Name = "tMass";
            tMass.Size = new Size(150, 28);
            tMass.TabIndex = 0;
            tMass.TextAlign = HorizontalAlignment.Right;
            tMass.TextChanged += new EventHandler(tMass_TextChanged);
            // 
            // bOK
            // 
            bOK.BackColor = Color.Transparent;
            bOK.FlatAppearance.BorderSize = 0;
            bOK.FlatAppearance.MouseDownBackColor = Color.Transparent;
            bOK.FlatAppearance.MouseOverBackColor = Color.Transparent;
            bOK.FlatStyle = FlatStyle.Flat;
            bOK.Location = new Point(226, 149);
            bOK.Name = "bOK";
            bOK.Size = new Size(123, 47);
            bOK.TabIndex = 1;
            bOK.UseVisualStyleBackColor = false;
            bOK.Click += new EventHandler(bOK_Click);
            // 
            // F_CalibrateMass
            // 
            AcceptButton = bOK;
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            BackgroundImage = global::ScalesTerminal.Properties.Resources.DialogForm;
            BackgroundImageLayout = ImageLayout.Stretch;
            ClientSize = new Size(362, 204);
            Controls.Add(lText);
            Controls.Add(tMass);
            Controls.Add(bOK);
            DoubleBuffered = true;
            FormBorderStyle = FormBorderStyle.None;
            Name = "F_CalibrateMass";
            Text = "Юстировка";
            ResumeLayout(false);
            PerformLayout();
        }
        #endregion
    }
}
