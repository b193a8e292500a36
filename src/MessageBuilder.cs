using System;
using System.IO;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using ScalesSyrifen;

// Классы для обработки параметров
/// <summary>
/// Схема данных конфигурации подключения Ethernet у весов иерархия с
/// SettingsInterface
/// </summary>
[Serializable]
public class EthernetParam : ICloneable
{
    #region Params
    /// <summary>
    /// Используется ли
    /// </summary>
    public bool Ethernet_IsUse;
    /// <summary>
    /// IP адрес устройства, устанавливаемый в весах
    /// </summary>
    public string Ethernet_IP = "";
    /// <summary>
    /// Текущий IP адрес, полученный от DHCP сервера
    /// </summary>
    public string Ethernet_CUR_IP = "";
    /// <summary>
    /// Маска подключенной сети
    /// </summary>
    public string Ethernet_Mask = "";
    /// <summary>
    /// Шлюз подключенной сети
    /// </summary>
    public string Ethernet_Gate = "";
    /// <summary>
    /// Порт протокола, устанавливаемый в весах
    /// </summary>
    public int Ethernet_Port;
    /// <summary>
    /// MAC адрес Ethernet адаптера устройства
    /// </summary>
    public string Ethernet_MAC = "";
    /// <summary>
    /// Статус подключения Ethernet
    /// </summary>
    public string Ethernet_Status = "";
    #endregion
    
    #region Methods
    /// <summary>
    /// Расшифровка статуса из инт в строку
    /// </summary>
    /// <param name="_stat">_Код статуса подключения</param>
    public void SetStatus(Int32 _stat)
    {
        // Only the low two bits are decoded, so any input maps to one of the four cases and higher
        // bits are ignored. For example, 7 and 3 give the same text.
        switch (_stat & 3)
        {
            case 0: Ethernet_Status = "Не работает"; break;
            case 1: Ethernet_Status = "Работает, нет подключения"; break;
            case 2: Ethernet_Status = "Подключено к сети (Ошибка?)"; break;
            case 3: Ethernet_Status = "Подключено к сети"; break;
        }
    }

    /// <summary>
    /// Only the address, port, mask and gateway are set. Ethernet_IsUse, the current IP, MAC and
    /// status keep their values.
    /// </summary>
    public void SetDefParameters()
    {
        Ethernet_IP = "192.168.0.5";
        Ethernet_Port = 5001;
        Ethernet_Mask = "255.255.255.0";
        Ethernet_Gate = "192.168.0.1";
    }

    #region Функции Клонирования
    /// <summary>
    /// Функция клонирования класса
    /// </summary>
    /// <returns>Новый, полностью идентичный класс</returns>
    public object Clone()
    {
        // A shallow copy is enough here because every field is a value type or an immutable
        // string.
        return this.MemberwiseClone();
    }
    #endregion
    /// <summary>
    /// Создает строку с параметрами Ethernet подключения
    /// </summary>
    /// <param name="_split">_Разделитель</param>
    /// <returns>_Строка с параметрами</returns>
    public string GetParametrString(string _split)
    {
        // An empty separator falls back to a comma. Any other value, including whitespace, is used
        // as given.
        if (_split == "") _split = ",";
        // When the interface is off, only "Выключен" is returned and no field is read.
        return
            !Ethernet_IsUse ? "Выключен" :
            string.Format("IP: {1}{0}Mask: {2}{0}Gate: {3}{0}Port:{4}{0}Текущий IP: {5}{0}MAC: {6}{0}Статус: {7}", _split, Ethernet_IP, Ethernet_Mask, Ethernet_Gate, Ethernet_Port, Ethernet_CUR_IP, Ethernet_MAC, Ethernet_Status);
    }
    #endregion
}

