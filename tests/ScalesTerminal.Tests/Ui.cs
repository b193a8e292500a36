using System;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using ScalesSyrifen;
using TerminalStandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ScalesTerminal.Tests
{
    static class Ui
    {
        public const int Port = 5001;

        static Ui()
        {
            // An exception in a handler fails the test instead of opening an error dialog.
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.ThrowException);
        }

        /// <summary>
        /// The search pings a whole /24: it may only run in the namespace of stubs/netns.sh.
        /// </summary>
        public static void InNamespace()
        {
            Assert.Equal(new[] { IPAddress.Parse("192.0.2.1") }, Dns.GetHostEntry(Dns.GetHostName()).AddressList);
        }

        /// <summary>
        /// Pumps the message loop until _done holds; false after 20 s.
        /// </summary>
        public static bool Wait(Func<bool> _done)
        {
            Stopwatch _watch = Stopwatch.StartNew();
            while (!_done())
            {
                if (_watch.ElapsedMilliseconds > 20000) return false;
                Application.DoEvents();
                Thread.Sleep(20);
            }
            return true;
        }

        public static T Find<T>(Control _parent, string _name) where T : Control
        {
            return (T)_parent.Controls.Find(_name, true)[0];
        }

        /// <summary>
        /// Calls a control's protected On... method, as a user's action would.
        /// </summary>
        public static void Raise(Control _control, string _method, EventArgs _args)
        {
            _control.GetType().GetMethod(_method, BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { _args.GetType() }, null)
                .Invoke(_control, new object[] { _args });
        }

        /// <summary>
        /// Runs _act once on the first visible form of type T that _which accepts. It runs from a
        /// timer, so also inside ShowDialog.
        /// </summary>
        public static void OnShown<T>(Action<T> _act, Func<T, bool> _which = null) where T : Form
        {
            System.Windows.Forms.Timer _timer = new System.Windows.Forms.Timer { Interval = 100 };
            _timer.Tick += (s, e) =>
            {
                T _form = Application.OpenForms.OfType<T>().FirstOrDefault(_f => _f.Visible && (_which == null || _which(_f)));
                if (_form == null) return;
                _timer.Dispose();
                _act(_form);
            };
            _timer.Start();
        }

        /// <summary>
        /// A protocol connection to the stand-in, as the reader thread opens one.
        /// </summary>
        public static ScalesSyrifenLocal Open()
        {
            ScalesSyrifenLocal _link = new ScalesSyrifenLocal("127.0.0.1:" + Port);
            Assert.Equal(0, _link.OpenConnection());
            return _link;
        }

        /// <summary>
        /// Starts MainForm as the program does, its search finding a stand-in with the load given,
        /// runs _test and closes the window.
        /// </summary>
        public static void Run(int _load, Action<MainForm, Terminal> _test)
        {
            InNamespace();
            using (Terminal _terminal = new Terminal(Port, _load))
            {
                MainForm _form = new MainForm();
                try
                {
                    _form.Show();
                    Assert.True(Wait(() => _form.mScale != null && _form.mScale.GetAllScaleData().Error == 0 && _form.mScale.GetProt100Version() == 3));
                    _test(_form, _terminal);
                }
                finally
                {
                    _form.Close();
                }
            }
        }

        public static string Text(Control _parent, string _name)
        {
            return Find<Control>(_parent, _name).Text;
        }

        public static void Click(Control _parent, string _name)
        {
            Find<Button>(_parent, _name).PerformClick();
        }
    }

    /// <summary>
    /// The stand-in terminal and a Scale reading it.
    /// </summary>
    sealed class Device : IDisposable
    {
        public readonly Terminal Terminal;
        public readonly Scale Scale;

        public Device(int _load)
        {
            Terminal = new Terminal(Ui.Port, _load);
            Scale = new Scale("127.0.0.1:" + Ui.Port, 57600);
            if (!Ui.Wait(() => Scale.GetAllScaleData().Error == 0 && Scale.GetProt100Version() == 3))
            {
                Dispose();
                Assert.Fail("no reading from the stand-in");
            }
        }

        public void Dispose()
        {
            Scale.ScaleClose();
            Terminal.Dispose();
        }
    }
}
