/*
 * Drives the main window and its settings dialog end to end through the Ui helper, which hands
 * each test body a MainForm and the Terminal it reads. The first argument of Ui.Run is the load,
 * and the form shows it in kilograms with a comma and three decimals, so 1250 reads "1,250".
 * Dialogs that a button click opens are answered by handlers registered beforehand with
 * Ui.OnShown. Each handler must therefore be in place before the click that shows its form. The
 * values a handler captures are asserted only after that click has returned.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace ScalesTerminal.Tests
{
    public class MainFormTests
    {
        [Fact]
        public void StartShowsTheTerminalResizesAndClosesTheReader()
        {
            // Declared outside the lambda so that the check after Ui.Run can still reach the
            // form's scale once the form has gone.
            MainForm _closed = null;
            Ui.Run(1250, (_form, _terminal) =>
            {
                // The reader takes the first weight before the terminal's name and address.
                Assert.True(Ui.Wait(() => Ui.Text(_form, "lWeight") == "1,250" && Ui.Text(_form, "lName") == "1001, Весы 1"));
                // Both labels are compared in one assertion, so a failure shows the connection
                // text and the tare text together.
                Assert.Equal(new[] { "Ethernet:192.0.2.1:5001", "Тара: 0,000" }, new[] { Ui.Text(_form, "lConnection"), Ui.Text(_form, "lTare") });
                Assert.Equal(Color.Lime, Ui.Find<Label>(_form, "lStable").ForeColor);

                // The label's width and font size are captured before the resize, as the baseline
                // for the check below.
                Label _weight = Ui.Find<Label>(_form, "lWeight");
                float _font = _weight.Font.Size;
                int _width = _weight.Width;
                _form.ClientSize = new Size(_form.ClientSize.Width * 2, _form.ClientSize.Height * 2);
                // Doubling the client size must roughly double the label's width, allowing two
                // pixels of rounding, and must grow its font. For example, a width of 300 must
                // reach at least 598.
                Assert.True(Ui.Wait(() => _weight.Width >= _width * 2 - 2 && _weight.Font.Size > _font));
                _closed = _form;
            });
            // The scale's process must have stopped once the form closed, so this is checked only
            // after Ui.Run has returned.
            Assert.True(Ui.Wait(() => !_closed.mScale.GetScaleProcessStatus()));
        }

        [Fact]
        public void StartWithoutTerminalSaysNotFoundAndCloses()
        {
            Ui.InNamespace();
            string _message = null;
            // Reads the error's text and presses bClose. The handler is registered before Show
            // because the failed search happens while the form starts.
            Ui.OnShown<ErrorShow>(_e => { _message = Ui.Text(_e, "lMessage"); Ui.Click(_e, "bClose"); });
            MainForm _form = new MainForm();
            _form.Show();
            // Once the error is dismissed the form disposes itself, and mScale stays null because
            // no scale was found.
            Assert.True(Ui.Wait(() => _form.IsDisposed));
            Assert.Equal("Весы не найдены.", _message);
            Assert.Null(_form.mScale);
        }

        [Fact]
        public void ZeroButtonZeroesTheTerminal()
        {
            Ui.Run(1250, (_form, _terminal) =>
            {
                Ui.Click(_form, "bZero");
                // Zeroing with 1250 on the platform must bring the reading to 0,000 and light the
                // lZero indicator lime.
                Assert.True(Ui.Wait(() => Ui.Text(_form, "lWeight") == "0,000" && Ui.Find<Label>(_form, "lZero").ForeColor == Color.Lime));
            });
        }

        [Fact]
        public void SettingsSetTareByValueAndRefuseItBeyondT()
        {
            Ui.Run(1250, (_form, _terminal) =>
            {
                bool _entered = false;
                string _warning = null;
                // Three tares are tried in turn: "0,3" applied with Enter, "0.4" with a dot
                // applied with bTareSet, and "16", which is out of range and only raises a
                // warning.
                Ui.OnShown<F_SettinhsCalibrate>(_s =>
                {
                    TextBox _value = Ui.Find<TextBox>(_s, "tTareValue");
                    _value.Text = "0,3";
                    Ui.Raise(_value, "OnKeyDown", new KeyEventArgs(Keys.Return));
                    // This is checked inside the handler because the next tare overwrites 0,300
                    // before the handler returns.
                    _entered = Ui.Wait(() => _form.mScale.GetTare() == "0,300");
                    _value.Text = "0.4";
                    Ui.Click(_s, "bTareSet");
                    _value.Text = "16";
                    Ui.Click(_s, "bTareSet");
                    _warning = Ui.Text(_s, "lWarningText");
                    _s.Close();
                });
                Ui.Click(_form, "bSettings");
                Assert.True(_entered);
                Assert.Equal("Значение массы тары за допустимым диапазоном.", _warning);
                // 1,250 minus 0,400 is 0,850, which proves that "16" was refused and the 0,400
                // tare stayed in place.
                Assert.True(Ui.Wait(() => Ui.Text(_form, "lWeight") == "0,850" && Ui.Text(_form, "lTare") == "Тара: 0,400"));
            });
        }

        [Fact]
        public void TareListAddsAppliesAndDeletes()
        {
            // Starting from an empty stored list makes row 0 the entry added below.
            DataTareStore.SetTareData(new List<TareData>());
            Ui.Run(1250, (_form, _terminal) =>
            {
                List<TareData> _added = null, _left = null;
                Ui.OnShown<F_SettinhsCalibrate>(_s =>
                {
                    DataGridView _grid = Ui.Find<DataGridView>(_s, "dGrid");
                    // The grid's last row is the blank row where a new tare is typed. It is made
                    // current before its cells are filled.
                    DataGridViewRow _entry = _grid.Rows[_grid.Rows.Count - 1];
                    _grid.CurrentCell = _entry.Cells[0];
                    _entry.Cells[0].Value = "0,5";
                    _entry.Cells[1].Value = "Ящик";
                    Ui.Click(_s, "bTareAdd");
                    _added = DataTareStore.GetTareData();

                    _grid.CurrentCell = _grid.Rows[0].Cells[0];
                    // A double click on row 0 applies that tare to the terminal. The lTare check
                    // at the end depends on this step.
                    Ui.Raise(_grid, "OnMouseDoubleClick", new MouseEventArgs(MouseButtons.Left, 2, 0, 0, 0));
                    // The current cell is set again so that bTareDelete removes row 0.
                    _grid.CurrentCell = _grid.Rows[0].Cells[0];
                    Ui.Click(_s, "bTareDelete");
                    _left = DataTareStore.GetTareData();
                    _s.Close();
                });
                Ui.Click(_form, "bSettings");
                // Typed as 0,5 kg, the tare is stored as 500 grams.
                Assert.Equal(new[] { "500 Ящик" }, _added.Select(_t => _t.TareValue + " " + _t.TareDescription));
                Assert.Empty(_left);
                // Deleting the stored entry does not undo the tare already applied to the
                // terminal.
                Assert.True(Ui.Wait(() => Ui.Text(_form, "lTare") == "Тара: 0,500"));
            });
        }

        [Fact]
        public void InfoTabShowsMetrology()
        {
            // A load of 0 is enough here, since only the info tab's labels are read.
            Ui.Run(0, (_form, _terminal) =>
            {
                string[] _shown = null;
                bool _visible = false;
                Ui.OnShown<F_SettinhsCalibrate>(_s =>
                {
                    Ui.Click(_s, "bTabInfo");
                    _visible = Ui.Find<Panel>(_s, "panelInfo").Visible;
                    _shown = new[] { "lWMax", "lWMin", "lW_e", "lWTare", "lWCalCode", "lVerPO", "lKC_PO" }.Select(_n => Ui.Text(_s, _n)).ToArray();
                    _s.Close();
                });
                Ui.Click(_form, "bSettings");
                Assert.True(_visible);
                // "5\\10 г" is the text 5\10 г with a literal backslash.
                Assert.Equal(new[] { "30 кг", "0,04 кг", "5\\10 г", "0 - 15 кг", "123456", "1.03", "5A3C" }, _shown);
            });
        }

        [Fact]
        public void ProtocolBelow3RefusesTheTabs()
        {
            // No Terminal listens on port 1 of the loopback address, so this scale never connects.
            // Each tab button is then refused with an "Ошибка" message box.
            MainForm _form = new MainForm { mScale = new Scale("127.0.0.1:1", 57600) };
            F_SettinhsCalibrate _settings = new F_SettinhsCalibrate(_form, new KeyConfig());
            try
            {
                _settings.Show();
                List<string> _refused = new List<string>();
                foreach (string _tab in new[] { "bTabInfo", "bTabCalibrate", "bTabTare" })
                {
                    // A fresh handler is registered before each click and matches only forms
                    // titled "Ошибка". It records the tab button that raised the box, since each
                    // foreach iteration captures its own _tab.
                    Ui.OnShown<Form>(_m => { _refused.Add(_tab); _m.Close(); }, _m => _m.Text == "Ошибка");
                    Ui.Click(_settings, _tab);
                }
                Assert.Equal(new[] { "bTabInfo", "bTabCalibrate", "bTabTare" }, _refused);
                // After every refusal, the hot-key panel is still the one shown.
                Assert.True(Ui.Find<Panel>(_settings, "panelHotKeys").Visible);
            }
            finally
            {
                // The dialog and the scale are closed even when an assertion above fails.
                _settings.Close();
                _form.mScale.ScaleClose();
            }
        }
    
        [Fact]
        public void HotKeyConfigurationLastsAndChoosesTheSeparator()
        {
            // Removing KeyData.u7 starts the first run from default hot keys. The second run then
            // sees only what the first one stored.
            File.Delete(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "KeyData.u7"));
            string[] _typed = new string[2];
            string[] _shown = null;
            Ui.Run(1250, (_form, _terminal) =>
            {
                Ui.OnShown<F_SettinhsCalibrate>(_s =>
                {
                    Ui.Click(_s, "bTabHotKey");
                    // These indexes come back as ScrlLock and D when the second run reads the
                    // combo boxes.
                    Ui.Find<ComboBox>(_s, "cCtrlKey").SelectedIndex = 4;
                    Ui.Find<ComboBox>(_s, "cHotKey").SelectedIndex = 2;
                    Ui.Click(_s, "bSetDivisionPoint");
                    Ui.Click(_s, "bStoreHotKeys");
                    _s.Close();
                });
                Ui.Click(_form, "bSettings");
                // GetHotKeyText gives the current weight with the chosen separator: 1.250 after
                // bSetDivisionPoint and 1,250 after bSetDivisionZpt.
                _typed[0] = _form.GetHotKeyText();
            });
            // A new form loads the stored configuration, so the combo boxes show what the first
            // run stored.
            Ui.Run(1250, (_form, _terminal) =>
            {
                Ui.OnShown<F_SettinhsCalibrate>(_s =>
                {
                    Ui.Click(_s, "bTabHotKey");
                    _shown = new[] { Ui.Text(_s, "cCtrlKey"), Ui.Text(_s, "cHotKey") };
                    Ui.Click(_s, "bSetDivisionZpt");
                    Ui.Click(_s, "bStoreHotKeys");
                    _s.Close();
                });
                Ui.Click(_form, "bSettings");
                _typed[1] = _form.GetHotKeyText();
            });
            Assert.Equal(new[] { "ScrlLock", "D" }, _shown);
            Assert.Equal(new[] { "1.250", "1,250" }, _typed);
        }

        [Fact]
        public void RadioLightsTheChosenSeparator()
        {
            MainForm _form = new MainForm { mScale = new Scale("127.0.0.1:1", 57600) };
            // Point = 1 preselects the dot separator, so picRadioPoint starts lit.
            F_SettinhsCalibrate _settings = new F_SettinhsCalibrate(_form, new KeyConfig { Point = 1 });
            try
            {
                _settings.Show();
                // The pixel at (9, 8) of Radio_On serves as the sample that tells a lit radio
                // image from an unlit one.
                Color _on = Properties.Resources.Radio_On.GetPixel(9, 8);
                Func<string, bool> _lit = _name => ((Bitmap)Ui.Find<PictureBox>(_settings, _name).Image).GetPixel(9, 8) == _on;
                Assert.Equal(new[] { true, false }, new[] { _lit("picRadioPoint"), _lit("picRadioZpt") });
                Ui.Click(_settings, "bSetDivisionZpt");
                Assert.Equal(new[] { false, true }, new[] { _lit("picRadioPoint"), _lit("picRadioZpt") });
            }
            finally
            {
                _settings.Close();
                _form.mScale.ScaleClose();
            }
        }
    
        [Fact]
        public void CalibrationSendsTheReferenceMass()
        {
            Ui.Run(1250, (_form, _terminal) =>
            {
                string _result = null;
                Ui.OnShown<F_SettinhsCalibrate>(_s =>
                {
                    Ui.Click(_s, "bTabCalibrate");
                    Ui.Find<TextBox>(_s, "tEnterCalCode").Text = "123456";
                    Ui.Click(_s, "bEnterCalibrate");
                });
                // The correct code opens the mass dialog, and "2.5" with a dot is accepted as the
                // reference mass.
                Ui.OnShown<F_CalibrateMass>(_m => { Ui.Find<TextBox>(_m, "tMass").Text = "2.5"; Ui.Click(_m, "bOK"); });
                Ui.OnShown<ErrorShow>(_e => { _result = Ui.Text(_e, "lMessage"); Ui.Click(_e, "bClose"); });
                Ui.Click(_form, "bSettings");
                Assert.Equal("Юстировка выполнена.", _result);
                // After calibration, the 1250 load on the platform reads as the 2,500 reference.
                Assert.True(Ui.Wait(() => Ui.Text(_form, "lWeight") == "2,500"));
            });
        }

        [Fact]
        public void CalibrationRefusesAWrongCodeAndAnEmptyMass()
        {
            Ui.Run(1250, (_form, _terminal) =>
            {
                string _warning = null, _result = null;
                Ui.OnShown<F_SettinhsCalibrate>(_s =>
                {
                    Ui.Click(_s, "bTabCalibrate");
                    TextBox _code = Ui.Find<TextBox>(_s, "tEnterCalCode");
                    // A wrong code only raises a warning inside the dialog. bExitFromCal leaves
                    // that state so the right code can be tried.
                    _code.Text = "654321";
                    Ui.Click(_s, "bEnterCalibrate");
                    _warning = Ui.Text(_s, "lWarningText");
                    Ui.Click(_s, "bExitFromCal");
                    _code.Text = "123456";
                    Ui.Click(_s, "bEnterCalibrate");
                });
                // OK with tMass left empty must be refused with an error message.
                Ui.OnShown<F_CalibrateMass>(_m => Ui.Click(_m, "bOK"));
                Ui.OnShown<ErrorShow>(_e => { _result = Ui.Text(_e, "lMessage"); Ui.Click(_e, "bClose"); });
                Ui.Click(_form, "bSettings");
                Assert.Equal("Введите верный код юстировки.", _warning);
                Assert.Equal("Ошибка ввода массы груза.", _result);
                // Nothing was sent: the terminal still waits for the mass, and the weight is as it was.
                Assert.True(_terminal.Calibrating);
                Assert.Equal("1,250", _form.mScale.GetWegth());
            });
        }
    }
}
