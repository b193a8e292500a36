/*
 * Drives one weighing scale over a ScalesSyrifenLocal link from a dedicated reader thread, and
 * lets other threads read its latest values and ask it to run commands. The constructor starts
 * ReadThread, which loops forever: it connects, reads the scale's info and parameters, then polls
 * the weight (and, on protocol versions up to 2, the tare) whenever no command is pending. Public
 * methods such as SetTare, WriteName or ReadSettings hand a command to that thread by setting a
 * flag and its value in the shared _command_flags object. They then poll every 20 ms until the
 * thread clears the flag and _busy drops, and read _error or _value_error for the outcome.
 * Readings are kept in the private Weigth object and device data in Info; the reader thread writes
 * both under locks and the getters return their fields directly.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using System.Windows.Forms;
using ScalesSyrifen;

/// <summary>
/// Kind of attached device found in the serial ID list by Info.UpdateTypeDLC. NO_DLC is the default
/// value, so it is also what GetDLCType returns before any ID list has been read.
/// </summary>
public enum TypeDLC { NO_DLC, DLC_A, DLC_TB, DLC_4D }
/// <summary>
/// Selects which metrology string GetMetrParam returns. CalCode maps to the same value that
/// GetCalCode returns.
/// </summary>
public enum iParam { Max, Min, e, T, Fix, PO_Ver, PO_KS, CalCode }

public class Scale
{
    /// <summary>
    /// Device description and metrology strings. The reader thread writes them under lock (mInfo),
    /// and the getters below read them.
    /// </summary>
    Info mInfo = new Info();
    /// <summary>
    /// Latest weight and tare reading. The reader thread updates it, and the Get* weight accessors
    /// and GetAllScaleData read it.
    /// </summary>
    Weigth mWeigth = new Weigth();

    /// <summary>
    /// Replaced by reference each time the reader thread gets a successful ReadSerialIDs. A failed
    /// read keeps the previous list.
    /// </summary>
    public List<Dev_info> Scale_IDs = new List<Dev_info>();

    /// <summary>
    /// Mailbox shared by caller threads and the reader thread. Request flags and their values go in
    /// one direction, and _busy, _error and _value_error come back.
    /// </summary>
    private _command_flags Flags = new _command_flags();
    private Thread ThreadReadScaleProcess;
    private EthernetParam mEthParam = new EthernetParam();
    private WifiParam mWifiParam = new WifiParam();
    private string _connection = "";
    /// <summary>
    /// Ends the connected inner loop of ReadThread when set. Set on a read error code below 100 and
    /// after a successful calibration or range write.
    /// </summary>
    bool isError = false;
    int _baude;

    /// <summary>
    /// Body of the reader thread. The outer loop opens the link, reads info, system info and
    /// parameters, takes a first reading, then enters an inner loop. The inner loop alternates
    /// weight polling with pending commands until an error ends it. Commands are only carried out
    /// in that inner loop, so callers keep waiting while the scale is disconnected.
    /// </summary>
    public void ReadThread(string connect, int baude)
    {
        // The link is disposed only when this method returns, which happens only from the
        // ThreadAbortException handler.
        using (ScalesSyrifenLocal scalesSyrifenLocal = new ScalesSyrifenLocal(connect, baude))
        {
            // Declared outside the loop so the count of consecutive 125 results survives
            // reconnects.
            int error125Count = 0;
            while (true)
            {
                try
                {
                    // A failed open sets Error to 1 and waits a second here, plus the second at
                    // the end of the pass, before the next attempt.
                    if (scalesSyrifenLocal.OpenConnection() != 0)
                    {
                        lock (mWeigth)
                            mWeigth.Error = 1;
                        Thread.Sleep(1000);
                    }
                    else
                    {
                        // Resets the link state before the three info reads.
                        scalesSyrifenLocal.Reset();
                        // All three reads are attempted even after one fails. Any failure closes
                        // the link, and the outer loop retries after its one-second pause.
                        bool isInfoRead = true;
                        if (scalesSyrifenLocal.ReadScaleInfo() != 0)
                        {
                            isInfoRead = false;
                        }
                        if (scalesSyrifenLocal.ReadScaleSystemInfo() != 0)
                        {
                            isInfoRead = false;
                        }
                        if (scalesSyrifenLocal.ReadScaleParameters() != 0)
                        {
                            isInfoRead = false;
                        }
                        if (!isInfoRead)
                        {
                            scalesSyrifenLocal.CloseConnection();
                        }
                        else
                        {
                            // Clears the previous reading so Error is -1 until the first read
                            // below sets it. A result of 100 or more other than 125 leaves it at
                            // -1.
                            mWeigth.Reset();
                            int readResult = scalesSyrifenLocal.ReadSyrifen();
                            // A non-zero code below 100, or 125, counts as a link failure and
                            // closes the connection. Codes of 100 and above other than 125 fall
                            // through, and the session continues. The first two 125 codes in a row
                            // are reported as 123, and only the third is shown as 125.
                            // error125Count goes back to 0 only on another failure code below
                            // 100, not on a successful read.
                            if ((readResult < 100 || readResult == 125) && readResult != 0)
                            {
                                lock (mWeigth)
                                {
                                    if (readResult == 125)
                                    {
                                        if (error125Count < 2)
                                        {
                                            readResult = 123;
                                            error125Count++;
                                        }
                                    }
                                    else
                                    {
                                        error125Count = 0;
                                    }
                                    mWeigth.Error = readResult;
                                }
                                scalesSyrifenLocal.CloseConnection();
                            }
                            else
                            {
                                lock (mWeigth)
                                {
                                    if (readResult == 0)
                                    {
                                        // From protocol version 3 the weight reply also carries
                                        // the tare, so SetWeigthTare fills both. Older versions
                                        // read the tare separately inside the inner loop.
                                        if (scalesSyrifenLocal.mConnection.P100Version > 2)
                                            mWeigth.SetWeigthTare(scalesSyrifenLocal);
                                        else
                                            mWeigth.SetWeigth(scalesSyrifenLocal);
                                        mWeigth.Error = 0;
                                    }
                                }
                                // Sum of the displayed weight and tare. On versions up to 2, dTare
                                // stays 0 after Reset because SetTare never sets it, so this is
                                // just dWeigth.
                                double weight = mWeigth.dWeigth + mWeigth.dTare;
                                double threshold = 0;

                                // Читаємо параметри метрології для вагової панелі v3+
                                if (scalesSyrifenLocal.mConnection.P100Version > 2)
                                {
                                    if (scalesSyrifenLocal.ReadBaseParameters() == 0)
                                    {
                                        // Threshold is a fiftieth of the NPV value, made negative.
                                        // For example, an NPV of 3000 gives -60. If
                                        // ReadBaseParameters fails, or the version is 2 or lower,
                                        // the threshold stays 0.
                                        threshold = -(scalesSyrifenLocal.Metrologic_Par.GetScaleNPV() / 50.0);
                                    }
                                }

                                // Якщо вага нижче порогу, скидаємо в нуль і чекаємо
                                if (weight <= threshold && weight < 0)
                                {
                                    mWeigth.Reset();  // Скидаємо вагу в нуль
                                    scalesSyrifenLocal.ResetDevice();  // Реініціалізуємо вагову панель
                                    scalesSyrifenLocal.CloseConnection();  // Закриваємо з'єднання
                                    Thread.Sleep(1000);  // Чекаємо перед наступним циклом
                                }
                                else
                                {
                                    // Refreshes the attached device list and the DLC type before
                                    // polling starts.
                                    if (scalesSyrifenLocal.ReadSerialIDs() == 0)
                                    {
                                        Scale_IDs = scalesSyrifenLocal.Scale_IDs;
                                        lock (mInfo)
                                            mInfo.UpdateTypeDLC(Scale_IDs);
                                    }
                                    if (scalesSyrifenLocal.mConnection.P100Version > 2)
                                    {
                                        // Re-reads the base parameters so
                                        // UpdateParametersFromScale copies fresh metrology values.
                                        // The result code is not checked.
                                        scalesSyrifenLocal.ReadBaseParameters();
                                    }
                                    lock (mInfo)
                                        mInfo.UpdateParametersFromScale(scalesSyrifenLocal);
                                    isError = false;
                                    // Each pass runs at most one weight poll, then every pending
                                    // command in a fixed order: zero, tare, parameters, level,
                                    // angle calibration, name, calibration, enter calibration,
                                    // range, settings, angle.
                                    while (!isError)
                                    {

                                        int res = 0;

                                        // SetBusy recomputes _busy from the pending flags. The
                                        // weight poll runs only when nothing is pending, so a
                                        // waiting command goes straight to the link. This call
                                        // also releases a caller whose command branch below never
                                        // called SetBusy.
                                        if (!Flags.SetBusy())
                                        {
                                            /// READ WEIGHT 
                                            Thread.Sleep(100);
                                            // A zero result updates the reading. Any other code is
                                            // stored in Error, and only codes below 100 end the
                                            // loop. Unlike the first read, 125 here stays in the
                                            // loop and is not turned into 123.
                                            res = scalesSyrifenLocal.ReadSyrifen();
                                            if (res == 0)
                                            {
                                                lock (mWeigth)
                                                {
                                                    if (scalesSyrifenLocal.mConnection.P100Version > 2)
                                                        mWeigth.SetWeigthTare(scalesSyrifenLocal);
                                                    else
                                                        mWeigth.SetWeigth(scalesSyrifenLocal);
                                                    mWeigth.Error = 0;
                                                }
                                            }
                                            else 
                                            {
                                                lock (mWeigth)
                                                    mWeigth.Error = res; 

                                                // Leaving the loop closes the link, and the outer
                                                // loop reconnects after a second and re-reads all
                                                // info.
                                                if(res < 100) isError = true;
                                            }

                                            Thread.Sleep(20);
                                            // Older protocol versions send the tare in a separate
                                            // reply. A failed tare read is ignored and keeps the
                                            // previous tare text.
                                            if (scalesSyrifenLocal.mConnection.P100Version <= 2)
                                            {
                                                /// READ TARE
                                                res = scalesSyrifenLocal.ReadTare();
                                                if (res == 0)
                                                {
                                                    lock (mWeigth)
                                                    {
                                                        mWeigth.SetTare(scalesSyrifenLocal);
                                                    }
                                                }
                                            }
                                        }
                                        // Zeroing gives the caller no outcome. The WriteZero
                                        // result is dropped and _error is cleared either way.
                                        if (Flags._set_zero)
                                        {
                                            res = scalesSyrifenLocal.WriteZero();
                                            lock (Flags)
                                            {
                                                Flags._set_zero = false;
                                                Flags._error = false;
                                                Flags.SetBusy();
                                            }
                                        }
                                        if (Flags._set_tare)
                                        {
                                            // On failure the device code goes to _value_error,
                                            // which SetTare returns to its caller.
                                            res = scalesSyrifenLocal.WriteTare(Flags._value_tare);
                                            lock (Flags)
                                            {
                                                Flags._set_tare = false;
                                                if (res == 0)
                                                {
                                                    Flags._error = false;
                                                }
                                                else
                                                {
                                                    Flags._error = true;
                                                    Flags._value_error = res;
                                                }
                                                Flags.SetBusy();
                                            }
                                        }
                                        // The flag is cleared before the read. On version 2 or
                                        // lower nothing is read, _error stays false, and the
                                        // caller is released by the SetBusy at the top of the next
                                        // pass.
                                        if (Flags._get_param)
                                        {
                                            lock (Flags)
                                            {
                                                Flags._get_param = false;
                                            }
                                            if (scalesSyrifenLocal.mConnection.P100Version > 2)
                                            {
                                                if ((res = scalesSyrifenLocal.ReadBaseParameters()) == 0)
                                                {
                                                    lock (mInfo)
                                                        mInfo.UpdateParametersFromScale(scalesSyrifenLocal);
                                                    Flags._error = false;
                                                    Flags.SetBusy();
                                                }
                                                else
                                                {
                                                    Flags._error = true;
                                                    Flags._value_error = res;
                                                    Flags.SetBusy();
                                                }
                                            }
                                        }
                                        if (Flags._get_level)
                                        {
                                            lock (Flags)
                                            {
                                                Flags._get_level = false;
                                            }
                                            // Uses the _init byte that GetLevel4D stored with the
                                            // request. The level is copied into mInfo only on
                                            // success, so GetLevel4D returns the previous value
                                            // after a failure.
                                            if (scalesSyrifenLocal.Read4DLevel(Flags._value_level) == 0)
                                            {
                                                lock (mInfo)
                                                    mInfo.Level4D = scalesSyrifenLocal.Level_4D;
                                                lock (Flags)
                                                {
                                                    Flags._error = false;
                                                    Flags.SetBusy();
                                                }
                                            }
                                            else
                                            {
                                                lock (Flags)
                                                {
                                                    Flags._error = true;
                                                    Flags.SetBusy();
                                                }
                                            }
                                        }
                                        if (Flags._set_angle_calibrate)
                                        {
                                            lock (Flags)
                                            {
                                                Flags._set_angle_calibrate = false;
                                            }
                                            // On success, keeps the angle the library reports as
                                            // last calibrated, which GetLastAngle returns.
                                            if (scalesSyrifenLocal.Write4DCalibrateAngle() == 0)
                                            {
                                                lock (mInfo)
                                                    mInfo.LastCalibrate4DAngle = scalesSyrifenLocal.LastCalibrateAngle;
                                                lock (Flags)
                                                {
                                                    Flags._error = false;
                                                    Flags.SetBusy();
                                                }
                                            }
                                            else
                                            {
                                                lock (Flags)
                                                {
                                                    Flags._error = true;
                                                    Flags.SetBusy();
                                                }
                                            }
                                        }
                                        if (Flags._set_name)
                                        {
                                            // The flag is cleared and the caller released whatever
                                            // the write returns. The parameters are then re-read
                                            // after 50 ms so mInfo.Name reflects what the scale
                                            // now holds.
                                            res = scalesSyrifenLocal.WriteScaleName(Flags._value_name);
                                            if (res == 0)
                                            {
                                                lock (Flags)
                                                {
                                                    Flags._set_name = false;
                                                    Flags._error = false;
                                                    Flags.SetBusy();
                                                }
                                            }
                                            else
                                            {
                                                lock (Flags)
                                                {
                                                    Flags._set_name = false;
                                                    Flags._error = true;
                                                    Flags.SetBusy();
                                                }
                                            }
                                            Thread.Sleep(50);
                                            // A failed re-read marks _error. This happens after
                                            // SetBusy above has already cleared _busy.
                                            if (scalesSyrifenLocal.ReadScaleParameters() != 0)
                                            {
                                                lock (Flags)
                                                {
                                                    Flags._error = true;
                                                }
                                            }
                                            else
                                            {
                                                lock (mInfo)
                                                {
                                                    mInfo.Name = scalesSyrifenLocal.ScaleMain_Par.Name;
                                                }
                                            }
                                            Thread.Sleep(50);
                                        }
                                        if (Flags._set_calibrate)
                                        {
                                            res = scalesSyrifenLocal.WriteCalibrate(Flags._value_calibrate);
                                            if (res == 0)
                                            {
                                                lock (Flags)
                                                {
                                                    Flags._set_calibrate = false;
                                                    Flags._error = false;
                                                    Flags.SetBusy();
                                                }
                                                // Setting isError after a successful calibration
                                                // ends the inner loop once the remaining flags in
                                                // this pass are done. The link is closed and the
                                                // outer loop reconnects and reloads the info and
                                                // parameters.
                                                isError = true;
                                            }
                                            else
                                            {
                                                lock (Flags)
                                                {
                                                    Flags._set_calibrate = false;
                                                    Flags._error = true;
                                                    Flags._value_error = res;
                                                    Flags.SetBusy();
                                                }
                                            }
                                        }
                                        if (Flags._set_enter_calibrate)
                                        {
                                            // Shares _value_calibrate with the calibration write.
                                            // Unlike the write, success keeps the link open and
                                            // polling goes on.
                                            res = scalesSyrifenLocal.EnterCalibrate(Flags._value_calibrate);
                                            if (res == 0)
                                            {
                                                lock (Flags)
                                                {
                                                    Flags._set_enter_calibrate = false;
                                                    Flags._error = false;
                                                    Flags.SetBusy();
                                                }
                                            }
                                            else
                                            {
                                                lock (Flags)
                                                {
                                                    Flags._set_enter_calibrate = false;
                                                    Flags._error = true;
                                                    Flags._value_error = res;
                                                    Flags.SetBusy();
                                                }
                                            }
                                        }
                                        if (Flags._set_diap)
                                        {
                                            // Convert.ToByte throws OverflowException for values
                                            // outside 0 to 255. The general catch at the bottom of
                                            // the outer loop handles that by resetting the reading
                                            // and closing the link.
                                            res = scalesSyrifenLocal.WriteDiap(Convert.ToByte(Flags._value_diap));
                                            if (res == 0)
                                            {
                                                lock (Flags)
                                                {
                                                    Flags._set_diap = false;
                                                    Flags._error = false;
                                                    Flags.SetBusy();
                                                }
                                                // A successful range write also ends the inner loop,
                                                // so the next connection re-reads parameters for the
                                                // new range.
                                                isError = true;
                                            }
                                            else
                                            {
                                                lock (Flags)
                                                {
                                                    Flags._set_diap = false;
                                                    Flags._error = true;
                                                    Flags._value_error = res;
                                                    Flags.SetBusy();
                                                }
                                            }
                                        }
                                        if (Flags._get_settings)
                                        {
                                            // Results are OR-ed, so any non-zero code among these
                                            // four reads marks the request failed; for example, 0
                                            // | 5 gives 5. ReadSerialIDs is checked on its own and
                                            // is not part of res. _value_error is not set here.
                                            res = scalesSyrifenLocal.ReadEthernetSettings();
                                            res |= scalesSyrifenLocal.ReadWifiSSID();
                                            res |= scalesSyrifenLocal.ReadWifiIP();
                                            if (scalesSyrifenLocal.ReadSerialIDs() == 0)
                                            {
                                                Scale_IDs = scalesSyrifenLocal.Scale_IDs;
                                                lock (mInfo)
                                                    mInfo.UpdateTypeDLC(Scale_IDs);
                                            }
                                            res |= scalesSyrifenLocal.ReadScaleSystemInfo();
                                            res |= scalesSyrifenLocal.ReadScaleState();
                                            lock (mEthParam)
                                            {
                                                // The fields take the library's parameter objects by
                                                // reference, so GetEthernetSettings and
                                                // GetWifiSettings return those same objects.
                                                mEthParam = scalesSyrifenLocal.ETH_Par;
                                            }
                                            lock (mWifiParam)
                                            {
                                                mWifiParam = scalesSyrifenLocal.WiFi_Par;
                                            }
                                            lock (Flags)
                                            {
                                                Flags._get_settings = false;
                                                Flags._error = res != 0;
                                                Flags.SetBusy();
                                            }
                                        }
                                        if (Flags._get_angle)
                                        {
                                            lock (Flags)
                                                Flags._get_angle = false;

                                            // Reads the angle selected by the byte ReadAngle
                                            // stored. On success, a clone of the library's data is
                                            // stored so later reads by the library do not change
                                            // what GetRealData returns.
                                            if (scalesSyrifenLocal.ReadAngle(Flags._get_angle_value) == 0)
                                            {
                                                lock (mInfo)
                                                    mInfo.real_DLC_Data = (Real_DLC_Data)scalesSyrifenLocal.RealDLCData.Clone();
                                                lock (Flags)
                                                {
                                                    Flags._error = false;
                                                    Flags.SetBusy();
                                                    // Skips the failure block below and starts the next
                                                    // pass. This branch is the last command in the pass.
                                                    continue;
                                                }
                                            }
                                            lock (Flags)
                                            {
                                                Flags._error = true;
                                                Flags.SetBusy();
                                            }
                                        }
                                    }
                                    scalesSyrifenLocal.CloseConnection();
                                }
                            }
                        }
                    }

                    // Pause between connection cycles. An exception skips it, so the generic catch
                    // retries at once.
                    Thread.Sleep(1000);
                }
                catch(ThreadAbortException)
                {
                    mWeigth.Reset();
                    scalesSyrifenLocal.CloseConnection();
                    return;
                }
                catch
                {
                    mWeigth.Reset();
                    scalesSyrifenLocal.CloseConnection();
                }
			}
		}
	}

    /// <summary>
    /// Unlike the other requests, this one calls SetBusy before checking _busy. It therefore
    /// refuses when any flag is pending, including a zero request that SetZero left unsignalled. It
    /// then waits with no timeout until the reader thread has carried out the command.
    /// </summary>
    public bool EnterCalibrate(int _value)
    {
        Flags.SetBusy();
        if (Flags._busy)
            return false;
        lock (Flags)
        {
            Flags._value_calibrate = _value;
            Flags._set_enter_calibrate = true;
            Flags._error = false;
            Flags._value_error = 0;
            Flags.SetBusy();
        }
        // There is no timeout. The wait ends only once the reader thread, in its connected inner
        // loop, clears the last pending flag.
        while (Flags._busy)
        {
            Thread.Sleep(20);
        }
        return !Flags._error;
    }
    public void Start()
    {

    }

    /// <summary>
    /// Starts the reader thread at once. IsBackground is false, so the thread keeps the process
    /// running until ScaleClose aborts it.
    /// </summary>
    public Scale(string connection, int baude)
    {
        _connection = connection;
        _baude = baude;
        ThreadReadScaleProcess = new Thread(() => this.ReadThread(this._connection, this._baude));
        ThreadReadScaleProcess.IsBackground = false;
        ThreadReadScaleProcess.Start();
	}

    /// <summary>
    /// Tells whether the reader thread is alive, sleeping or not. An exception while reading the
    /// state gives false.
    /// </summary>
    public bool GetScaleProcessStatus()
    {
        try
        {
            if (ThreadReadScaleProcess.IsAlive) return true;
        }
        catch { }
        return false;
    }

    /// <summary>
    /// Raises ThreadAbortException in the reader thread, whose handler closes the link and returns.
    /// </summary>
    public void ScaleClose()
    {
        ThreadReadScaleProcess.Abort();
    }

    /// <summary>
    /// Returns -1 when another command is pending, 0 when the tare write succeeded, and otherwise
    /// the device's error code. It blocks until the reader thread handles the request.
    /// </summary>
    public int SetTare(int _tareValue)
    {
        if (Flags._busy)
        {
            return -1;
        }
        lock (Flags)
        {
            Flags._value_tare = _tareValue;
            Flags._set_tare = true;
            Flags._error = false;
            Flags._value_error = 0;
            Flags.SetBusy();
        }
        while (Flags._busy)
        {
            Thread.Sleep(20);
        }
        if (!Flags._error)
        {
            return 0;
        }
        return Flags._value_error;
    }

    /// <summary>
    /// Fire-and-forget. It sets only the flag, without touching _busy or waiting. The reader thread
    /// sees it at its next SetBusy call, skips that pass's weight poll, and writes the zero.
    /// </summary>
    public void SetZero()
    {
        lock (Flags)
        {
            Flags._set_zero = true;
        }
    }

    /// <summary>
    /// Returns -1 when busy, 0 on success, and otherwise the error code from ReadBaseParameters. On
    /// protocol version 2 or lower nothing is read and the result is 0.
    /// </summary>
    public int ReadParameters()
    {
        if (Flags._busy)
        {
            return -1;
        }
        lock (Flags)
        {
            Flags._get_param = true;
            Flags._error = false;
            Flags._value_error = 0;
            Flags.SetBusy();
        }
        while (Flags._busy)
        {
            Thread.Sleep(20);
        }
        if (!Flags._error)
        {
            return 0;
        }
        return Flags._value_error;
    }

    /// <summary>
    /// With isFull false, the result is true whenever the request was accepted, even if some reads
    /// failed. Only a busy refusal returns false then.
    /// </summary>
    public bool ReadSettings(bool isFull)
    {
        if (Flags._busy)
        {
            return false;
        }
        lock (Flags)
        {
            Flags._get_settings = true;
            Flags._error = false;
            Flags._value_error = 0;
            Flags.SetBusy();
        }
        while (Flags._busy)
        {
            Thread.Sleep(20);
        }
        return !isFull || !Flags._error;
    }

    /// <summary>
    /// Both accessors return the same CalCode string. For version 3 or higher it is the numeric
    /// part taken by ConvertCalCode; otherwise it is the CalibrationCode as text.
    /// </summary>
    public string GetCalCode()
    {
        return mInfo.CalCode;
    }
    public string GetCalCodeInt()
    {
        return mInfo.CalCode;
    }


    /// <summary>
    /// Joins ID and name with a comma and a space; for example, ID "1234" and name "Lab" give
    /// "1234, Lab".
    /// </summary>
    public string GetNameAndID()
    {
        return mInfo.ID + ", " + mInfo.Name;
    }

    public string GetName()
    {
        return mInfo.Name;
    }

    public Real_DLC_Data GetRealData()
    {
        return mInfo.real_DLC_Data;
    }

    public string GetIDN()
    {
        return mInfo.IDN;
    }
    public string GetAdapterName()
    {
        return mInfo.FullName;
    }
    public string GetProductionDate()
    {
        return mInfo.ProductionDate;
    }
    public bool WriteName(string _name)
    {
        if (Flags._busy)
        {
            return false;
        }
        lock (Flags)
        {
            Flags._value_name = _name;
            Flags._set_name = true;
            Flags._error = false;
            Flags._value_error = 0;
            Flags.SetBusy();
        }
        while (Flags._busy)
        {
            Thread.Sleep(20);
        }
        return !Flags._error;
    }

    /// <summary>
    /// The angle is cast to a byte. In the default unchecked context only the low 8 bits survive,
    /// so 300 becomes 44.
    /// </summary>
    public bool ReadAngle(int _angle)
    {
        if (Flags._busy)
        {
            return false;
        }
        lock (Flags)
        {
            Flags._get_angle = true;
            Flags._error = false;
            Flags._value_error = 0;
            Flags._get_angle_value = (byte)_angle;
            Flags.SetBusy();
        }
        while (Flags._busy)
        {
            Thread.Sleep(20);
        }
        return !Flags._error;
    }

    public EthernetParam GetEthernetSettings()
    {
        return mEthParam;
    }

    public WifiParam GetWifiSettings()
    {
        return mWifiParam;
    }

    /// <summary>
    /// Success makes the reader thread drop and reopen the connection, so readings pause for about
    /// a second afterwards.
    /// </summary>
    public bool WriteDiap(int _diap)
    {
        if (Flags._busy)
        {
            return false;
        }
        lock (Flags)
        {
            Flags._value_diap = _diap;
            Flags._set_diap = true;
            Flags._error = false;
            Flags._value_error = 0;
            Flags.SetBusy();
        }
        while (Flags._busy)
        {
            Thread.Sleep(20);
        }
        return !Flags._error;
    }

    /// <summary>
    /// Reset to 0 at the start of each request. Only the tare, parameter, calibration,
    /// enter-calibration and range branches set it, so the other failures leave it at 0.
    /// </summary>
    public int GetErrorCode()
    {
        return Flags._value_error;
    }

    /// <summary>
    /// Waits with no timeout. On success the reader thread then closes and reopens the link, so
    /// weight readings pause for about a second afterwards.
    /// </summary>
    public bool SetCalibrate(int _value)
    {
        if (Flags._busy)
        {
            return false;
        }
        lock (Flags)
        {
            Flags._value_calibrate = _value;
            Flags._set_calibrate = true;
            Flags._error = false;
            Flags._value_error = 0;
            // Setting _busy first is overwritten by SetBusy, which yields true anyway because
            // _set_calibrate is now set.
            Flags._busy = true;
            Flags.SetBusy();
        }
        while (Flags._busy)
        {
            Thread.Sleep(20);
        }
        return !Flags._error;
    }

    public bool SetAngleCalibrate()
    {
        if (Flags._busy)
        {
            return false;
        }
        lock (Flags)
        {
            Flags._set_angle_calibrate = true;
            Flags._error = false;
            Flags._value_error = 0;
            Flags._busy = true;
            Flags.SetBusy();
        }
        while (Flags._busy)
        {
            Thread.Sleep(20);
        }
        return !Flags._error;
    }

    public bool GetZero() { return mWeigth.isZero; }
    public bool GetNet() { return mWeigth.isNet; }

    /// <summary>
    /// Returns -1 when busy. Otherwise it returns mInfo.Level4D after the request, which is the
    /// previous value after a failed read and -1 if no read has ever succeeded.
    /// </summary>
    public int GetLevel4D(byte _init)
    {
        if (Flags._busy)
        {
            return -1;
        }
        lock (Flags)
        {
            Flags._get_level = true;
            Flags._value_level = _init;
            Flags._error = false;
            Flags._value_error = 0;
            Flags.SetBusy();
        }
        while (Flags._busy)
        {
            Thread.Sleep(20);
        }
        return mInfo.Level4D;
    }

    public double GetdWegth() { return mWeigth.dWeigth; }
    public string GetWegth() { return mWeigth.sWeigth; }
    public int GetProt100Version() { return mInfo.Version; }
    public bool GetStable() { return mWeigth.isStable; }
    public string GetTare() { return mWeigth.sTare; }
    public double GetdTare() { return mWeigth.dTare; }

    /// <summary>
    /// Returns one metrology string from mInfo. These are empty strings on protocol version 2 or
    /// lower, and an enum value outside the listed cases gives "".
    /// </summary>
    public string GetMetrParam(iParam _param)
    {
        switch (_param)
        {
            case iParam.Max:
                return mInfo.MetrMax;
            case iParam.Min:
                return mInfo.MetrMin;
            case iParam.e:
                return mInfo.Metr_e;
            case iParam.T:
                return mInfo.MetrTare;
            case iParam.Fix:
                return mInfo.Metr_Fix;
            case iParam.PO_Ver:
                return mInfo.Metr_PO_Ver;
            case iParam.PO_KS:
                return mInfo.Metr_PO_KS;
            case iParam.CalCode:
                return mInfo.CalCode;
        }
        return "";
    }

    public string GetID() { return mInfo.ID; }
    /// <summary>
    /// Combines the interface name and the connection string; for example, "USB" and "COM3" give
    /// "USB:COM3".
    /// </summary>
    public string GetConnection() { return $"{mInfo.Interface}:{mInfo.Connection}"; }
    public int GetLastAngle()
    {
        return mInfo.LastCalibrate4DAngle;
    }

    /// <summary>
    /// Snapshot for callers. isTare carries the net flag, and isTareValueEnable tells whether sTare
    /// holds a number rather than the "TARE" placeholder.
    /// </summary>
    public WData GetAllScaleData()
    {
        return new WData()
        {
            Tare = mWeigth.sTare,
            Weigth = mWeigth.sWeigth,
            dWeigth = mWeigth.dWeigth,
            isTare = mWeigth.isNet,
            isZero = mWeigth.isZero,
            isTareValueEnable = mWeigth.iTare,
            isStable = mWeigth.isStable,
            Error = mWeigth.Error,
            P100Version = mInfo.Version,
        };
    }

    public TypeDLC GetDLCType()
    {
        return mInfo.typeDLC;
    }


    /// <summary>
    /// Latest decoded reading. Integer weight and tare from the library are scaled by the Division
    /// code into a double and a matching fixed-decimal string.
    /// </summary>
    private class Weigth
    {
        public string sWeigth = "";
        public string sTare = "";
        public double dWeigth;
        public double dTare;
        public bool iTare;
        public bool isZero;
        public bool isNet;
        public bool isStable;
        /// <summary>
        /// -1 means no reading yet, 0 a good reading, 20 an unknown division code. Other values are
        /// link codes set by ReadThread.
        /// </summary>
        public int Error = -1;

        /// <summary>
        /// Leaves isZero, isNet and iTare as they were. Only the numbers, the texts, stability and
        /// Error are cleared.
        /// </summary>
        public void Reset()
        {
            sWeigth = "";
            sTare = "";
            isStable = false;
            dWeigth = dTare = 0;
            Error = -1;
        }

        /// <summary>
        /// Division code to scale: 0 divides by 10000 with 4 decimals, 1 by 1000, 4 by 100, and 5
        /// or 6 by 10. A raw 12345 with code 1 gives 12.345 and "12.345". Codes 2 and 3, and any
        /// other code, set Error to 20 and return false, leaving the old values.
        /// </summary>
        public bool SetWeigth(ScalesSyrifenLocal _scale)
        {
            switch (_scale.Weight_Par.Division)
            {
                case 0:
                    dWeigth = _scale.Weight_Par.Weight / 10000.0;
                    sWeigth = string.Format("{0:0.0000}", _scale.Weight_Par.Weight / 10000.0);
                    break;
                case 1:
                    dWeigth = _scale.Weight_Par.Weight / 1000.0;
                    sWeigth = string.Format("{0:0.000}", _scale.Weight_Par.Weight / 1000.0);
                    break;
                case 4:
                    dWeigth = _scale.Weight_Par.Weight / 100.0;
                    sWeigth = string.Format("{0:0.00}", _scale.Weight_Par.Weight / 100.0);
                    break;
                case 5:
                    dWeigth = _scale.Weight_Par.Weight / 10.0;
                    sWeigth = string.Format("{0:0.0}", _scale.Weight_Par.Weight / 10.0);
                    break;
                case 6:
                    dWeigth = _scale.Weight_Par.Weight / 10.0;
                    sWeigth = string.Format("{0:0.0}", _scale.Weight_Par.Weight / 10.0);
                    break;
                default:
                    Error = 20;
                    return false;
            }

            isZero = (_scale.Weight_Par.bZero != 0);
            isNet = (_scale.Weight_Par.bTare != 0);
            isStable = (_scale.Weight_Par.Stable != 0);

            Error = 0;
            return true;
        }

        /// <summary>
        /// Division codes 0 to 3 divide weight and tare by 10^(4-code); for example, code 2 with
        /// weight 150 and tare 25 gives 1.50 and 0.25. Code 4 keeps the raw integers, and any other
        /// code sets Error to 20 and returns false, leaving the old values.
        /// </summary>
        public bool SetWeigthTare(ScalesSyrifenLocal _scale)
        {
            switch (_scale.Weight_Par.Division)
            {
                case 0:
                    dWeigth = _scale.Weight_Par.Weight / 10000.0;
                    sWeigth = string.Format("{0:0.0000}", _scale.Weight_Par.Weight / 10000.0);
                    sTare = string.Format("{0:0.0000}", _scale.Weight_Par.Tare / 10000.0);
                    dTare = _scale.Weight_Par.Tare / 10000.0;
                    break;
                case 1:
                    dWeigth = _scale.Weight_Par.Weight / 1000.0;
                    sWeigth = string.Format("{0:0.000}", _scale.Weight_Par.Weight / 1000.0);
                    sTare = string.Format("{0:0.000}", _scale.Weight_Par.Tare / 1000.0);
                    dTare = _scale.Weight_Par.Tare / 1000.0;
                    break;
                case 2:
                    dWeigth = _scale.Weight_Par.Weight / 100.0;
                    sWeigth = string.Format("{0:0.00}", _scale.Weight_Par.Weight / 100.0);
                    sTare = string.Format("{0:0.00}", _scale.Weight_Par.Tare / 100.0);
                    dTare = _scale.Weight_Par.Tare / 100.0;
                    break;
                case 3:
                    dWeigth = _scale.Weight_Par.Weight / 10.0;
                    sWeigth = string.Format("{0:0.0}", _scale.Weight_Par.Weight / 10.0);
                    sTare = string.Format("{0:0.0}", _scale.Weight_Par.Tare / 10.0);
                    dTare = _scale.Weight_Par.Tare / 10.0;
                    break;
                case 4:
                    // Code 4 has no decimals, so the strings are the plain integers.
                    dWeigth = _scale.Weight_Par.Weight;
                    sWeigth = string.Format("{0}", _scale.Weight_Par.Weight);
                    sTare = string.Format("{0}", _scale.Weight_Par.Tare);
                    dTare = _scale.Weight_Par.Tare;
                    break;
                default:
                    Error = 20;
                    return false;
            }

            isZero = (_scale.Weight_Par.bZero != 0);
            isNet = (_scale.Weight_Par.bTare != 0);
            isStable = (_scale.Weight_Par.Stable != 0);
            // Marks the tare text as a real value, which GetAllScaleData reports as
            // isTareValueEnable.
            iTare = true;
            Error = 0;
            return true;
        }

        /// <summary>
        /// Tare division 0, or any value other than 1, returns false and keeps the previous tare.
        /// Division 1 either shows the "TARE" placeholder on versions below 3 or formats the raw
        /// tare divided by 1000. This method never sets dTare.
        /// </summary>
        public bool SetTare(ScalesSyrifenLocal _scale)
        {
            switch (_scale.Weight_Par.TareDivision)
            {
                case 0:
                    return false;
                case 1:
                    if (_scale.mConnection.P100Version < 3)
                    {
                        sTare = "TARE";
                        iTare = false;
                    }
                    else
                    {
                        sTare = string.Format("{0:0.000}", _scale.Weight_Par.Tare / 1000.0);
                        iTare = true;
                    }
                    Error = 0;
                    return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Request flags and their arguments set by caller threads and cleared by the reader thread.
    /// Every flag is read and written under lock (Flags) in most places, with _busy derived from
    /// the flags.
    /// </summary>
    private class _command_flags
    {
        public bool _busy;
        public bool _error;
        public int _value_error;
        public bool _set_zero;
        public bool _set_tare;
        public int _value_tare;
        public bool _set_name;
        public bool _set_calibrate;
        public bool _set_enter_calibrate;
        public int _value_calibrate;
        public string _value_name = "";
        public bool _set_diap;
        public int _value_diap;
        public bool _get_param;
        public bool _get_settings;
        public bool _get_level;
        public byte _value_level;
        public bool _set_angle_calibrate;
        public bool _get_angle;
        public byte _get_angle_value;

        /// <summary>
        /// _busy is true exactly when any request flag is pending. Each command branch calls this
        /// after clearing its flag, which ends the waiting caller's 20 ms poll once nothing else is
        /// pending.
        /// </summary>
        public bool SetBusy()
        {
            _busy = (_set_zero || _set_tare || _set_name || _set_calibrate || _get_level ||
                _set_enter_calibrate || _set_angle_calibrate || _set_diap ||
                _get_param || _get_settings || _get_angle);
            return _busy;
        }
    }


    /// <summary>
    /// Device identity and metrology data copied from the library after each connection, parameter
    /// read or ID-list read.
    /// </summary>
    private class Info
    {
        public string Name = "";
        public string FullName = "";
        public string ID = "";
        public string IDN = "";
        public string SN = "";
        public string Interface = "";
        public string CalCode = "";
        public string MetrMax = "";
        public string MetrMin = "";
        public string Metr_e = "";
        public string MetrTare = "";
        public string Metr_Fix = "";
        public string Metr_PO_Ver = "";
        public string Metr_PO_KS = "";
        public string Connection = "";
        public int Version;
        /// <summary>
        /// -1 until a level read succeeds, and kept across later failed reads.
        /// </summary>
        public int Level4D = -1;
        public int LastCalibrate4DAngle = -1;
        public string ProductionDate = "";

        public TypeDLC typeDLC;

        public Real_DLC_Data real_DLC_Data;

        /// <summary>
        /// Codes 0 to 3 name the active interface. Any other code leaves the previous name, which
        /// starts as "".
        /// </summary>
        public string SetInterface(int _interface)
        {
            switch (_interface)
            {
                case 0:
                    Interface = "RS232";
                    break;
                case 1:
                    Interface = "USB";
                    break;
                case 2:
                    Interface = "Ethernet";
                    break;
                case 3:
                    Interface = "WiFi";
                    break;
            }
            return Interface;
        }

        /// <summary>
        /// Version 3 or higher copies the metrology strings and extracts the calibration code from
        /// M_Code. Older versions blank those strings and use CalibrationCode. Returns the protocol
        /// version.
        /// </summary>
        public int UpdateParametersFromScale(ScalesSyrifenLocal _scale)
        {
            if (_scale.mConnection.P100Version > 2)
            {
                MetrMax = _scale.Metrologic_Par.M_Max;
                MetrMin = _scale.Metrologic_Par.M_Min;
                Metr_e = _scale.Metrologic_Par.M_e;
                MetrTare = _scale.Metrologic_Par.M_T;
                Metr_Fix = _scale.Metrologic_Par.M_Fix;
                Metr_PO_Ver = _scale.Metrologic_Par.M_PO_Ver;
                Metr_PO_KS = _scale.Metrologic_Par.M_PO_KS;
                CalCode = ConvertCalCode(_scale.Metrologic_Par.M_Code).Trim();
            }
            else
            {
                MetrMax = "";
                MetrMin = "";
                Metr_e = "";
                MetrTare = "";
                Metr_Fix = "";
                Metr_PO_Ver = "";
                Metr_PO_KS = "";
                CalCode = _scale.ScaleMain_Par.CalibrationCode.ToString();
            }
            Name = _scale.ScaleMain_Par.Name;
            FullName = _scale.ScaleMain_Par.FullName;
            SN = _scale.ScaleMain_Par.SerialNumber;
            ID = _scale.ScaleMain_Par.SerialID.ToString();
            IDN = _scale.ScaleMain_Par.ScaleType;
            SetInterface(_scale.mConnection.ActiveInterface);
            Connection = _scale.mConnection.Connection;
            Version = _scale.mConnection.P100Version;
            ProductionDate = _scale.ScaleMain_Par.ProductionDate;
            return _scale.mConnection.P100Version;
        }

        /// <summary>
        /// Splits on '=' and returns the first piece that int.TryParse accepts, untrimmed; the
        /// caller trims it. For example, "CAL= 42" gives " 42", which becomes "42". Pieces outside
        /// the int range fail to parse, and if no piece parses the result is "000000".
        /// </summary>
        public static string ConvertCalCode(string _code)
        {
            string[] part = _code.Split('=');
            for (int i = 0; i < part.Length; i++)
            {
                int calCode = 0;
                if (int.TryParse(part[i], out calCode))
                {
                    return part[i];
                }
            }
            return "000000";
        }

        /// <summary>
        /// Finds the first device whose IDN starts with "01" and maps its next two characters to a
        /// DLC type. Matching is case-sensitive, so "0a" is not taken as "0A". An IDN shorter than
        /// four characters makes Substring throw. If no device matches, the type becomes NO_DLC and
        /// the method returns false.
        /// </summary>
        public bool UpdateTypeDLC(List<Dev_info> _list)
        {
            foreach (Dev_info d in _list)
            {
                // The substring is two characters long, so Contains here is true only when it
                // equals "01".
                if (d.IDN.Substring(0, 2).Contains("01"))
                {
                    switch (d.IDN.Substring(2, 2))
                    {
                        case "02":
                        case "03":
                        case "08":
                            typeDLC = TypeDLC.DLC_A;
                            return true;

                        case "05":
                        case "06":
                        case "09":
                            typeDLC = TypeDLC.DLC_TB;
                            return true;

                        case "07":
                        case "0A":
                            typeDLC = TypeDLC.DLC_4D;
                            return true;

                        default:
                            // MessageBox.Show is modal and blocks the calling thread, which is the
                            // reader thread, until the box is closed. The loop then goes on to the
                            // next device.
                            MessageBox.Show(d.IDN);
                            break;
                    }
                }
            }
            typeDLC = TypeDLC.NO_DLC;
            return false;
        }
    }
}