/// <summary>
/// Схема данных конфигурации Wi-Fi
/// </summary>
[Serializable]
public class WifiParam : ICloneable
{
    #region Params
    /// <summary>
    /// Используется ли
    /// </summary>
    public bool WiFi_IsUse;
    /// <summary>
    /// IP адрес устройства, устанавливаемый в весах
    /// </summary>
    public string WiFi_IP = "";
    /// <summary>
    /// Текущий IP адрес, полученный от DHCP сервера
    /// </summary>
    public string WiFi_CUR_IP = "";
    /// <summary>
    /// Адрес DSL-клиента
    /// </summary>
    public string WiFi_AP_IP = "";
    /// <summary>
    /// Маска подключенной сети
    /// </summary>
    public string WiFi_Mask = "";
    /// <summary>
    /// Шлюз подключенной сети
    /// </summary>
    public string WiFi_Gate = "";
    /// <summary>
    /// Порт протокола, устанавливаемый в весах
    /// </summary>
    public int WiFi_Port;
    /// <summary>
    /// MAC адрес Wi-Fi адаптера устройства
    /// </summary>
    public string WiFi_MAC = "";
    /// <summary>
    /// SSID точки
    /// </summary>
    public string WiFi_SSID = "";
    /// <summary>
    /// Пароль PassPhrase
    /// </summary>
    public string WiFi_PWD = "";
    /// <summary>
    /// Статус подключения Wi-Fi
    /// </summary>
    public string WiFi_Status = "";
    #endregion

    #region Methods
    /// <summary>
    /// Расшифровка статуса из числа в строку
    /// </summary>
    /// <param name="_stat">Код статуса подключения</param>
    public void SetStatus(Int32 _stat)
    {
        switch (_stat & 3)
        {
            case 0: WiFi_Status = "Не работает"; break;
            case 1: WiFi_Status = "Работает, нет подключения"; break;
            case 2: WiFi_Status = "Подключено к сети (Ошибка?)"; break;
            case 3: WiFi_Status = "Подключено к сети"; break;
        }
    }
    /// <summary>
    /// Установить параметры Wi-Fi по умолчанию
    /// </summary>
    public void SetDefParameters()
    {
        WiFi_IP = "192.168.0.5";
        WiFi_Port = 5001;
        WiFi_Mask = "255.255.255.0";
        WiFi_Gate = "192.168.0.1";
        // Unlike the Ethernet defaults, this also resets the access point address. SSID, password,
        // IsUse, MAC and status are left as they are.
        WiFi_AP_IP = "0.0.0.0";
    }

    #region Функции Клонирования
    /// <summary>
    /// Функция клонирования класса
    /// </summary>
    /// <returns>Новый, полностью идентичный класс</returns>
    public object Clone()
    {
        // A shallow copy is enough here because every field is a bool, an int or an immutable
        // string.
        return this.MemberwiseClone();
    }
    #endregion

    /// <summary>
    /// Создает строку с параметрами Wi-Fi подключения
    /// </summary>
    /// <param name="_split">Разделитель</param>
    /// <returns>Строка с параметрами</returns>
    public string GetParametrString(string _split)
    {
        // An empty separator falls back to a comma. Any other value is used as given.
        if (_split == "") _split = ",";
        return
            !WiFi_IsUse ? "Выключен" :
            string.Format("SSID: {8}{0}Key{9}{0}IP: {1}{0}Mask: {2}{0}Gate: {3}{0}Port:{4}{0}Текущий IP: {5}{0}MAC: {6}{0}Статус: {7}", _split, WiFi_IP, WiFi_Mask, WiFi_Gate, WiFi_Port, WiFi_CUR_IP, WiFi_MAC, WiFi_Status, WiFi_SSID, WiFi_PWD);
    }
    #endregion
}

//------------------------------------
/// <summary>
/// Объект Буфера структуры для записи пакетов в файл
/// </summary>
[Serializable]
public class Dev_info : ICloneable
{
    #region Public variables

    public string  SN = ""; // Серийный Номер устройства
    public string IDN = ""; // Серийный номер IDN
    #endregion

    #region Reset info
    /// <summary>
    /// Сброс инфы
    /// </summary>
    public void Reset()
    {
        this.SN = "";
        this.IDN = "";
    }
    #endregion

