/*
 * Runs a settings dialog with four panels (tare list, hot keys, calibration entry, scale
 * parameters), and each tab button calls RedrawAllTabs to show exactly one of them. Hot-key
 * controls edit the working copy sKey, while initKey is the baseline that store compares against
 * and cancel restores. Tare entries are loaded from DataTareStore into dGrid, whose last row is
 * always a blank editable entry row; adding or deleting a row writes the list back through
 * StoreTareData. Calibration entry compares a typed code with the scale's and closes the form with
 * isEnterCalibrate set on a match. Many handlers return early while the panelHotKeysSave or
 * panelWarning overlay is visible, and scales below protocol version 3 get only the hot-key tab.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace ScalesTerminal
{
    public partial class F_SettinhsCalibrate : Form
    {
        /// <summary>
        /// Selects which panel RedrawAllTabs makes visible.
        /// </summary>
        private enum AllTabs { TabInfo, TabHotKey, TabCalibrate, TabTare };
        /// <summary>
        /// Gives access to the scale (mParent.mScale) and to MainForm.SetTare.
        /// </summary>
        private MainForm mParent;
        /// <summary>
        /// Stored tare entries; ResetGrid reads it into the grid and StoreTareData rebuilds it from
        /// the grid rows.
        /// </summary>
        private List<TareData> mTareList;

        /// <summary>
        /// Working copy that the radio images, combo boxes and cancel button read and write.
        /// </summary>
        public KeyConfig sKey;
        /// <summary>
        /// Baseline for change detection; set at construction and moved forward each time a changed
        /// set is stored.
        /// </summary>
        public KeyConfig initKey;
        /// <summary>
        /// Snapshot of sKey taken on every store click, whether or not anything changed.
        /// </summary>
        public KeyConfig newKey;

        /// <summary>
        /// Set to true only when the entered calibration code matches the scale's, just before
        /// Close.
        /// </summary>
        public bool isEnterCalibrate;
        /// <summary>
        /// Read once in the constructor and used by UpdateMetrParameters; the tab and tare handlers
        /// query the scale's version again each time.
        /// </summary>
        private int ProtokolVersion;

        public void SetTop(bool _isTop)
        {
            TopMost = _isTop;
        }

        private Color BorderColor = Color.FromArgb(255, 0, 102, 179);

        /// <summary>
        /// sKey and initKey come from two separate Clone calls, so edits made through sKey leave
        /// the baseline unchanged until a store.
        /// </summary>
        public F_SettinhsCalibrate( MainForm _Parent, KeyConfig _key ) {
            InitializeComponent();
            this.DoubleBuffered = true;
            mParent = _Parent;
            
            sKey = (KeyConfig)_key.Clone();
            initKey = (KeyConfig)_key.Clone();
            
            ProtokolVersion = mParent.mScale.GetProt100Version();
        }

        /// <summary>
        /// mTareList must be set before ResetGrid, which iterates it; a null result from the store
        /// is replaced by an empty list so the grid still gets its entry row. The opening tab is
        /// hot keys below protocol version 3 and tare otherwise.
        /// </summary>
        private void F_SettinhsCalibrate_Load( object sender, EventArgs e ) {

            // Overrides the designer's 892x552 client size.
            ClientSize = new Size(900,551);
            mTareList = DataTareStore.GetTareData();
            if (mTareList == null)
            {
                mTareList = new List<TareData>();
            }
            ResetGrid();

            TopMost = true;
            panelWarning.Visible = false;
            UpdateMetrParameters();
            if (mParent.mScale.GetProt100Version() < 3)
            {
                RedrawAllTabs(AllTabs.TabHotKey);
            }
            else
            {
                RedrawAllTabs(AllTabs.TabTare);
            }
        }

      

        /// <summary>
        /// Builds the two columns and fills one read-only row per stored tare. TareValue is in
        /// grams and shown in kilograms with the "0.0##" format, so 1500 shows as 1.5, 1234 as
        /// 1.234 and 2000 as 2.0, using the current culture's decimal separator. AllowUserToAddRows
        /// is off, and a blank, editable, red row appended last stands in for the grid's own new
        /// row; the add, delete and double-click handlers all treat the last row as this entry row.
        /// </summary>
        private void ResetGrid()
        {
            DataGridViewColumn dataColumn1 = new DataGridViewColumn();
            dataColumn1.HeaderText = "Значение массы тары, кг.";
            dataColumn1.Width = 120;
            dataColumn1.Name = "syrifen";
            dataColumn1.Frozen = true;
            DataGridViewCell cellTemplate1 = new DataGridViewTextBoxCell();
            dataColumn1.CellTemplate = cellTemplate1;

            DataGridViewColumn dataColumn2 = new DataGridViewColumn();
            dataColumn2.HeaderText = "Наименование ";
            dataColumn2.Name = "name";
            dataColumn2.Width = 300;
            DataGridViewCell cellTemplate2 = new DataGridViewTextBoxCell();
            dataColumn2.CellTemplate = cellTemplate2;
            
            dGrid.Columns.Add(dataColumn1);
            dGrid.Columns.Add(dataColumn2);
            dGrid.AllowUserToAddRows = false;
            
            
            foreach (TareData t in mTareList)
            {
                dGrid.Rows.Add(new object[] { String.Format("{0:0.0##}", t.TareValue/1000.0), t.TareDescription });
                dGrid.Rows[dGrid.Rows.Count - 1].ReadOnly = true;
            }
            
            

            dGrid.Rows.Add(new object[] { "", "" });
            dGrid.Rows[dGrid.Rows.Count - 1].ReadOnly = false;
               
            dGrid.Rows[dGrid.Rows.Count - 1].DefaultCellStyle.ForeColor = Color.Red;
        }


        /// <summary>
        /// Rebuilds mTareList from every row except the last entry row and passes it to
        /// DataTareStore. Rows for which TareData.GetNewTareData returns null are dropped. With
        /// only the entry row present it stores an empty list and returns false; otherwise it
        /// returns the store's result, which the callers here ignore.
        /// </summary>
        private bool StoreTareData()
        {
            mTareList.Clear();

            if (dGrid.Rows.Count < 2)
            {
                DataTareStore.SetTareData(mTareList);
                return false;
            }

            for (int currentRow = 0; currentRow < dGrid.Rows.Count - 1; currentRow++)
            {
                TareData tmpTD = TareData.GetNewTareData(dGrid.Rows[currentRow].Cells[0].Value.ToString(), dGrid.Rows[currentRow].Cells[1].Value.ToString());
                if (tmpTD != null)
                {
                    mTareList.Add(tmpTD);
                }
            }

            return DataTareStore.SetTareData(mTareList);
        }

        /// <summary>
        /// Tab clicks are ignored while the save or warning overlay is open, so a dialog cannot be
        /// left behind a newly shown panel.
        /// </summary>
        private void bTabHotKey_Click(object sender, EventArgs e)
        {
            if (panelHotKeysSave.Visible) { return;  }
            if (panelWarning.Visible) { return;  }
            RedrawAllTabs(AllTabs.TabHotKey);
        }

        private void bTabCalibrate_Click(object sender, EventArgs e)
        {
            if (panelHotKeysSave.Visible) { return;  }
            if (panelWarning.Visible) { return; }
            // Below protocol version 3 the calibration tab is refused with a message box and the
            // current tab stays.
            if (mParent.mScale.GetProt100Version() < 3)
            {
                MessageBox.Show("Весы не поддерживают удаленную юстировку.\r\nЮстировка весов производится с панели блока управления.", "Ошибка",
                                MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            RedrawAllTabs(AllTabs.TabCalibrate);
        }

        private void bTabInfo_Click(object sender, EventArgs e)
        {
            if (panelHotKeysSave.Visible) { return;  }
            if (panelWarning.Visible) { return; }
            // Below protocol version 3 the info tab is refused as well, so the parameter labels
            // are never shown in that case.
            if (mParent.mScale.GetProt100Version() < 3)
            {
                MessageBox.Show("Весы не поддерживают передачу параметров", "Ошибка",
                                MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            RedrawAllTabs(AllTabs.TabInfo);
        }

        private void bInfoExit_Click( object sender, EventArgs e ) {

        }

        private void bExitHotKeys_Click( object sender, EventArgs e ) {
            this.Close();
        }

        private void F_SettinhsCalibrate_Shown( object sender, EventArgs e ) {

        }

        /// <summary>
        /// Point 0 shows picRadioZpt as on and Point 1 shows picRadioPoint as on, and the refresh
        /// redraws both images.
        /// </summary>
        private void bSetDivisionZpt_Click( object sender, EventArgs e ) {
            sKey.Point = 0;
            UpdateHotKeysParameters();
        }

        private void bSetDivisionPoint_Click( object sender, EventArgs e ) {
            sKey.Point = 1;
            UpdateHotKeysParameters();
        }

        /// <summary>
        /// Only fields are updated here: newKey takes the snapshot, and when IsKeysChanged finds a
        /// difference initKey becomes the new baseline, so a later cancel returns to this stored
        /// set. The overlay then shows the result text, and the radios and combos stay disabled
        /// until bEndOfHotKeySave_Click re-enables them.
        /// </summary>
        private void bStoreHotKeys_Click( object sender, EventArgs e ) {
            newKey = (KeyConfig)sKey.Clone();
            if (IsKeysChanged(newKey, initKey))
            {
                initKey = (KeyConfig)sKey.Clone();
                lTextPanelStoreHotKey.Text = "Параметры горячих клавиш сохранены!";
            }
            else
            {
                lTextPanelStoreHotKey.Text = "Параметры горячих клавиш не изменились.";
            }

            panelHotKeysSave.BringToFront();
            panelHotKeysSave.Visible = true;
            bEndOfHotKeySave.BringToFront();
            bEndOfHotKeySave.Visible = true;
            bEndOfHotKeySave.Enabled = true ;
            picRadioPoint.Enabled = picRadioZpt.Enabled = cCtrlKey.Enabled = cHotKey.Enabled = false;
        }

        /// <summary>
        /// Hides and repaints the tab buttons first, then hides the other panels, swaps the
        /// background only when the reference differs, and shows the chosen panel last; each Update
        /// forces an immediate repaint, so these steps draw in that order. The hot-key branch
        /// refreshes the controls from sKey before its panel appears, and the calibration branch
        /// focuses the code box. The tab buttons are shown again at the end, and the tab passed in
        /// is returned unchanged.
        /// </summary>
        private AllTabs RedrawAllTabs( AllTabs _tab ) {

            bTabInfo.Visible = bTabHotKey.Visible = bTabCalibrate.Visible = bTabTare.Visible = false;
            bTabInfo.Update();  bTabHotKey.Update();    bTabCalibrate.Update();  bTabTare.Update();
            
            switch( _tab ) {

                case AllTabs.TabInfo:
                    panelHotKeys.Visible = false;           panelHotKeys.Update();
                    panelCalibrate.Visible = false;         panelCalibrate.Update();
                    panelTare.Visible = false; panelTare.Update();
                    
                    if (this.BackgroundImage != Properties.Resources.SettingsParam) this.BackgroundImage = Properties.Resources.SettingsParam;
                    this.Update();

                    panelInfo.Visible = true;               panelInfo.Update();
                    break;

                case AllTabs.TabHotKey:
                    panelInfo.Visible = false;              panelInfo.Update();
                    panelCalibrate.Visible = false;         panelCalibrate.Update();
                    panelTare.Visible = false; panelTare.Update();
                    if (this.BackgroundImage != Properties.Resources.SettingsHotKey) this.BackgroundImage = Properties.Resources.SettingsHotKey;
                    this.Update();

                    UpdateHotKeysParameters();
                    panelHotKeys.Visible = true;            panelHotKeys.Update();

                    break;

                case AllTabs.TabCalibrate:
                    panelInfo.Visible = false;              panelInfo.Update();
                    panelHotKeys.Visible = false;           panelHotKeys.Update();
                    panelTare.Visible = false; panelTare.Update();
                    if (this.BackgroundImage != Properties.Resources.SettingsCalibrate) this.BackgroundImage = Properties.Resources.SettingsCalibrate;
                    this.Update();

                    panelCalibrate.Visible = true;          panelCalibrate.Update();
                    tEnterCalCode.Focus();
                    break;

                case AllTabs.TabTare:
                    panelInfo.Visible = false;              panelInfo.Update();
                    panelHotKeys.Visible = false;           panelHotKeys.Update();
                    panelCalibrate.Visible = false; panelCalibrate.Update();
                    
                    if (this.BackgroundImage != Properties.Resources.SettingsTare) this.BackgroundImage = Properties.Resources.SettingsTare;
                    this.Update();

                    panelTare.Visible = true; panelTare.Update();
                    break;
            }
            bTabInfo.Visible = bTabHotKey.Visible = bTabCalibrate.Visible = bTabTare.Visible = true;

            return _tab;
        }






        /// <summary>
        /// Splits the scale's parameter text on space, backslash, slash and '='. In double mode it
        /// returns the first token that parses after '.' is replaced by ',', returned in that comma
        /// form; whether the comma form parses depends on the current culture. In integer mode it
        /// returns the largest integer token: "Max=150/300" splits into Max, 150 and 300 and gives
        /// "300". The first integer is taken as is, later ones only if larger. Both modes return
        /// "0" when no token parses.
        /// </summary>
        private string GetParametr(iParam _p, bool _isDouble)
        {
            int _metr = 0;
            string[] strPars = mParent.mScale.GetMetrParam(_p).Split(new char[] { ' ', '\\', '/', '=' });

            if (_isDouble)
            {
                foreach (string ps in strPars)
                {
                    double dmin = 0;
                    string dmins = ps.Replace('.', ',');
                    if (Double.TryParse(dmins, out dmin))
                    {
                        return dmins;
                    }
                }
                return _metr.ToString();
            }
            else
            {
                bool isFi = false;
                foreach (string ps in strPars)
                {
                    int tmp = 0;
                    if (Int32.TryParse(ps, out tmp))
                    {
                        _metr = (isFi) ? Math.Max(tmp, _metr) : tmp;
                        isFi = true;
                    }
                }
                return _metr.ToString();
            }


        }

        /// <summary>
        /// Joins every numeric token with a backslash, keeping each token's original text, and
        /// appends " кг" for a token containing "kg" or " г" for one containing "g". The "kg" test
        /// comes first, so a kilogram token never also adds grams. Doubles are parsed with en-GB
        /// rules after ',' becomes '.'. For example, "e=0.02/0.05 kg" gives "0.02\0.05 кг". Finally
        /// every "-" gets a following space.
        /// </summary>
        private string GetParametr(iParam _p)
        {
            string resStr = "";
            string[] strPars = mParent.mScale.GetMetrParam(_p).Split(new char[] { ' ', '\\', '/', '=' });

            System.Globalization.CultureInfo fp = System.Globalization.CultureInfo.CreateSpecificCulture("en-GB");
            System.Globalization.NumberStyles ns = System.Globalization.NumberStyles.Number;
            
            foreach (string ps in strPars)
            {
                int tmpi = 0;
                double tmpd = 0;

                if (Int32.TryParse(ps, out tmpi))
                {
                    resStr = (resStr == "") ? ps : (resStr + @"\" + ps);
                }
                else if (Double.TryParse(ps.Replace(',', '.'), ns, fp, out tmpd))
                {
                    resStr = (resStr == "") ? ps : (resStr + @"\" + ps);
                }
                else if (ps.Contains("kg"))
                {
                    resStr += " кг";
                }
                else if (ps.Contains("g"))
                {
                    resStr += " г";
                }
            }
            resStr = resStr.Replace("-", "- ");

            return resStr;
        }

        /// <summary>
        /// Below version 3 only lWMax gets text (the CalCode parameter) and the other labels are
        /// blanked. Otherwise Max uses the largest-integer form, Min the first-double form, e and T
        /// the joined form with units, and the tare label gets a "0 " prefix in front of the T
        /// text.
        /// </summary>
        private void UpdateMetrParameters()
        {
            if (ProtokolVersion < 3)
            {

                lWMax.Text = String.Format("{0}", mParent.mScale.GetMetrParam(iParam.CalCode));
                lWMin.Text = lW_e.Text = lWTare.Text = lWCalCode.Text = lVerPO.Text = lKC_PO.Text = "";

            }
            else
            {
    
                lWMax.Text = String.Format("{0} кг", GetParametr(iParam.Max, false));
                lWMin.Text = String.Format("{0} кг", GetParametr(iParam.Min, true));
                lW_e.Text = String.Format("{0}", GetParametr(iParam.e));
                lWTare.Text = String.Format("0 {0}", GetParametr(iParam.T));
                lWCalCode.Text = String.Format("{0}", mParent.mScale.GetMetrParam(iParam.CalCode));
                lVerPO.Text = String.Format("{0}", mParent.mScale.GetMetrParam(iParam.PO_Ver));
                lKC_PO.Text = String.Format("{0}", mParent.mScale.GetMetrParam(iParam.PO_KS));
            }
         

        }

        /// <summary>
        /// Returns true as soon as any of the six compared fields differs.
        /// </summary>
        private bool IsKeysChanged(KeyConfig key1, KeyConfig key2)
        {
            if (key1.Point != key2.Point) { return true; }
            if (key1.Key != key2.Key) { return true; }
            if (key1.CntrlKey != key2.CntrlKey) { return true; }
            if (key1.KG_Enable != key2.KG_Enable) { return true; }
            if (key1.Top != key2.Top) { return true; }
            if (key1.KgOut != key2.KgOut) { return true; }
            return false;
        }

        /// <summary>
        /// A key code of 0 shows "&lt;Нет&gt;". Point == 1 shows picRadioPoint as on, and any other
        /// value shows picRadioZpt as on.
        /// </summary>
        private void UpdateHotKeysParameters() {
            // Only the low byte of Key is decoded as ASCII, so Key 66 shows "B"; .NET's ASCII
            // decoder turns bytes above 127 into '?'.
            byte[] sby = new byte[1];
            sby[0] = (byte)sKey.Key;
            char[] chArr = System.Text.Encoding.ASCII.GetString(sby).ToCharArray();

            cHotKey.Text = (chArr[0]) > 0 ? String.Format("{0}", chArr[0]) : "<Нет>";
            cCtrlKey.Text = ContrlKeys.GetTextCTRLKey(sKey.CntrlKey);

            if (sKey.Point == 1) {
                picRadioPoint.Image = Properties.Resources.Radio_On;
                picRadioZpt.Image = Properties.Resources.Radio_Off;
            }
            else {
                picRadioPoint.Image = Properties.Resources.Radio_Off;
                picRadioZpt.Image = Properties.Resources.Radio_On;
            }
        }

        /// <summary>
        /// A control-key item beginning with 'F' forces the hot key to "&lt;Нет&gt;" and disables
        /// it. Changing cHotKey.Text raises cHotKey_SelectedIndexChanged, which runs UpdateKeys as
        /// well. If nothing is selected, strSel is null, the exception is swallowed, and sKey is
        /// left unchanged.
        /// </summary>
        private void cCtrlKey_SelectedIndexChanged( object sender, EventArgs e ) {
            string strSel = (string)cCtrlKey.SelectedItem;
            try {
                if( strSel[0] == 'F' ) {
                    cHotKey.Text = "<Нет>";
                    cHotKey.Enabled = false;
                }
                else {
                    cHotKey.Enabled = true;
                }
                UpdateKeys();
            } catch  {

            }
        }

        private void cHotKey_SelectedIndexChanged( object sender, EventArgs e ) {
            // Reads the control-key combo's selection rather than this combo's, so with no control
            // key selected the exception is swallowed and UpdateKeys is skipped.
            string strSel = (string)cCtrlKey.SelectedItem;
            try {
                if( strSel[0] == 'F' ) {
                    cHotKey.Text = "<Нет>";
                }
                UpdateKeys();
            } catch  {

            }
        }

        /// <summary>
        /// Index 0 is "&lt;Нет&gt;" and maps to key 0. Other items are encoded as UTF-16
        /// little-endian, whose first byte is the character code for these ASCII letters: "B" gives
        /// 0x42, 0x00, so Key is 66, which UpdateHotKeysParameters decodes back to "B".
        /// </summary>
        private void UpdateKeys() {
            sKey.CntrlKey = ContrlKeys.GetCTRLKey( cCtrlKey.Text );
            sKey.Key = 0;
            if( cHotKey.SelectedIndex == 0 ) {
                sKey.Key = 0;
                return;
            }
            byte[] by = System.Text.Encoding.Unicode.GetBytes( cHotKey.Text );
            sKey.Key = by[0];
        }

        private void bExitCalibrate_Click( object sender, EventArgs e ) {
            Close();
        }

        private void bEnterCalibrate_Click( object sender, EventArgs e ) {
            EnterCalibrate();
        }

        /// <summary>
        /// Re-checks the overlays and the protocol version because the Enter key in the code box
        /// reaches here without going through the tab guards.
        /// </summary>
        private void EnterCalibrate()
        {
            if (panelHotKeysSave.Visible) { return;  }
            if (panelWarning.Visible) { return; }
            if (mParent.mScale.GetProt100Version() < 3)
            {
                MessageBox.Show("Функции удаленной юстировки не поддерживаются весами!", "Ошибка юстировки",
                                MessageBoxButtons.OK, MessageBoxIcon.Stop);
                return;

            }


            // An empty box is treated as code 1 rather than refused.
            if (tEnterCalCode.Text == "")
                tEnterCalCode.Text = "1";
            int tCalCode; int calCode;


            // Both values must parse as Int32 and be equal; a failed parse on either side counts
            // as a wrong code.
            if (Int32.TryParse(tEnterCalCode.Text, out tCalCode) &&
                    Int32.TryParse(mParent.mScale.GetCalCode(), out calCode) &&
                        tCalCode == calCode) 
              
            {
                isEnterCalibrate = true;
                Close();
            }
            else
            {
                // Clearing the box raises TextChanged on empty text, which UpdateTextBoxForFloat
                // leaves alone. The box stays disabled until bExitFromCal_Click re-enables it and
                // gives it focus again.
                ShowError("Введите верный код юстировки.");
                tEnterCalCode.Text = "";
                tEnterCalCode.Enabled = false;
                bExitFromCal.Focus();
            }
         }

        private void picRadioPoint_Click(object sender, EventArgs e)
        {
            if (panelHotKeysSave.Visible) { return;  }
            if (panelWarning.Visible) { return; }
            sKey.Point = 1;
            UpdateHotKeysParameters();
        }

        private void picRadioZpt_Click(object sender, EventArgs e)
        {
            if (panelHotKeysSave.Visible) { return;  }
            if (panelWarning.Visible) { return; }
            sKey.Point = 0;
            UpdateHotKeysParameters();
        }

        /// <summary>
        /// Closes the save overlay and re-enables exactly the controls that bStoreHotKeys_Click
        /// disabled.
        /// </summary>
        private void bEndOfHotKeySave_Click(object sender, EventArgs e)
        {
            panelHotKeysSave.Visible = false;
            picRadioPoint.Enabled = picRadioZpt.Enabled = cCtrlKey.Enabled = cHotKey.Enabled = true;
        }

        private void F_SettinhsCalibrate_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Clears the TopMost flag that Load set.
            TopMost = false;
        }

        private void bTabTare_Click(object sender, EventArgs e)
        {

            if (panelHotKeysSave.Visible) { return; }
            if (panelWarning.Visible) { return; }
            // Below protocol version 3 the tare tab is refused with a message box.
            if (mParent.mScale.GetProt100Version() < 3)
            {
                MessageBox.Show("Весы не поддерживают установку произвольной массы тыры.","Ошибка",
                                MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            RedrawAllTabs(AllTabs.TabTare);
        }

        private void bTareAdd_Click(object sender, EventArgs e)
        {
            if (panelHotKeysSave.Visible) { return;  }
            if (panelWarning.Visible) { return; }

            // Acts only when the selected row is the last entry row; a stored row selected means
            // nothing happens.
            int currentRow = dGrid.CurrentRow.Index;
            int dgRowCount = dGrid.Rows.Count;

            if (currentRow < (dgRowCount - 1)) return;
            
            string masst = "";
            string namet = "";
            
            try
            {
                // An empty cell's Value is null here, so ToString throws and the catch reports the
                // error.
                masst = dGrid.Rows[currentRow].Cells[0].Value.ToString();
            }
            catch
            {
                ShowError("Неправильное значение массы тары.");
                return;
            }

            try
            {
                namet = dGrid.Rows[currentRow].Cells[1].Value.ToString();
            }
            catch
            {
                ShowError("Не задано описание тары!");
                return;
            }

            double dmasst;
            // '.' becomes ',' before parsing, so whether input such as "1.5" is accepted depends
            // on the current culture.
            if (!Double.TryParse(masst.Replace('.', ','), out dmasst))
            {
                
                ShowError("Неправильное значение массы тары.");
                return;
            }
            if (namet == "")
            {
                ShowError("Не задано описание тары!");
                return;
            }
            // currentRow is reassigned to the row count. With two stored rows plus the entry row
            // the count is 3, so row 2 (the old entry row) is locked and turned navy, and the row
            // added next sits at index 3 as the new red entry row.
            currentRow   = dGrid.Rows.Count;
            dGrid.Rows[currentRow - 1].ReadOnly = true;
            dGrid.Rows[currentRow - 1].DefaultCellStyle.ForeColor = Color.Navy;

            dGrid.Rows.Add(new object[] { "", "" });
            dGrid.Rows[currentRow].ReadOnly = false;

            dGrid.Rows[currentRow].DefaultCellStyle.ForeColor = Color.Red;
            dGrid.Update();

            // Writes the list at once, so the new row is stored without a separate save step.
            StoreTareData();
        }

        /// <summary>
        /// Shows the warning overlay; while it is visible most handlers return early, until
        /// bExitFromCal_Click hides it.
        /// </summary>
        public void ShowError(string _message)
        {
            lWarningText.Text = _message;
            panelWarning.Visible = true;
            bExitFromCal.Visible = true;
            bExitFromCal.Enabled = true;
        }

        private void bTareDel_Click(object sender, EventArgs e)
        {
            if (panelHotKeysSave.Visible) { return; }
            if (panelWarning.Visible) { return; }

            int currentRow = dGrid.CurrentRow.Index;
            // The entry row cannot be deleted, so the grid always keeps it; the remaining rows are
            // stored again straight away.
            if (currentRow == (dGrid.Rows.Count - 1)) return;
            dGrid.Rows.RemoveAt(currentRow);
            StoreTareData();
        }

        private void bTareSet_Click(object sender, EventArgs e)
        {
            SetTare();
        }

        private void SetTare()
        {
            if (panelHotKeysSave.Visible) { return; }
            if (panelWarning.Visible) { return; }
            // An empty box is treated as a zero tare.
            if (tTareValue.Text == "") tTareValue.Text = "0.0";

            TareData tareValue = TareData.GetNewTareData(tTareValue.Text, "");
            if (tareValue != null)
            {
                // Kilograms in whole grams, truncated by TareData. Example: 1.2345 becomes 1234.
                int newTare = tareValue.TareValue;
                
                int maxTare;
                // GetParametr in integer mode always returns an int's text, so this parse succeeds
                // and the range check always runs. The limit is in grams: a T maximum of 30 gives
                // 30000, so an entry of 31 (31000 g) is refused. GetdTare is called before
                // setting, and its result is not used.
                if (Int32.TryParse(GetParametr(iParam.T, false), out maxTare))
                {
                    if (newTare > Math.Abs(maxTare * 1000))
                    {
                        ShowError("Значение массы тары за допустимым диапазоном.");
                        return;
                    }

                    mParent.mScale.GetdTare();
                }

                if (SetTare(newTare) != 0)
                {
                    ShowError("Ошибка установки тары");
                    return;
                }
            }
            else
            {
                ShowError("Ошибка ввода масса тары");
                return;
            }
        }

        /// <summary>
        /// Delegates to MainForm.SetTare; the callers here treat any non-zero result as failure.
        /// </summary>
        private int SetTare(int iTare)
        {
            return mParent.SetTare(iTare);
        }

        /// <summary>
        /// Applies the tare of a double-clicked stored row, with the same range check and error
        /// reporting as SetTare; the entry row is ignored.
        /// </summary>
        private void dGrid_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (panelHotKeysSave.Visible) { return; }
            if (panelWarning.Visible) { return; }

            int currentRow = dGrid.CurrentRow.Index;
            if (currentRow == (dGrid.Rows.Count - 1)) return;

            TareData dTare = TareData.GetNewTareData(dGrid.Rows[currentRow].Cells[0].Value.ToString(), "");
            if (dTare != null)
            {
                int newTare = dTare.TareValue;

                int maxTare;
                if (Int32.TryParse(GetParametr(iParam.T, false), out maxTare))
                {
                    if (newTare > Math.Abs(maxTare * 1000))
                    {
                        ShowError("Значение массы тары за допустимым диапазоном.");
                        return;
                    }

                    mParent.mScale.GetdTare();
                }

                if (SetTare(newTare) != 0)
                {
                    ShowError("Ошибка установки тары.");
                    return;
                }
            }
            else
            {
                ShowError("Ошибка ввода масса тары");
                return;
            }

            

        }

        /// <summary>
        /// Hides the warning; the code box is re-enabled only when EnterCalibrate had disabled it
        /// after a wrong code.
        /// </summary>
        private void bExitFromCal_Click(object sender, EventArgs e)
        {
            panelWarning.Visible = false;
            if (!tEnterCalCode.Enabled)
            {
                tEnterCalCode.Enabled = true;
                tEnterCalCode.Focus();
            }
        }

        private void lWarningText_Click(object sender, EventArgs e)
        {

        }

        private void panelCalibrate_Paint(object sender, PaintEventArgs e)
        {            
        }

        private void tTareValue_TextChanged(object sender, EventArgs e)
        {
           

            UpdateTextBoxForFloat(tTareValue, true);
           
        }

        /// <summary>
        /// Runs on every text change and removes the character before the caret when the text no
        /// longer matches: "12a" with the caret at 3 becomes "12" with the caret at 2. With the
        /// caret at 0 the whole text is cleared. In decimal mode one '.' or ',' is allowed after at
        /// least one digit, so ".5" is refused. Setting Text raises TextChanged again, so the check
        /// runs once more on the shortened text.
        /// </summary>
        public static void UpdateTextBoxForFloat(TextBox _textBox, bool isDecimalEnable)
        {
            string pattern = isDecimalEnable ? @"^\d+[\.,]?\d*$"  : @"^\d+$" ;
            
            if (!Regex.IsMatch(_textBox.Text, pattern, RegexOptions.Singleline))
            {
                if (_textBox.Text.Length > 0)
                {
                    int selStart = _textBox.SelectionStart;
                    if (selStart == 0)
                    {
                        _textBox.Text = "";
                        return;
                    }
                    _textBox.Text = _textBox.Text.Remove(selStart - 1, 1);
                    _textBox.SelectionStart = selStart - 1;
                }
            }
        }

        private void tEnterCalCode_TextChanged(object sender, EventArgs e)
        {
            // The calibration code box accepts digits only.
            UpdateTextBoxForFloat(tEnterCalCode, false);
        }

        private void tTareValue_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter in the tare box runs the same path as the set button.
            if (e.KeyCode == Keys.Return)
            { SetTare();  }
        }

        private void tEnterCalCode_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter in the code box runs the same check as the calibration button.
            if (e.KeyCode == Keys.Return)
            { EnterCalibrate(); }
        }

        /// <summary>
        /// Restores sKey from the last stored baseline and refreshes the controls; changes stored
        /// earlier in this session are kept.
        /// </summary>
        void bHotKeysCancel_Click(object sender, EventArgs e)
        {
            sKey = (KeyConfig)initKey.Clone();
            UpdateHotKeysParameters();
        }


    }
}
