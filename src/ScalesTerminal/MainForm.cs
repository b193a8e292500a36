/*
 * Shows a scale's live reading and types it into other windows on a hot key. On load it searches
 * for scales, opens the first usable one and starts a 200 ms timer that polls it; on Windows it
 * also installs a global low-level keyboard hook. mScale stays null when no scale is found, so the
 * timer and hook start only after it is set. The settings dialog may replace and save the hot-key
 * configuration or ask for calibration, which Calibrate then drives with a second dialog for the
 * reference mass.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ScalesTerminal
{
    public class MainForm : Form
    {
        public Scale mScale;
        /// <summary>
        /// Read once when the form is built; a missing or unreadable file gives a new KeyConfig.
        /// HookProc reads this field on every key press, so replacing the reference takes effect at
        /// once.
        /// </summary>
        private KeyConfig key = KeyConfigStore.GetKeyConfig();
        private List<LocSize> mLocSize = new List<LocSize>();
        private System.ComponentModel.IContainer components;
        private Timer tUpdate;
        private Label lName;
        private Label lConnection;
        private Label lWeight;
        private Label lStable;
        private Label lZero;
        private Label lNet;
        private Label lTare;
        private Button bZero;
        private Button bSettings;

        private delegate IntPtr LowLevelKeyboardProc(int nCode, IntPtr wParam, IntPtr lParam);
        [DllImport("user32.dll")]
        private static extern IntPtr SetWindowsHookEx(int idHook, LowLevelKeyboardProc lpfn, IntPtr hMod, uint dwThreadId);
        [DllImport("user32.dll")]
        private static extern bool UnhookWindowsHookEx(IntPtr hhk);
        [DllImport("user32.dll")]
        private static extern IntPtr CallNextHookEx(IntPtr hhk, int nCode, IntPtr wParam, IntPtr lParam);
        [DllImport("user32.dll")]
        private static extern short GetAsyncKeyState(int vKey);
        [DllImport("kernel32.dll")]
        private static extern IntPtr GetModuleHandle(string lpModuleName);
        private const int WH_KEYBOARD_LL = 13, WM_KEYDOWN = 0x100, WM_SYSKEYDOWN = 0x104;
        // Kept in a field so that the collector does not take the delegate the hook calls.
        private LowLevelKeyboardProc mHookProc;
        /// <summary>
        /// Stays zero off Windows or when SetWindowsHookEx fails, and FormClosing checks for that
        /// before unhooking.
        /// </summary>
        private IntPtr mHook = IntPtr.Zero;

        public MainForm()
        {
            InitializeComponent();
            // The weight's font is fitted to the widest reading, not to the text of the moment.
            mLocSize.Add(new LocSize(lWeight, "-88,888", (Control)this));
            foreach (Control _c in Controls)
            {
                if (_c != lWeight) mLocSize.Add(new LocSize(_c, true, (Control)this));
            }
        }

        /// <summary>
        /// Called by the settings dialog with the tare in grams; returns the code of Scale.SetTare.
        /// </summary>
        public int SetTare(int _tare)
        {
            return mScale.SetTare(_tare);
        }

        private void MainForm_Load(object sender, EventArgs e)
        {
            // DoEvents lets the waiting dialog paint before GetScales blocks the UI thread for the
            // search.
            F_Dialog _dialog = new F_Dialog("Поиск весов...");
            _dialog.Show();
            Application.DoEvents();
            List<ScaleData> _list = new ScaleSearchList().GetScales();
            _dialog.Close();

            // Only the first entry that is a scale and has a non-empty Connection is used.
            ScaleData _scale = _list.Find(_s => _s.IsScale && _s.Connection != "");
            if (_scale == null)
            {
                Errors.ShowErrorDialog("Весы не найдены.");
                // Close is posted rather than called, so it runs after Load returns. Closing this
                // main form ends Application.Run and the program.
                BeginInvoke(new Action(Close));
                return;
            }
            mScale = new Scale(_scale.Connection, _scale.Is57600 ? 57600 : 4800);
            tUpdate.Start();
            // Mono has no user32: the hot key works on Windows only.
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                // Thread id 0 makes the hook global, so keys are seen whichever window has focus.
                mHookProc = HookProc;
                mHook = SetWindowsHookEx(WH_KEYBOARD_LL, mHookProc, GetModuleHandle(null), 0);
            }
        }

        /// <summary>
        /// Types the weight into the active window on the chosen key while the modifier is held, or
        /// on the modifier alone when no key is chosen.
        /// </summary>
        private IntPtr HookProc(int nCode, IntPtr wParam, IntPtr lParam)
        {
            // A negative nCode must be passed straight on. Key-up messages are ignored, so the
            // weight is typed on key-down only.
            if (nCode >= 0 && ((int)wParam == WM_KEYDOWN || (int)wParam == WM_SYSKEYDOWN))
            {
                // The first field of the KBDLLHOOKSTRUCT at lParam is the virtual-key code.
                int _vk = Marshal.ReadInt32(lParam);
                // Low-level hooks report the left or right CTRL code, so a generic CntrlKey
                // accepts either. For example, CntrlKey 17 with a press of Right CTRL (163) counts
                // as the modifier.
                bool _modifier = _vk == key.CntrlKey ||
                    (key.CntrlKey == (int)Keys.ControlKey && (_vk == (int)Keys.LControlKey || _vk == (int)Keys.RControlKey));
                // With Key 0 the modifier's own key-down fires. Otherwise Key must go down while
                // GetAsyncKeyState reports CntrlKey held (high bit set, so the short is negative);
                // for example, Key 70 (F) with CntrlKey PrintScreen fires only while PrtScr is
                // down. Typing is posted so that the hook returns at once.
                if (key.Key == 0 ? _modifier : _vk == key.Key && GetAsyncKeyState(key.CntrlKey) < 0)
                    BeginInvoke(new Action(() => SendKeys.SendWait(GetHotKeyText())));
            }
            // Called for every event, so the hot key is not swallowed and still reaches the active
            // window.
            return CallNextHookEx(mHook, nCode, wParam, lParam);
        }

        /// <summary>
        /// The weight as the hot key types it, with the decimal separator that Point chooses.
        /// </summary>
        internal string GetHotKeyText()
        {
            string _weight = mScale.GetWegth();
            // For example, "12,345" becomes "12.345" when Point is 1, and "12.345" becomes
            // "12,345" for any other Point.
            return key.Point == 1 ? _weight.Replace(',', '.') : _weight.Replace('.', ',');
        }

        private void tUpdate_Tick(object sender, EventArgs e)
        {
            WData _data = mScale.GetAllScaleData();
            lWeight.Text = _data.Error == 0 ? _data.Weigth : String.Format("Ошибка {0}", _data.Error);
            lTare.Text = String.Format("Тара: {0}", _data.Tare);
            lStable.ForeColor = _data.isStable ? Color.Lime : Color.DimGray;
            lZero.ForeColor = _data.isZero ? Color.Lime : Color.DimGray;
            lNet.ForeColor = _data.isTare ? Color.Lime : Color.DimGray;
            lName.Text = mScale.GetNameAndID();
            lConnection.Text = mScale.GetConnection();
        }

        private void bZero_Click(object sender, EventArgs e)
        {
            mScale.SetZero();
        }

        private void bSettings_Click(object sender, EventArgs e)
        {
            using (F_SettinhsCalibrate _settings = new F_SettinhsCalibrate(this, key))
            {
                _settings.ShowDialog();
                // A non-null newKey is used from now on even when saving fails, in which case it
                // lasts only until exit.
                if (_settings.newKey != null)
                {
                    key = _settings.newKey;
                    if (!KeyConfigStore.SetKeyConfig(key)) Errors.ShowErrorDialog("Не удалось сохранить горячие клавиши.");
                }
                if (_settings.isEnterCalibrate) Calibrate();
            }
        }

        /// <summary>
        /// Puts the terminal into calibration mode with the code the dialog accepted, then sends the
        /// mass of the reference weight, typed in kilograms, in grams.
        /// </summary>
        private void Calibrate()
        {
            // The text from GetCalCode is parsed to an int and sent back to EnterCalibrate. A
            // false result stops before the mass dialog.
            if (!mScale.EnterCalibrate(Int32.Parse(mScale.GetCalCode())))
            {
                Errors.ShowErrorDialog(String.Format("Ошибка входа в юстировку, код {0}.", mScale.GetErrorCode()));
                return;
            }
            string _mass;
            using (F_CalibrateMass _form = new F_CalibrateMass())
            {
                _form.ShowDialog();
                _mass = _form.Mass;
            }
            // Kilograms to whole grams by truncation, as the tare.
            TareData _grams = TareData.GetNewTareData(_mass, "");
            if (_grams == null)
            {
                Errors.ShowErrorDialog("Ошибка ввода массы груза.");
                return;
            }
            // TareValue, the grams, goes to SetCalibrate, and both outcomes are reported through
            // Errors.ShowErrorDialog.
            if (mScale.SetCalibrate(_grams.TareValue))
                Errors.ShowErrorDialog("Юстировка выполнена.");
            else
                Errors.ShowErrorDialog(String.Format("Ошибка юстировки, код {0}.", mScale.GetErrorCode()));
        }

        private void MainForm_Resize(object sender, EventArgs e)
        {
            foreach (LocSize _l in mLocSize) _l.Resize();
        }

        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The timer stops first so no tick polls the scale while it closes. mScale is null
            // when no scale was found.
            tUpdate.Stop();
            if (mHook != IntPtr.Zero) UnhookWindowsHookEx(mHook);
            // The reader thread is a foreground thread and would keep the process alive.
            if (mScale != null) mScale.ScaleClose();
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
            components = new System.ComponentModel.Container();
            tUpdate = new Timer(components);
            lName = new Label();
            lConnection = new Label();
            lWeight = new Label();
            lStable = new Label();
            lZero = new Label();
            lNet = new Label();
            lTare = new Label();
            bZero = new Button();
            bSettings = new Button();
            SuspendLayout();
            // 
            // tUpdate
            // 
            tUpdate.Interval = 200;
            tUpdate.Tick += new EventHandler(tUpdate_Tick);
            // 
            // lName
            // 
            lName.Font = new Font("Arial Narrow", 12F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(204)));
            lName.ForeColor = Color.White;
            lName.Location = new Point(12, 9);
            lName.Name = "lName";
            lName.Size = new Size(370, 28);
            lName.Text = "-";
            lName.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // lConnection
            // 
            lConnection.Font = new Font("Arial Narrow", 12F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(204)));
            lConnection.ForeColor = Color.White;
            lConnection.Location = new Point(388, 9);
            lConnection.Name = "lConnection";
            lConnection.Size = new Size(200, 28);
            lConnection.Text = "-";
            lConnection.TextAlign = ContentAlignment.MiddleRight;
            // 
            // lWeight
            // 
            lWeight.Font = new Font("Arial Narrow", 72F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(204)));
            lWeight.ForeColor = Color.Lime;
            lWeight.Location = new Point(12, 44);
            lWeight.Name = "lWeight";
            lWeight.Size = new Size(576, 120);
            lWeight.Text = "-";
            lWeight.TextAlign = ContentAlignment.MiddleRight;
            // 
            // lStable
            // 
            lStable.Font = new Font("Arial Narrow", 14.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(204)));
            lStable.ForeColor = Color.DimGray;
            lStable.Location = new Point(12, 172);
            lStable.Name = "lStable";
            lStable.Size = new Size(100, 32);
            lStable.Text = "Стаб.";
            // 
            // lZero
            // 
            lZero.Font = new Font("Arial Narrow", 14.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(204)));
            lZero.ForeColor = Color.DimGray;
            lZero.Location = new Point(118, 172);
            lZero.Name = "lZero";
            lZero.Size = new Size(100, 32);
            lZero.Text = "Ноль";
            // 
            // lNet
            // 
            lNet.Font = new Font("Arial Narrow", 14.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(204)));
            lNet.ForeColor = Color.DimGray;
            lNet.Location = new Point(224, 172);
            lNet.Name = "lNet";
            lNet.Size = new Size(100, 32);
            lNet.Text = "Нетто";
            // 
            // lTare
            // 
            lTare.Font = new Font("Arial Narrow", 14.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(204)));
            lTare.ForeColor = Color.White;
            lTare.Location = new Point(338, 172);
            lTare.Name = "lTare";
            lTare.Size = new Size(250, 32);
            lTare.Text = "Тара:";
            lTare.TextAlign = ContentAlignment.MiddleRight;
            // 
            // bZero
            // 
            bZero.Font = new Font("Arial Narrow", 14.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(204)));
            bZero.ForeColor = Color.White;
            bZero.Location = new Point(12, 226);
            bZero.Name = "bZero";
            bZero.Size = new Size(180, 50);
            bZero.Text = "Ноль";
            bZero.UseVisualStyleBackColor = true;
            bZero.Click += new EventHandler(bZero_Click);
            // 
            // bSettings
            // 
            bSettings.Font = new Font("Arial Narrow", 14.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(204)));
            bSettings.ForeColor = Color.White;
            bSettings.Location = new Point(408, 226);
            bSettings.Name = "bSettings";
            bSettings.Size = new Size(180, 50);
            bSettings.Text = "Настройки";
            bSettings.UseVisualStyleBackColor = true;
            bSettings.Click += new EventHandler(bSettings_Click);
            // 
            // MainForm
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.FromArgb(30, 50, 70);
            ClientSize = new Size(600, 288);
            Controls.Add(lName);
            Controls.Add(lConnection);
            Controls.Add(lWeight);
            Controls.Add(lStable);
            Controls.Add(lZero);
            Controls.Add(lNet);
            Controls.Add(lTare);
            Controls.Add(bZero);
            Controls.Add(bSettings);
            DoubleBuffered = true;
            Name = "MainForm";
            Text = "Весовой терминал";
            FormClosing += new FormClosingEventHandler(MainForm_FormClosing);
            Load += new EventHandler(MainForm_Load);
            Resize += new EventHandler(MainForm_Resize);
            ResumeLayout(false);
        }
        #endregion
    }
}