    #region Клонирование
    /// <summary>
    /// Функция клонирования класса
    /// </summary>
    /// <returns>Новый, полностью идентичный класс</returns>
    public object Clone()
    {
        return this.MemberwiseClone();
    }
    #endregion
}
/// <summary>
/// Объект Буфера структуры для записи пакетов в файл
/// </summary>
[Serializable]
public class Real_DLC_Data : ICloneable
{
    #region Public variables
    public int DLCStatus; //Статус DLC
    public int DLCSignal; // Уровень сигнала DLC
    public int DLCError; //Код ошибки DLC
    public int DLCNPV; // НПВ DLC
    public int Channal1; // значения первой части датчика
    public int Channal2; // значения второй части датчика
    public int Channal3; // значения третьей части датчика
    public int Channal4; // значения четвертой части датчика
    public int Current; // текущее значение датчика
    #endregion

    #region Функции Клонирования
    /// <summary>
    /// Функция клонирования класса
    /// </summary>
    /// <returns>Новый, полностью идентичный класс</returns>
    public object Clone()
    {
        return this.MemberwiseClone();
    }
    #endregion

    #region Reset info
    /// <summary>
    /// Сброс инфы
    /// </summary>
    public void Reset()
    {
        this.DLCStatus = 0; //Статус DLC
        this.DLCSignal = 0; // Уровень сигнала DLC
        this.DLCError = 0; //Код ошибки DLC
        this.DLCNPV = 0; // НПВ DLC
        this.Channal1 = 0; // значения первой части датчика
        this.Channal2 = 0; // значения второй части датчика
        this.Channal3 = 0; // значения третьей части датчика
        this.Channal4 = 0; // значения четвертой части датчика
        this.Current = 0; // текущее значение датчика
    }
    #endregion
}
/// <summary>
/// Объект Буфера структуры для записи пакетов в файл
/// </summary>
[Serializable]
public class Metrologic : ICloneable
{
    #region Public variables
    /// <summary>
    /// These label defaults are repeated in Reset, so a change here must be made there too.
    /// </summary>
    public string M_Max = "Max"; //Максимум
    public string M_Min = "Min"; //Минимум
    public string M_e = "e="; //делимость
    public string M_T = "T="; //Точность
    public string M_Fix = ""; //0 - без фиксированной точки; 1 – запятая; 2 – точка (для индикации)
    public string M_Code = ""; //Сертификационный код
    public string M_PO_KS = ""; //Защита ПО. Контрольная сумма
    public string M_PO_Ver = "";// Защита ПО. Версия
    #endregion

    #region Функции Клонирования
    /// <summary>
    /// Функция клонирования класса
    /// </summary>
    /// <returns>Новый, полностью идентичный класс</returns>
    public object Clone()
    {
        return this.MemberwiseClone();
    }
    #endregion
    /// <summary>
    /// Сброс инфы
    /// </summary>
    public void Reset()
    {
        this.M_Max = "Max"; //Максимум
        this.M_Min = "Min"; //Минимум
        this.M_e = "e="; //делимость
        this.M_T = "T="; //Точность
        this.M_Fix = ""; //0 - без фиксированной точки; 1 – запятая; 2 – точка (для индикации)
        this.M_Code = ""; //Сертификационный код
        this.M_PO_KS = ""; //Защита ПО. Контрольная сумма
        this.M_PO_Ver = "";// Защита ПО. Версия;
    }
    /// <summary>
    /// Подсчитывает максимальное значение НПВ по всем Max. Значение-обманка
    /// </summary>
    /// <returns></returns>
    public int GetScaleNPV()
    {
        // This picks every run of digits that starts on a word boundary. For example, "Max 15/30
        // kg" yields 15 and 30 and returns 30. Digits glued to letters, as in "Max15", are not
        // matched, and a minus sign is not part of the number.
        System.Text.RegularExpressions.Regex r = new System.Text.RegularExpressions.Regex(@"\b(\d+)\W?");
        int max_value = 0;
        foreach (System.Text.RegularExpressions.Match m in r.Matches(M_Max))
        {
            int value;
            // TryParse fails here only when the digit run overflows Int32, and such a run is
            // skipped.
            if (!int.TryParse(m.Groups[1].Value, out value)) continue;
            if (value > max_value) max_value = value;
        }
        // This is 0 when M_Max holds no number, as with the default "Max".
        return max_value;
    }
}
/// <summary>
/// Единицы измерения веса
/// </summary>
public enum Units { Kilogramm }
/// <summary>
/// Схема данных готового результата взвешивания
/// </summary>
[Serializable]
public class Weight_Main : ICloneable
{
    #region Public variables
    /// <summary>
    /// Вес из поступающего пакета
    /// </summary>
    public Int32 Weight;
    /// <summary>
    /// Декретная единица измерения
    /// </summary>
    public int Division = 10;
    /// <summary>
    /// Весы работают в стабильном режиме?
    /// </summary>
    public Int32 Stable;
    /// <summary>
    /// Установленный Тарный вес
    /// </summary>
    public Int32 Tare;
    /// <summary>
    /// Включен ли режим Тарирования
    /// </summary>
    public Int32 bTare;
    /// <summary>
    /// Включен ли режим Захвата нуля
    /// </summary>
    public Int32 bZero;
    /// <summary>
    /// Единица измерение установленного тарного веса
    /// </summary>
    public Int32 TareDivision = 0;

