using System;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;

namespace ScalesTerminal
{
    /// <summary>
    /// Настройки горячей клавиши вывода веса
    /// </summary>
    public class KeyConfig : ICloneable
    {
        /// <summary>
        /// 1 - десятичная точка, 0 - запятая
        /// </summary>
        public int Point;
        /// <summary>
        /// Код клавиши, 0 - только модификатор
        /// </summary>
        public int Key;
        /// <summary>
        /// Код клавиши-модификатора
        /// </summary>
        public int CntrlKey;
        public bool KG_Enable;
        public bool Top;
        public bool KgOut;

        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }

    /// <summary>
    /// Названия клавиш-модификаторов в порядке списка cCtrlKey
    /// </summary>
    class ContrlKeys
    {
        static readonly string[] sKeys = { "Left CTRL", "Right CTRL", "CTRL", "PrtScr", "ScrlLock" };
        static readonly Keys[] mKeys = { Keys.LControlKey, Keys.RControlKey, Keys.ControlKey, Keys.PrintScreen, Keys.Scroll };

        /// <summary>
        /// An unknown code gives "".
        /// </summary>
        public static string GetTextCTRLKey(int _code)
        {
            int _i = Array.IndexOf(mKeys, (Keys)_code);
            return _i < 0 ? "" : sKeys[_i];
        }

        /// <summary>
        /// An unknown text gives 0.
        /// </summary>
        public static int GetCTRLKey(string _text)
        {
            int _i = Array.IndexOf(sKeys, _text);
            return _i < 0 ? 0 : (int)mKeys[_i];
        }
    }

    /// <summary>
    /// Хранилище настроек горячей клавиши, рядом с TareData.u7
    /// </summary>
    class KeyConfigStore
    {
        const string fName = "KeyData.u7";

        static string GetPath()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), fName);
        }

        /// <summary>
        /// The defaults when the file is missing or cannot be read.
        /// </summary>
        public static KeyConfig GetKeyConfig()
        {
            try
            {
                XmlReaderSettings _settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
                using (FileStream _fs = new FileStream(GetPath(), FileMode.Open))
                    return (KeyConfig)new XmlSerializer(typeof(KeyConfig)).Deserialize(XmlReader.Create(_fs, _settings));
            }
            catch
            {
                return new KeyConfig();
            }
        }

        public static bool SetKeyConfig(KeyConfig _key)
        {
            try
            {
                using (FileStream _fs = new FileStream(GetPath(), FileMode.Create))
                    new XmlSerializer(typeof(KeyConfig)).Serialize(_fs, _key);
            }
            catch
            {
                return false;
            }
            return true;
        }
    }
}