    /// <summary>
    /// Единица измерения в Unit
    /// </summary>
    public Units Unit;
    
    #endregion
    
    #region Клонирование
    /// <summary>
    /// Функция клонирования класса
    /// </summary>
    /// <returns>Новый, полностью идентичный класс</returns>
    public object Clone()
    {
        return this.MemberwiseClone();
    }
    #endregion

    #region Reset info
    /// <summary>
    /// Сброс инфы
    /// </summary>
    public void Reset()
    {
        this.Weight = 0;
        // This sets Division to 0, while a new instance starts at 10. Unit is not touched by
        // Reset.
        this.Division = 0;
        this.Stable = 0;
        this.Tare = 0;
        this.bTare = 0;
        this.bZero = 0;
        this.TareDivision = 0;
    }
    #endregion
} 
/// <summary>
/// Схема данных конфигурации весов - иерархия с SettingsInterface
/// </summary>
[Serializable]
public class Scale_Main : ICloneable
{
    #region public Params
    /// <summary>
    /// Серийный номер весов
    /// </summary>
    public string SerialNumber = "";
    /// <summary>
    /// Дата производства устройства
    /// </summary>
    public string ProductionDate = "";
    /// <summary>
    /// Тип весов
    /// </summary>
    public string ScaleType = "";
    /// <summary>
    /// Внутренний серийный номер весов
    /// </summary>
    public Int32 SerialID;
    /// <summary>
    /// Хэш-код конфигурации весов
    /// </summary>
    public Int32 CalibrationCode;
    /// <summary>
    /// Установленный местный коэфф свободного падения
    /// </summary>
    public Int32 Latitude;
    /// <summary>
    /// Полное имя
    /// </summary>
    public string FullName = "";
    /// <summary>
    /// Имя
    /// </summary>
    public string Name = "";
    #endregion

    #region Функции Клонирования
    /// <summary>
    /// Функция клонирования класса
    /// </summary>
    /// <returns>Новый, полностью идентичный класс</returns>
    public object Clone()
    {
        return this.MemberwiseClone();
    }
    #endregion

    #region Reset info
    /// <summary>
    /// Сброс инфы
    /// </summary>
    public void Reset()
    {
        this.SerialNumber = "";
        this.SerialID = 0;
        this.ProductionDate = "";
        this.ScaleType = "";
        this.CalibrationCode = 0;
        this.Latitude = 0;
        this.FullName = "";
        this.Name = "";
    }
    #endregion
} 
/// <summary>
/// Схема данных конфигурации весов - иерархия с SettingsInterface
/// </summary>
[Serializable]
public class Scale_Status : ICloneable
{
    #region public Params
    /// <summary>
    /// Состояние весов
    /// </summary>
    public Int32 ScaleState;
    /// <summary>
    /// Состояние загореания LED весов
    /// </summary>
    public Int32 Leds;
    /// <summary>
    /// Код нажатой кнопки
    /// </summary>
    public Int32 Keys;
    #endregion

    #region Функции Клонирования
    public object Clone()
    {
        return this.MemberwiseClone();
    }
    #endregion
    #region Конструкторы
    public Scale_Status() { }
    #endregion
}
/// <summary>
/// Класс настроек соединения
/// </summary>
[Serializable]
public class Scale_Connection : ICloneable
{
    #region public Params
    /// <summary>
    /// Строка соединения
    /// </summary>
    public string Connection = "";
    /// <summary>
    /// COM-порт Скорость
    /// </summary>
    public int ComBoude = 57600;
    /// <summary>
    /// Версия протокола P100
    /// </summary>
    public int P100Version = 0;
    /// <summary>
    /// Подключенный интерфейс
    /// </summary>
    public int ActiveInterface = -1;
    /// <summary>
    /// Наружные интерфейсы
    /// </summary>
    public byte ExternalInterfaces = 0;
    /// <summary>
    /// Внутренние интерфейсы
    /// </summary>
    public byte InternalInterfaces = 0;
    #endregion

    #region Конструкторы
    /// <summary>
    /// XmlSerializer needs a public parameterless constructor, and declaring the other constructor
    /// removes the implicit one.
    /// </summary>
    public Scale_Connection()
    {
    }
    /// <summary>
    /// Конструктор инициализатор
    /// </summary>
    /// <param name="_connection"> </param>
    /// <param name="_rate"> </param>
    /// <param name="_actinterface"> </param>
    /// <param name="_ver"> </param>
    /// <param name="_ext"> </param>
    /// <param name="_int"> </param>
    public Scale_Connection(string _connection, int _rate, int _actinterface, int _ver, byte _ext, byte _int)
    {
        Connection = _connection;
        ComBoude = _rate;
        ActiveInterface = _actinterface;
        P100Version = _ver;
        ExternalInterfaces = _ext;
        InternalInterfaces = _int;
    }
    #endregion

    #region Функции Клонирования
    /// <summary>
    /// Функция клонирования класса
    /// </summary>
    /// <returns>Новый, полностью идентичный класс</returns>
    public object Clone()
    {
        return this.MemberwiseClone();
    }
    #endregion
} 
/// <summary>
/// Класс хранилище данных весов
/// </summary>
[Serializable]
public class ScalesDataStore
{
    #region Public variables

    // Данные подключения
    public Scale_Connection mConnection = new Scale_Connection();
    // Параметры весов
    public Scale_Main ScaleMain_Par = new Scale_Main();
    public Weight_Main Weight_Par = new Weight_Main();
    public Scale_Status ScaleStatus = new Scale_Status();
    public EthernetParam ETH_Par = new EthernetParam();
    public WifiParam WiFi_Par = new WifiParam();
    /// <summary>
    /// StoreScaleData and RestoreScaleData never copy these three fields or Level_4D. The file
    /// therefore always holds their initial values (-1, 0, a new list, 0), and they are never
    /// handed back.
    /// </summary>
    public Int32 LastCalibrateAngle = -1;
    public int RS232Protokol = 0;
    public List<Dev_info> Scale_IDs = new List<Dev_info>(); // Информация об устройствах в сети
    public Metrologic Metrologic_Par = new Metrologic(); //Метрологические данные весов
    public Real_DLC_Data RealDLCData = new Real_DLC_Data(); // Данные DLC
    public int Level_4D = 0; // Данные DLC
    #endregion

    #region Functions

    /// <summary>
    /// Записывает в структуру данные весов
    /// </summary>
    /// <param name="_scale">Класс обмена с весами</param>
    public void StoreScaleData(ScalesSyrifenLocal _scale)
    {
        // These assignments share the objects with _scale rather than copying them, so changes on
        // either side show through until serialization.
        this.mConnection = _scale.mConnection;
        this.ScaleMain_Par = _scale.ScaleMain_Par;
        this.Weight_Par = _scale.Weight_Par;
        this.ScaleStatus = _scale.ScaleStatus;
        this.ETH_Par = _scale.ETH_Par;
        this.WiFi_Par = _scale.WiFi_Par;
        this.Scale_IDs = _scale.Scale_IDs;
        this.Metrologic_Par = _scale.Metrologic_Par;
        this.RealDLCData = _scale.RealDLCData;
    }

    /// <summary>
    /// Записывает в весовое данные из структуры
    /// </summary>
    /// <param name="_scale">Класс обмена с весами</param>
    public void RestoreScaleData(ref ScalesSyrifenLocal _scale)
    {
        // mConnection is not written back. The connection stored in the file never reaches _scale.
        _scale.ScaleMain_Par = this.ScaleMain_Par;
        _scale.Weight_Par = this.Weight_Par;
        _scale.ScaleStatus = this.ScaleStatus;
        _scale.ETH_Par = this.ETH_Par;
        _scale.WiFi_Par = this.WiFi_Par;
        _scale.Scale_IDs = this.Scale_IDs;
        _scale.Metrologic_Par = this.Metrologic_Par;
        _scale.RealDLCData = this.RealDLCData;
    }
    #endregion
}
/// <summary>
/// Класс хранилища данных файла
/// </summary>
public class ScalesSyrifenStore
{

    #region Public variables

    /// <summary>
    /// Имя файла с данными
    /// </summary>
    private const string fName = "LadData.u7";

    #endregion

    #region Functions
    /// <summary>
    /// Удаляет файл
    /// </summary>
    /// <returns>Удален ли</returns>
    public static int DeleteSettings()
    {
        // The method returns 0 when there is no file and 1 after deletion. Exceptions from
        // File.Delete, such as a locked file, reach the caller.
        if (!File.Exists(fName)) return 0;
        File.Delete(fName);
        return 1;
    }
    /// <summary>
    /// Проверит, есть ли данные
    /// </summary>
    /// <returns>Существует ли файл</returns>
    public static bool IsDataEnable()
    {
        return File.Exists(fName);
    }

    /// <summary>
    /// Проверит, есть ли данные
    /// </summary>
    /// <returns>Существует ли файл</returns>
    public static int GetSettings(out ScalesSyrifenLocal mSettings)
    {
        // The method returns 0 for no file, -1 for an open or read failure, and 1 for success.
        // mSettings is non-null only on success.
        mSettings = null;
        if (!File.Exists(fName)) return 0;
        FileStream stream;
        try
        {
            // The file is opened read-write, so a read-only file fails here and gives -1.
            stream = new FileStream(fName, FileMode.Open);
        }
        catch
        {
            return -1;
        }
        try
        {
            XmlReaderSettings readerSettings = new XmlReaderSettings();
            // With DTDs prohibited and no resolver, a file that has a DOCTYPE throws during
            // deserialization and gives -1. No external resource is fetched.
            readerSettings.DtdProcessing = DtdProcessing.Prohibit;
            readerSettings.XmlResolver = null;
            // XmlSerializer builds objects through their constructors and sets only the elements
            // present. Fields missing from an older file keep their initializers.
            ScalesDataStore datastore = (ScalesDataStore)new XmlSerializer(typeof(ScalesDataStore)).Deserialize(XmlReader.Create(stream, readerSettings));
            mSettings = new ScalesSyrifenLocal();
            datastore.RestoreScaleData(ref mSettings);
            stream.Close();
        }
        catch
        {
            stream.Close();
            return -1;
        }
        return 1;
    }

    /// <summary>
    /// Сохраняет данные из структуры в файл
    /// </summary>
    /// <param name="mSettings"></param>
    /// <returns>Успешность</returns>
    public static bool StoreSettings(ScalesSyrifenLocal mSettings)
    {
        FileStream stream;
        try
        {
            // FileMode.Create truncates an existing file right away. If serialization fails below,
            // the earlier settings are gone and a partial file may remain.
            stream = new FileStream(fName, FileMode.Create);
        }
        catch
        {
            // An open failure returns false without a message, unlike a serialization failure.
            return false;
        }
        try
        {
            XmlSerializer serializer = new XmlSerializer(typeof(ScalesDataStore));
            ScalesDataStore datastore = new ScalesDataStore();
            // A null mSettings throws here, is caught below, and is reported in a message box.
            datastore.StoreScaleData(mSettings);
            serializer.Serialize(stream, datastore);
            stream.Close();
        }
        catch (Exception exp)
        {
            System.Windows.Forms.MessageBox.Show(exp.Message);
            stream.Close();
            return false;
        }
        return true;
    }
    #endregion
}
